/*
 * Cancel variant: while enabled, it sits in the group's cancelRecievers list, and a press clicks
 * the serialized pressedOnCancel button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public class GamepadReceiverCancelPressButton : GamepadReceiver
    {
        [SerializeField] Button pressedOnCancel;
        protected override Button LinkedButton => pressedOnCancel;
        protected override List<GamepadReceiver> RecieverList => gamepadSelectableGroup.cancelRecievers;
    }
}
