/*
 * Routes gamepad navigation input to a set of selectable UI groups and keeps one of them as the
 * current selection. Zenject injects the input source, after which Init subscribes every handler
 * to its events, and the finalizer unsubscribes them. AddGroup and RemoveGroup keep
 * selectableGroups ordered with the most recently selected group at the front, and each call
 * recomputes MaximumPriorityGroup, the groups that share the highest priority. Movement and number
 * input go to the current group, or select the first selectable group when none is current.
 * Confirm, cancel and the extra actions first press the receivers of the top-priority groups and
 * fall back to the current group only if none was pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lib_BelveTec.ShortWindows;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

public class GamepadSelectableGroupController
{
    /// <summary>
    /// Front-to-back order decides which group SelectFirstSelectable picks. SetSelectedGroup moves
    /// each newly selected group to index 0, and AddGroup puts a group of equal or higher priority
    /// than the current one at index 0.
    /// </summary>
    private List<GamepadSelectableGroup> selectableGroups = new List<GamepadSelectableGroup>();
    protected GamepadSelectableGroup currentSelected;
    /// <summary>
    /// Rebuilt by UpdateMaximumPriorityGroup after every add or remove; only these groups'
    /// receivers are pressed, and only they switch category.
    /// </summary>
    protected List<GamepadSelectableGroup> MaximumPriorityGroup = new List<GamepadSelectableGroup>();

    public INavigationInput NavigationInput;
    /// <summary>
    /// Last raw stick values, stored on every callback before any early return, so LeftStickInput
    /// and RightStickInput reflect the latest read even when the input is not forwarded to a group.
    /// </summary>
    protected Vector2 leftStickInput = Vector2.zero;
    protected Vector2 rightStickInput = Vector2.zero;
    public Vector2 LeftStickInput { get { return leftStickInput; } }
    public Vector2 RightStickInput { get { return rightStickInput; } }
    
    /// <summary>
    /// Zenject calls this after construction; NavigationInput must be set before Init subscribes to
    /// its events.
    /// </summary>
    [Inject]
    private void Inject(INavigationInput navInput)
    {
        NavigationInput = navInput;
        Init();
    }
    
    void Init()
    {
        NavigationInput.OnSelect += s_ReactToMovementInput;
        NavigationInput.OnSelectAlternative += s_ReactToMovementAlternativeInput;
        NavigationInput.OnSelectDPad += s_ChangeSelected_DPad ;
        NavigationInput.OnConfirm += s_ConfirmSelected;
        NavigationInput.OnAlternativeConfirm += s_AlternativeConfirmSelected;
        NavigationInput.OnConfirm2ndAction += s_Confirm2ndActionSelected;
        NavigationInput.OnConfirm3ndAction += s_Confirm3rdActionSelected;
        NavigationInput.OnCancel += s_CancelSelection;
        NavigationInput.OnTabNext += s_SelectNextCategory;
        NavigationInput.OnTabPrev += s_SelectPreviousCategory;
    }
    
    /// <summary>
    /// Runs when the garbage collector finalizes the controller and removes each handler that Init
    /// added.
    /// </summary>
    ~GamepadSelectableGroupController()
    {
        NavigationInput.OnSelect -= s_ReactToMovementInput;
        NavigationInput.OnSelectAlternative -= s_ReactToMovementAlternativeInput;
        NavigationInput.OnSelectDPad -= s_ChangeSelected_DPad ;   
        NavigationInput.OnConfirm -= s_ConfirmSelected;
        NavigationInput.OnAlternativeConfirm -= s_AlternativeConfirmSelected;
        NavigationInput.OnConfirm2ndAction -= s_Confirm2ndActionSelected;
        NavigationInput.OnConfirm3ndAction -= s_Confirm3rdActionSelected;    
        NavigationInput.OnCancel -= s_CancelSelection;
        NavigationInput.OnTabNext -= s_SelectNextCategory;
        NavigationInput.OnTabPrev -= s_SelectPreviousCategory;
    }
    
    // Manage the contents of the list.
    public void AddGroup(GamepadSelectableGroup addedGroup)
    {
        // Example: the current group has priority 2; adding priority 1 appends the group to the
        // end, while adding priority 2 or 3 puts it at the front, where SelectFirstSelectable
        // reaches it first if it is selectable. With no current group the new one is appended.
        if(currentSelected == null || addedGroup.priority < currentSelected.priority)
        {
            selectableGroups.Add(addedGroup);
        }
        else
        {
            selectableGroups.Insert(0, addedGroup);
        }
        SelectFirstSelectable();
        // SelectFirstSelectable may have picked another group, so a newly added group that did not
        // become current is explicitly marked unselected.
        if(addedGroup != currentSelected)
            addedGroup.SetGroupIsSelected(false);

        UpdateMaximumPriorityGroup();
    }

    public void RemoveGroup(GamepadSelectableGroup removedGroup)
    {
        selectableGroups.Remove(removedGroup);
        // Clearing currentSelected first keeps SetSelectedGroup from calling
        // SetGroupIsSelected(false) on the removed group; if no group qualifies, the controller is
        // left with no current group.
        if(removedGroup == currentSelected)
        {
            currentSelected = null;
            SelectFirstNonEmpty();
        }

        UpdateMaximumPriorityGroup();
    }
    
    /// <summary>
    /// Selects the first selectable group in list order, which under the ordering rule is the most
    /// recently selected group that is still selectable; if none is selectable, the current group
    /// is unchanged.
    /// </summary>
    public void SelectFirstSelectable()
    {
        //Hotfix: ignore null selectableGroups
        foreach(GamepadSelectableGroup group in selectableGroups)
            if(group == null || group.gameObject == null)
                if(group != null && group.gameObject == null)
                    Log.e($"SelectableGroups\tHolds reference to component of type {group.GetType()}, without GameObject.\n");
                    
        // Unity's overloaded == also treats destroyed components as null, so destroyed groups are
        // skipped here; the loop above only logs and never removes entries.
        foreach(GamepadSelectableGroup group in selectableGroups)
        {
            if(group == null)
                continue;
            //Selects the first group, the GroupSelectables.selectableGroups list is ordered in such way, that the first selectable group, is the last selected group
            if(group.IsSelectable)
            {
                SetSelectedGroup(group);
                return;
            }
        }
    }

    /// <summary>
    /// Works like SelectFirstSelectable but prefers a group that is both selectable and not empty;
    /// when every selectable group is empty it falls back to the first selectable one.
    /// </summary>
    public void SelectFirstNonEmpty()
    {
        //Hotfix: ignore null selectableGroups
        foreach(GamepadSelectableGroup group in selectableGroups)
            if(group == null || group.gameObject == null)
                if(group != null && group.gameObject == null)
                    Log.e($"SelectableGroups\tHolds reference to component of type {group.GetType()}, without GameObject.\n");
                    
        foreach(GamepadSelectableGroup group in selectableGroups)
        {
            if(group == null)
                continue;
            //Selects the first group, the GroupSelectables.selectableGroups list is ordered in such way, that the first selectable group, is the last selected group
            if(group.IsSelectable && !group.IsEmpty)
            {
                SetSelectedGroup(group);
                return;
            }
        }

        SelectFirstSelectable();
    }

    public void SetSelectedGroup(GamepadSelectableGroup newSelected)
    {
        // Is the new group selected already
        if(currentSelected == newSelected)
            return;

        // For the group that should be unselected
        if(currentSelected != null)
            currentSelected.SetGroupIsSelected(false);

        // Passing null deselects the old group and leaves no current group without reordering the
        // list.
        currentSelected = newSelected;

        // For the group that should be selected
        if(newSelected != null)
        {
            newSelected.SetGroupIsSelected(true);
            Log.iDebug("SelectableGroups\tShift Group Selection to " + newSelected.gameObject.name + "\n");
            // Moving the group to index 0 keeps the list in most-recently-selected order, e.g. [A,
            // B, C] with C selected becomes [C, A, B].
            selectableGroups.Remove(newSelected);
            selectableGroups.Insert(0, newSelected);
        }
    }
    public bool IsSelected(GamepadSelectableGroup group)
    {
        return group == currentSelected;
    }

    void UpdateMaximumPriorityGroup()
    {
        // Aggregate throws on an empty sequence, so an empty list leaves MaximumPriorityGroup
        // empty and returns early.
        if(selectableGroups.Count <= 0)
        {
            MaximumPriorityGroup = new List<GamepadSelectableGroup>();
            return;
        }
        
        // Only the priority value is kept from Aggregate, so it does not matter which of several
        // tied groups it returns. Example: priorities [1, 3, 3, 2] give 3, and both priority-3
        // groups go into MaximumPriorityGroup.
        var indexAtMax = selectableGroups.Aggregate((i1, i2) => i1.priority > i2.priority ? i1 : i2).priority;

        MaximumPriorityGroup = selectableGroups.Where(s => s.priority == indexAtMax).ToList();
    }
    
    // Recieving inputs
    public void s_ChangeSelected(Vector2 directions)
    {
        // Unity's implicit bool on the component is false both for null and for a destroyed group,
        // so either case falls back to selecting the first selectable group.
        if(currentSelected)
            currentSelected.ChangeSelected(directions);
        else
            SelectFirstSelectable();
    }

    public void s_ChangeSelectedOrScroll(Vector2 directions)
    {
        if(currentSelected)
            currentSelected.ChangeSelectedOrScroll(directions);
        else
            SelectFirstSelectable();
    }

    public void s_ChangeSelected_DPad(Vector2 directions)
    {
        if(currentSelected)
            currentSelected.ChangeSelected_DPad(directions);
        else
            SelectFirstSelectable();
    }

    public void s_ReactToMovementInput(InputAction.CallbackContext ctx)
    {
        // The left stick is stored before the check so LeftStickInput stays current, but a group
        // using alternative select ignores it and is driven from the right-stick handler instead.
        leftStickInput = ctx.ReadValue<Vector2>();
        if(currentSelected && currentSelected.UseAlternativeSelect)
            return;
            
        if(currentSelected)
            currentSelected.ReactToMovementInput(ctx);
        else
            SelectFirstSelectable();
    }

    public void s_ReactToMovementAlternativeInput(InputAction.CallbackContext ctx)
    {
        rightStickInput = ctx.ReadValue<Vector2>();
        // Right-stick input is forwarded only to a current group that uses alternative select;
        // after that, SelectFirstSelectable runs whether or not a group is current.
        if(currentSelected)
        {
            if(!currentSelected.UseAlternativeSelect)
                return;
        }
            
        if(currentSelected)
            currentSelected.ReactToMovementInput(ctx);

        SelectFirstSelectable();
    }

    public void s_SelectByNumber(int position)
    {
        if(currentSelected)
            currentSelected.SelectByNumber(position);
        else
            SelectFirstSelectable();
    }

    public void s_ConfirmSelected()
    {
        // If any group press their reciever
        var recievers = new List<GamepadReceiver>();
        // Receivers from all top-priority groups are gathered, so a receiver on any of them takes
        // the confirm ahead of the current group, which confirms only if no receiver was
        // interactable.
        foreach(GamepadSelectableGroup group in MaximumPriorityGroup)
        {
            recievers.AddRange(group.confirmRecievers);
        }
        bool success = PressReciever(recievers);

        // If no reciever was found
        if(!success)
        {
            // Confirm selected 
            if(currentSelected)
                currentSelected.ConfirmSelected();
        }
    }

    public void s_AlternativeConfirmSelected()
    {
        // If any group press their reciever
        var recievers = new List<GamepadReceiver>();
        // Draws on the same confirmRecievers lists as s_ConfirmSelected; only the fallback
        // differs, calling AlternativeConfirmSelected.
        foreach(GamepadSelectableGroup group in MaximumPriorityGroup)
        {
            recievers.AddRange(group.confirmRecievers);
        }
        bool success = PressReciever(recievers);

        // If no reciever was found
        if(!success)
        {
            // Confirm selected 
            if(currentSelected)
                currentSelected.AlternativeConfirmSelected();
        }
    }
    public void s_Confirm2ndActionSelected()
    {
        // If any group press their reciever
        var recievers = new List<GamepadReceiver>();
        foreach(GamepadSelectableGroup group in MaximumPriorityGroup)
        {
            recievers.AddRange(group.confirm2ndRecievers);
        }
        bool success = PressReciever(recievers);

        // If no reciever was found
        if(!success)
        {
            // Confirm selected 
            if(currentSelected)
                currentSelected.Confirm2ndActionSelected();
        }
    }

    public void s_Confirm3rdActionSelected()
    {
        // If any group press their reciever
        var recievers = new List<GamepadReceiver>();
        foreach(GamepadSelectableGroup group in MaximumPriorityGroup)
        {
            recievers.AddRange(group.confirm3rdRecievers);
        }
        bool success = PressReciever(recievers);

        // If no reciever was found
        if(!success)
        {
            // Confirm selected 
            if(currentSelected)
                currentSelected.Confirm3rdActionSelected();
        }
    }

    public void s_CancelSelection()
    {
        var recievers = new List<GamepadReceiver>();
        // Cancel follows the same pattern: the cancel receivers of the top-priority groups come
        // first, then the current group's CancelSelection.
        foreach (GamepadSelectableGroup group in MaximumPriorityGroup)
        {
            recievers.AddRange(group.cancelRecievers);
        }

        var success = PressReciever(recievers);
        
        if (!success)
        {
            // Cancel selected
            if (currentSelected)
                currentSelected.CancelSelection();
        }
    }

    public void s_SelectNextCategory()
    {
        SelectCategory(1);
    }

    public void s_SelectPreviousCategory()
    {
        SelectCategory(-1);
    }

    /// <summary>
    /// Each top-priority group moves to its next group, +1 from OnTabNext and -1 from OnTabPrev;
    /// the current selection is not consulted.
    /// </summary>
    public void SelectCategory(float direction)
    {
        foreach(var group in MaximumPriorityGroup)
        {
            if(group == null)
                continue;
            group.SelectNextGroup(direction, true);
        }
    }

    // Utility
    bool PressReciever(List<GamepadReceiver> recieverList)
    {
        // if none is given return
        if(recieverList == null)
            return false;

        // Every non-null, interactable receiver is pressed, not just the first, and success is
        // true if at least one was pressed. An empty list returns false, so the caller falls back
        // to the current group.
        bool success = false;
        var i = 0;
        while (i < recieverList.Count)
        {
            if(recieverList[i] != null && recieverList[i].Interactable)
            {
                recieverList[i].PressButton();
                success = true;
            }

            i++;
        }

        return success;
    }
}
