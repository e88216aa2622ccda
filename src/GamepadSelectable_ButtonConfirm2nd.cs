using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Will call the onClick event of the given Button script if <code>Confirm2ndAction()</code> is called.
/// The button must be interactable and its GameObject active.
/// </summary>
public class GamepadSelectable_ButtonConfirm2nd : GamepadSelectable_ButtonSpriteAnimation
{
    [SerializeField] private Button Confirm2ndActionButton;

    public override void Confirm2ndAction()
    {
        base.Confirm2ndAction();

        // The click fires only if the button exists, is interactable and its own GameObject is
        // active.
        if(Confirm2ndActionButton != null && Confirm2ndActionButton.interactable && Confirm2ndActionButton.gameObject.activeSelf)
            Confirm2ndActionButton?.onClick.Invoke();
    }
}
