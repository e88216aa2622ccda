/*
 * Button selectable that shows and hides an ability tooltip together with the selection, except
 * across a switch of the owning group.
 */
using UnityEngine;

public class GamepadSelectable_ButtonTooltip : GamepadSelectable_Button
{
    [SerializeField] private AbilityIconUI Tooltip;

    private bool showTooltip = true;

    void Start()
    {
        showTooltip = true;
    }

    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        if(isSelected)
        {
            // Deselection while the owning group is not selected clears showTooltip and skips
            // Unselect; the next selection then only resets the flag and skips Select, so the
            // tooltip keeps the state it had before the switch.
            if (showTooltip == false)
            {
                showTooltip = true;
                return;
            }
            
            Tooltip.Select();
        }
        else
        {
            if (SelectableGroup.isSelected == false)
            {
                showTooltip = false;
                return;
            }
            
            Tooltip.Unselect();
        }
    }
}
