/*
 * Third-confirm variant: while enabled, it sits in the group's confirm3rdRecievers list, and a
 * press clicks pressedOnConfirm3rd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public class GamepadReceiverConfirm3rdPressButton : GamepadReceiver
    {
        [SerializeField] Button pressedOnConfirm3rd;
        protected override Button LinkedButton => pressedOnConfirm3rd;
        protected override List<GamepadReceiver> RecieverList => gamepadSelectableGroup.confirm3rdRecievers;
    }
}
