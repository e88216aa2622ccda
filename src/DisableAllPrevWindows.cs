/*
 * Wraps the static WindowsAggregator.DisableAllPrevWindows call in a component method.
 */
using Windows.Core;
using UnityEngine;
using Windows.Components;

public class DisableAllPrevWindows : MonoBehaviour
{
    public void Disable()
    {
        WindowsAggregator.DisableAllPrevWindows();
    }
}
