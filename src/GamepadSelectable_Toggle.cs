/*
 * Selectable for a Toggle: Confirm flips it, and it is selectable only while the toggle is
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For a Toggle
/// </summary>
public class GamepadSelectable_Toggle : GamepadSelectable
{
    [SerializeField]
    private Toggle toggle;

    public override bool IsSelectable
    {
        get
        {
            return toggle.interactable && base.IsSelectable;
        }
    }

    public override bool IsChangedTroughHorizontalMoves
    {
        get { return true; }
    }

    /// <summary>
    /// Horizontal shift is overridden with an empty body, so the base is not called.
    /// </summary>
    public override void HorizontalSelectionShift(float valueChange)
    {
    }

    public override void Confirm()
    {
        base.Confirm();
        toggle.isOn = !toggle.isOn;
    }
}
