/*
 * Second-confirm variant: while enabled, it sits in the group's confirm2ndRecievers list, and a
 * press clicks pressedOnConfirm2nd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public class GamepadReceiverConfirm2ndPressButton : GamepadReceiver
    {
        [SerializeField] Button pressedOnConfirm2nd;
        protected override Button LinkedButton => pressedOnConfirm2nd;
        protected override List<GamepadReceiver> RecieverList => gamepadSelectableGroup.confirm2ndRecievers;
    }
}
