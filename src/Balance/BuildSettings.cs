/*
 * Balance asset of build-wide boolean flags, set in the inspector, for cheats, the wish-list and
 * voting buttons, and debugging.
 */
using SDK;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Balance
{
    public class BuildSettings : BalanceObject
    {
        public bool CheatsEnable;
        [Tooltip("Отображение кнопки с wish list")]
        public bool ShowWishList;
        [Tooltip("Отображение кнопки с голосованием")]
        public bool ShowVoter;
        public bool IsCanDebug;
        public void MarkDirty()
        {
            
        }
    }
}
