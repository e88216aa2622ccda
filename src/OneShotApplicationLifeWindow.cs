/*
 * Lets a window appear only once across launches by storing a PlayerPrefs marker keyed by the
 * window ID. On later openings it optionally skips, opens NextWindow and closes itself.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Windows.Core;
using Windows.Core.Abstractions;
using Zenject;

public class OneShotApplicationLifeWindow : MonoBehaviour
{
    const string PREFS = "ShowingLife";

    [SerializeField] WindowAsset NextWindow;
    [SerializeField] SkippableWindow SkippableWindow;
    Window Window;
    
    async void OnEnable()
    {
        Window = GetComponent<Window>();
        
        // The key is the prefix plus the ID; for example, an ID of Intro gives ShowingLifeIntro.
        if (PlayerPrefs.HasKey(PREFS + Window.ID))
        {
            if(SkippableWindow != null)
            {
                SkippableWindow.Skip();
            }
            WindowsAggregator.SetWindow(NextWindow.ID,false);
            await Task.Delay(10);
            // This window is closed 10 ms after NextWindow has been requested.
            WindowsAggregator.CloseWindow(Window.ID);
            return;
        }

        PlayerPrefs.SetString(PREFS + Window.ID,string.Empty);
        // Save flushes the marker right away instead of leaving it for a normal quit.
        PlayerPrefs.Save();
    }
}
