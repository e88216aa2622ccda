/*
 * Gamepad wrapper for a TextMeshPro dropdown. Confirm opens or closes the list. While the list is
 * open, vertical moves step the value one option at a time and keep it scrolled into view, and
 * Cancel restores the value it had on opening and closes the list.
 */
using System.Collections;
using lib_BelveTec.ShortWindows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For the Dropdown of TextmeshPro
/// </summary>
public class GamepadSelectable_Dropdown : GamepadSelectable
{
    [Header("Dropdown specific")]
    [SerializeField] private TMP_Dropdown dropDownMenu;
    private ScrollRect dropdownScrollRect;
    private Toggle[] dropdownToggles;

    /// <summary>
    /// Stays -1 until the list is first opened; Cancel reads it only while the list is expanded.
    /// </summary>
    private int valueOnOpening = -1;

    public override bool IsChangedTroughVerticalMoves
    {
        get {return dropDownMenu.IsExpanded;}
    }

    public override void Confirm()
    {
        base.Confirm();
        if (dropDownMenu.IsExpanded)
        {
            dropDownMenu.Hide();
        }
        else
        {
            valueOnOpening = dropDownMenu.value;
            dropDownMenu.Show();
            dropdownToggles = dropDownMenu.GetComponentsInChildren<Toggle>();
            // The list's scroll rect and items are created by Show, so visibility is checked after
            // the end of the frame.
            StartCoroutine(Delayed_EnshureSelectionIsVisible());
        }
    }

    public override bool Cancel()
    {
        if (dropDownMenu.IsExpanded)
        {
            RefreshTogglesIfStale();
            dropDownMenu.value = valueOnOpening;
            dropDownMenu.Hide();

            SelectableGroup.SetSelectedViaMouse(this);
            // True tells the caller that closing the list consumed the cancel; the method returns
            // false when the list is already closed.
            return true;
        }
        return false;
    }

    public override void VerticalSelectionShift(float valueChange)
    {
        // Positive input moves to the previous option, e.g. value 2 with valueChange 1 targets 1;
        // targets out of range are ignored, so there is no wrap.
        var targetIndex = dropDownMenu.value + (valueChange > 0 ? -1 : 1);

        if (targetIndex >= 0 && targetIndex < dropDownMenu.options.Count)
        {
            RefreshTogglesIfStale();
            // Toggle visuals are swapped without notifications before value is set, so the
            // toggles' own change callbacks are not triggered.
            dropdownToggles[dropDownMenu.value].SetIsOnWithoutNotify(false);
            dropdownToggles[targetIndex].SetIsOnWithoutNotify(true);

            dropDownMenu.value = targetIndex;
            EnshureSelectionIsVisible();
            SelectableGroup.SetSelectedViaMouse(this);
        }
    }

    private void RefreshTogglesIfStale()
    {
        // Toggles go stale when the list is destroyed and recreated. Refetching them also resets
        // valueOnOpening to the current value, so a Cancel in that case keeps the current value.
        if (dropdownToggles == null || dropdownToggles.Length == 0 || dropdownToggles[0] == null)
        {
            valueOnOpening = dropDownMenu.value;
            dropdownToggles = dropDownMenu.GetComponentsInChildren<Toggle>();
        }
    }

    IEnumerator Delayed_EnshureSelectionIsVisible()
    {
        yield return new WaitForEndOfFrame();
        EnshureSelectionIsVisible();
    }

    void EnshureSelectionIsVisible()
    {
        if(dropdownScrollRect == null)
        {
            dropdownScrollRect = dropDownMenu.GetComponentInChildren<ScrollRect>();
        }

        if (dropDownMenu.value >= 0)
        {
            var texts = dropdownScrollRect.GetComponentsInChildren<TMP_Text>();
            // Relies on the TMP_Text children being in option order, one per item, with each
            // item's RectTransform on the text's parent.
            dropdownScrollRect.EnsureVisibility(texts[dropDownMenu.value].transform.parent.GetComponent<RectTransform>());
        }
    }
}
