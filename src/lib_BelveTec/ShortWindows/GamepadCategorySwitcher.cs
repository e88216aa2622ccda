/*
 * Lets gamepad input page between categories. While enabled, the switcher sits in the categories
 * list of the GamepadSelectableGroup on itself or a parent; Awake finds the group, and Unity runs
 * Awake before OnEnable uses it. Next and Previous invoke the assigned button's onClick only when
 * it is interactable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public class GamepadCategorySwitcher : MonoBehaviour
    {
        [SerializeField] Button nextButton;
        [SerializeField] Button previousButton;
        protected GamepadSelectableGroup gamepadSelectableGroup;

        protected List<GamepadCategorySwitcher> RecieverList => gamepadSelectableGroup.categories;
        protected virtual void OnEnable() =>
            IsActive(true);

        protected virtual void OnDisable() =>
            IsActive(false);

        protected virtual void Awake() =>
            gamepadSelectableGroup = GetComponentInParent<GamepadSelectableGroup>();

        private void IsActive(bool isActive)
        {
            // Remove drops one matching entry, so each enable and disable pair leaves the list as
            // it was.
            if (isActive)
                RecieverList.Add(this);
            else
                RecieverList.Remove(this);
        }
        public void Next()
        {
            if (nextButton.interactable)
            {
                nextButton?.onClick.Invoke();
            }
            
        }
        public void Previous()
        {
            if (previousButton.interactable)
            {
                previousButton?.onClick.Invoke();
            }
            
        }
    }
}
