/*
 * Selectable that raises a serialized UnityEvent, either when selected or on Confirm, depending on
 * clickButtonOnSelect.
 */
using UnityEngine;
using UnityEngine.Events;

public class GamepadSelectable_Event : GamepadSelectable
{
    [SerializeField]
    protected UnityEvent myEvent;

    [Tooltip("If true Selecting the element already clicks the associated button, otherwise it's clicked on Confirm.")]
    [Space]
    [SerializeField] private bool clickButtonOnSelect = false;

    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        // With clickButtonOnSelect set, Confirm does not raise the event; without it, only Confirm
        // does.
        if(isSelected && clickButtonOnSelect)
            myEvent?.Invoke();
    }

    public override void Confirm()
    {
        base.Confirm();
        if(!clickButtonOnSelect)
            myEvent?.Invoke();
    }

    public override void HorizontalSelectionShift(float valueChange)
    {
        base.HorizontalSelectionShift(valueChange);
    }
}
