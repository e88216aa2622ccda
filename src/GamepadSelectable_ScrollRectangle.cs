/*
 * Selectable for a rectangle inside a ScrollRect. Gamepad selection scrolls it into view, and the
 * component reports mouse selection as not allowed. A pointer click selects it through its group,
 * and a click on it while it is selected confirms it.
 */
using lib_BelveTec.ShortWindows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class GamepadSelectable_ScrollRectangle : GamepadSelectable, IPointerClickHandler
{
    [Space]
    [Tooltip("If none is given, uses the GameObject the Component is on.")]
    [SerializeField] private RectTransform vibilityEnshuredRectangle;
    [Space]
    [SerializeField] protected UnityEngine.Events.UnityEvent ConfirmEvent;

    protected override bool IsMouseSelectionAllowed
    {
        get{return false; }
    }
    
    // Gets called from SelectableGroup
    public override void SetSelected(bool isSelected, bool selectedViaMouse = false)
    {
        base.SetSelected(isSelected, selectedViaMouse);
        
        // Only non-mouse selection scrolls. The nearest ScrollRect among the parents is used, and
        // the target defaults to this object's RectTransform, which is then cached in the field.
        if(isSelected && !selectedViaMouse)
        {
            var scrollRect = GetComponentInParent<ScrollRect>();
            if(scrollRect != null)
            {
                if(vibilityEnshuredRectangle == null)
                {
                    vibilityEnshuredRectangle = GetComponent<RectTransform>();
                }

                Vector2 position;
                if(scrollRect.IsShiftNeededToBeVisible(vibilityEnshuredRectangle, out position))
                {
                    // The returned position is applied to the content's world position, not to its
                    // anchoredPosition.
                    scrollRect.content.transform.position = position;
                }
            }
        }
    }

    public override void Confirm()
    {
        base.Confirm();
        ConfirmEvent?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GamepadCursorUtil.EnteredObject(this);

        // Nothing happens without a group or when the element is not selectable; otherwise a first
        // click selects and a second click confirms.
        if(SelectableGroup != null && IsSelectable)
            if(!isSelected)
                SelectableGroup.SetSelectedViaMouse(this);
            else
                Confirm();
    }
}
