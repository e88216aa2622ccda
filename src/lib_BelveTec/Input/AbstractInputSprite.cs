/*
 * Shows the icon for an input binding that matches the current input device. On enable it
 * subscribes to InputModeUtil's events and applies the current mode at once. A mode change picks
 * one of three serialized sprite sets. RefillImage asks InputHandler for the binding's keys and
 * hands the first key's sprite to the subclass's SetImage. Both subscriptions are removed on
 * disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace lib_BelveTec.Input
{
    public abstract class AbstractInputSprite : MonoBehaviour
    {
        [SerializeField] private InputIconSpriteData InputIconKeyboardAndMouse;
        [SerializeField] private InputIconSpriteData InputIconPlaystation;
        [SerializeField] private InputIconSpriteData InputIconXbox;

        [SerializeField] private string binding;
        [SerializeField] private string action;

        [Inject] private PlayerInputSystemHandler InputHandler;

        private InputIconSpriteData currentSpriteData;

        protected abstract void SetImage(Sprite sprite);

        private void OnEnable()
        {
            InputModeUtil.OnChangeInputButton += RefillImage;
            InputModeUtil.OnInputModeChanged += OnInputModeChanged;
            // Applied immediately so the icon is right without waiting for the first mode change.
            OnInputModeChanged(InputModeUtil.CurrentInputMode);
        }

        private void OnDisable()
        {
            InputModeUtil.OnChangeInputButton -= RefillImage;
            InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
        }

        private void RefillImage()
        {
            // With no keys, the image is left as it was; with several, only the first is shown.
            List<string> temList = InputHandler.InternalInput.GetStringKeys(binding, action);
            if (temList.Count > 0)
                SetImage(currentSpriteData.Sprites[temList[0]]);
        }

        private void OnInputModeChanged(InputMode mode)
        {
            // NONE uses the keyboard icons; Gamepad and XBoxController share the Xbox icons; an
            // unlisted mode keeps the previous set.
            switch (mode)
            {
                case InputMode.NONE:
                case InputMode.KeyboardAndMouse:
                    currentSpriteData = InputIconKeyboardAndMouse;
                    break;
                case InputMode.Gamepad:
                case InputMode.XBoxController:
                    currentSpriteData = InputIconXbox;
                    break;
                case InputMode.PSController:
                    currentSpriteData = InputIconPlaystation;
                    break;
            }
            RefillImage();
        }
    }
}
