/*
 * Opens a configured window a set number of seconds after this component is enabled.
 */
using UnityEngine;
using Windows.Core;
using Windows.Core.Abstractions;
using System;
using System.Threading.Tasks;

public class OpenWindowPerTimer : MonoBehaviour
{
    [SerializeField] WindowAsset Window;
    [SerializeField] bool IsNeedClosePrev;
    [SerializeField] float SecondsBeforeOpen;
    
    async void OnEnable()
    {
        await Task.Delay(TimeSpan.FromSeconds(SecondsBeforeOpen));
        // The object may be destroyed or deactivated during the wait, so the window opens only if
        // it is still alive and active.
        if (this && isActiveAndEnabled && gameObject.activeSelf)
        {
            WindowsAggregator.SetWindow(Window.ID, IsNeedClosePrev);
        }
    }
    
}
