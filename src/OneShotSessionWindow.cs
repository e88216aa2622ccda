/*
 * Lets a window appear only once per application session. A PlayerPrefs marker keyed by the window
 * ID is set on the first enable and deleted on quit. Later enables open NextWindow and close this
 * window instead.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Windows.Core;
using Windows.Core.Abstractions;

[RequireComponent(typeof(Window))]
public class OneShotSessionWindow : MonoBehaviour
{
    const string PREFS = "Showing";

    [SerializeField] WindowAsset NextWindow;
    Window Window;
    
    async void OnEnable()
    {
        Window = GetComponent<Window>();
        
        if (PlayerPrefs.HasKey(PREFS + Window.ID))
        {
            WindowsAggregator.SetWindow(NextWindow.ID,false);
            await Task.Delay(10);
            WindowsAggregator.CloseWindow(Window.ID);
            return;
        }

        PlayerPrefs.SetString(PREFS + Window.ID,string.Empty);
        // Deleting the key on quit lets the next launch show the window again; the handler removes
        // itself, so it runs once.
        Application.quitting += ApplicationOnquitting;
    }

    void ApplicationOnquitting()
    {
        Application.quitting -= ApplicationOnquitting;
        PlayerPrefs.DeleteKey(PREFS + Window.ID); 
    }
}
