/*
 * Close asks the aggregator to close the window whose ID comes from the serialized asset.
 */
using UnityEngine;
using Windows.Core;

namespace Windows.Components
{
    public class CloseWindow : MonoBehaviour
    {
        [SerializeField] private WindowAsset window;
        
        public void Close()
        {
            WindowsAggregator.CloseWindow(window.ID);
        }
    }
}
