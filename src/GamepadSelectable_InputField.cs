/*
 * Selectable for a TextMeshPro input field. Selecting it activates the field for typing and sets
 * the parent group's IgnoreSelectionEnter, which Confirm or deselection clears again; Confirm also
 * deactivates the field.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// For the InputField of TextmeshPro
/// </summary>
public class GamepadSelectable_InputField : GamepadSelectable
{
    [SerializeField]
    protected TMP_InputField inputField;

    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        if(isSelected)
        {
            parentSelectableGroup.IgnoreSelectionEnter = true;
            inputField.ActivateInputField();
        }
        else
            parentSelectableGroup.IgnoreSelectionEnter = false;
    }

    public override void Confirm()
    {
        base.Confirm();
        inputField.DeactivateInputField();
        parentSelectableGroup.IgnoreSelectionEnter = false;
    }
}
