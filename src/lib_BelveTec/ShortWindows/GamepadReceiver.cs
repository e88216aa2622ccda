/*
 * Base for gamepad button proxies: while enabled, each one sits in the group list that its
 * subclass picks through RecieverList. The group is found in Awake on the object or a parent.
 * PressButton clicks LinkedButton and logs the press.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public abstract class GamepadReceiver : MonoBehaviour
    {
        protected GamepadSelectableGroup gamepadSelectableGroup;
        protected abstract Button LinkedButton { get; }
        protected abstract List<GamepadReceiver> RecieverList { get; }

        /// <summary>
        /// False when the object is inactive in the hierarchy or the button isn't interactable.
        /// </summary>
        public bool Interactable => gameObject.activeInHierarchy && LinkedButton.interactable;

        protected virtual void OnEnable() =>
            IsActive(true);

        protected virtual void OnDisable() =>
            IsActive(false);

        protected virtual void Awake() =>
            gamepadSelectableGroup = GetComponentInParent<GamepadSelectableGroup>();

        private void IsActive(bool isActive)
        {
            if (isActive)
                RecieverList.Add(this);
            else
                RecieverList.Remove(this);
        }

        /// <summary>
        /// Does nothing when Interactable is false, so a hidden or disabled button is never
        /// clicked.
        /// </summary>
        public void PressButton()
        {
            if (Interactable)
            {
                Log.i("GamepadReciever\t" + name + ": Pressing clicks " + LinkedButton.gameObject.name);
                LinkedButton.onClick?.Invoke();
            }
                
        }
    }
    
}
