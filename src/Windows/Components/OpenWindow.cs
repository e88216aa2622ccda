/*
 * Open sets the serialized window through the aggregator, passing isClosePrevWindow as the
 * close-previous flag.
 */
using UnityEngine;
using Windows.Core;

namespace Windows.Components
{
    public class OpenWindow : MonoBehaviour
    {
        [SerializeField] private WindowAsset window;
        [SerializeField] private bool isClosePrevWindow;
        public void Open()
        {
            WindowsAggregator.SetWindow(window.ID, isClosePrevWindow);
        }
    }
}
