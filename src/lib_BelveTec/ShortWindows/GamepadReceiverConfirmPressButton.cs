/*
 * Confirm variant: while enabled, it sits in the group's confirmRecievers list, and a press clicks
 * the serialized pressedOnConfirm button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public class GamepadReceiverConfirmPressButton : GamepadReceiver
    {
        [SerializeField] Button pressedOnConfirm;
        protected override Button LinkedButton => pressedOnConfirm;
        protected override List<GamepadReceiver> RecieverList => gamepadSelectableGroup.confirmRecievers;
    }
}
