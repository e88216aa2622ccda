using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Menu navigation: the select sticks pass their callback context on, the d-pad its direction, the
/// rest are single presses.
/// </summary>
public interface INavigationInput
{
    event Action<InputAction.CallbackContext> OnSelect;
    event Action<InputAction.CallbackContext> OnSelectAlternative;
    event Action<Vector2> OnSelectDPad;
    event Action OnTabNext;
    event Action OnTabPrev;
    event Action OnConfirm;
    event Action OnAlternativeConfirm;
    event Action OnConfirm2ndAction;
    event Action OnConfirm3ndAction;
    event Action OnCancel;
    event Action OnStart;
}
