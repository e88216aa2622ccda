/*
 * Selectable that moves a child Slider in steps of 5% of its range on horizontal input; Confirm
 * does nothing and does not call the base.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For a Slider
/// </summary>
public class GamepadSelectable_Slider : GamepadSelectable
{
    [SerializeField]
    private Slider mySlider;

    public override bool IsChangedTroughHorizontalMoves
    {
        get{return true; }
    }

    /// <summary>
    /// Overwrites the serialized mySlider with the first child Slider found.
    /// </summary>
    protected virtual void Awake()
    {
        mySlider = GetComponentInChildren<Slider>();
    }

    public override void HorizontalSelectionShift(float move)
    {
        // Example: a range of 0..10 with value 3.26 normalizes to 0.326, snaps to 0.35, steps to
        // 0.4 and is written back as 4; a move of 0 counts as a negative step.
        var value = (mySlider.value - mySlider.minValue) / (mySlider.maxValue - mySlider.minValue);
        value = Mathf.Round(value*20) / 20f;

        value = Mathf.Clamp01(value + (move>0 ? 0.05f : -0.05f));

        mySlider.value = mySlider.minValue + value * (mySlider.maxValue - mySlider.minValue);
    }

    public override void Confirm()
    {
    }
}
