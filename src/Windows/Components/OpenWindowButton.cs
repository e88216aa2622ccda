/*
 * On a focused click, opens the serialized window through the aggregator with its close-previous
 * flag.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Windows.Core;

namespace Windows.Components
{
    public class OpenWindowButton : AbstractButtonView
    {
        /// <summary>
        /// FormerlySerializedAs loads values saved under the name window into this field.
        /// </summary>
        [FormerlySerializedAs("window")] [SerializeField] private WindowAsset windowAsset;
        [SerializeField] private bool isClosePrevWindow;
        protected override void OnButtonClickInternal()
        {
            WindowsAggregator.SetWindow(windowAsset.ID, isClosePrevWindow);
        }
    }
}
