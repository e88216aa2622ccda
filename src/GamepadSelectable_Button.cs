/*
 * Selectable that drives a child Unity UI Button, found once in Awake even when it is inactive.
 * clickButtonOnSelect decides when onClick fires: on selection when set, and on Confirm when not,
 * never both for one setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamepadSelectable_Button : GamepadSelectable
{
    [Space]
    [SerializeField] private bool showButtonPromptOnlyIfSelected = false;

    [Tooltip("If true Selecting the element already clicks the associated button, otherwise it's clicked on Confirm.")]
    [Space]
    [SerializeField] private bool clickButtonOnSelect = false;
    protected Button myButton;


    public override bool IsSelectable
    {
        get
        {
            // Needs both the base conditions and an interactable button, so a disabled button
            // reports itself as not selectable.
            return base.IsSelectable && myButton.interactable;
        }
    }

    protected virtual void Awake()
    {
        myButton = GetComponentInChildren<Button>(true);
    }

    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        if(isSelected && clickButtonOnSelect)
            myButton.onClick?.Invoke();
    }

    public override void Confirm()
    {
        base.Confirm();
        if(!clickButtonOnSelect)
            myButton.onClick?.Invoke();
    }

    public override void HorizontalSelectionShift(float valueChange)
    {
        base.HorizontalSelectionShift(valueChange);
    }
}
