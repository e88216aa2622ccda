/*
 * Lets a UI element take part in gamepad navigation as a member of a GamepadSelectableGroup found
 * among its parents. Enabling registers it with that group and disabling removes it. The group
 * drives selection by calling SetSelected, and pointer entry routes back into the group through
 * SetSelectedViaMouse. SetSelected fires the serialized OnSelect and OnDeselect events; with
 * deselectIfNotGamepad set, those visuals are held back outside gamepad input and replayed when
 * gamepad input returns. Confirm, cancel and shift actions are virtual hooks for subclasses.
 */
using lib_BelveTec.ShortWindows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Zenject;

public class GamepadSelectable : MonoBehaviour, IGamepadSelectable, IGamepadNavigatable, IPointerEnterHandler
{
    protected GamepadSelectableGroup parentSelectableGroup;

    protected bool isSelected;

    [SerializeField]
    private UnityEvent OnSelect;
    [SerializeField]
    private UnityEvent OnDeselect;
    [SerializeField]
    private bool deselectIfNotGamepad;

    protected virtual GamepadSelectableGroup SelectableGroup
    {
        get => parentSelectableGroup;
        set => parentSelectableGroup = value;
    }

    public virtual bool IsSelectable => gameObject.activeInHierarchy;
    public Vector3 Position => transform.position;

    public virtual bool IsChangedTroughHorizontalMoves => false;
    public virtual bool IsChangedTroughVerticalMoves => false;

    public bool IsSelected => isSelected;

    protected virtual bool IsMouseSelectionAllowed => GamepadCursorUtil.IsVisible;
    private InputMode currentInputMode => InputModeUtil.CurrentInputMode;

    protected virtual void OnEnable()
    {
        // A subclass may already have set the group through SelectableGroup; the nearest parent
        // group is looked up only when none is set.
        if (parentSelectableGroup == null)
        {
            parentSelectableGroup = gameObject.GetComponentInParent<GamepadSelectableGroup>();
        }

        if (SelectableGroup != null)
        {
            // Resets to deselected before registering, so the element starts in its OnDeselect
            // state and the group picks the selection later.
            SetSelected(false);
            SelectableGroup.AddToGroup(this);
        }

        if (deselectIfNotGamepad)
        {
            // The flag is read again in OnDisable, so the subscribe and the unsubscribe match only
            // while it stays unchanged between them.
            InputModeUtil.OnInputModeChanged += OnInputModeChanged;
        }
    }

    protected virtual void OnDisable()
    {
        if (SelectableGroup != null)
        {
            SelectableGroup.RemoveFromGroup(this);
        }

        if (deselectIfNotGamepad)
        {
            InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
        }
    }

    /// <summary>
    /// Leaving gamepad input only fires OnDeselect and keeps isSelected. Switching back to a
    /// gamepad then fires OnSelect again for the element that was selected.
    /// </summary>
    private void OnInputModeChanged(InputMode inputMode)
    {
        if (!inputMode.IsGamepad())
        {
            OnDeselect?.Invoke();
        } else
        {
            if (isSelected)
            {
                OnSelect?.Invoke();
            }
        }
    }

    public virtual void SetSelected(bool selected, bool selectedViaMouse = false)
    {
        // Stored before the early return, so the group's selection is still tracked while the
        // visuals are held back for non-gamepad input.
        isSelected = selected;

        if (deselectIfNotGamepad && !currentInputMode.IsGamepad())
        {
            return;
        }

        if (selected)
        {
            OnSelect?.Invoke();
            // Renews the group's shared input pause, so stick polling waits one pause length after
            // this selection.
            parentSelectableGroup?.UpdateInputPauseEnd();
        } else
        {
            OnDeselect?.Invoke();
        }
    }

    public virtual void SetSelect()
    {
        // Goes through the pointer path with no event data, so it selects only when
        // IsMouseSelectionAllowed holds.
        OnPointerEnter(null);
    }


	public virtual void Confirm()
    {
        Log.iDebug($"GamepadSelectable\tConfirm Selectable {gameObject.name}");
    }

    public virtual void Confirm2ndAction()
    {
        Log.iDebug($"GamepadSelectable\tConfirm2ndAction Selectable {gameObject.name}");
    }

    public virtual void Confirm3rdAction()
    {
        Log.iDebug($"GamepadSelectable\tConfirm3rdAction Selectable {gameObject.name}");
    }

    /// <summary>
    /// Returning false lets the group fall back to closing the nearest IClosableMenu; a subclass
    /// returns true to consume the cancel.
    /// </summary>
    public virtual bool Cancel()
    {
        return false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Reported before the mouse check, so the cursor utility is told of every entry even when
        // mouse selection isn't allowed.
        GamepadCursorUtil.EnteredObject(this);

        if (!IsMouseSelectionAllowed)
        {
            return;
        }

        if (SelectableGroup != null && IsSelectable)
        {
            SelectableGroup.SetSelectedViaMouse(this);
        }
    }

    #region Selectable Position by input Value

    /// <summary>
    /// The group calls these only when IsChangedTroughHorizontalMoves or
    /// IsChangedTroughVerticalMoves is true, and the base leaves both false, so reaching the base
    /// logs an error.
    /// </summary>
    public virtual void HorizontalSelectionShift(float valueChange)
    {
        Log.e($"GamepadSelectable\tUnexpectedly Called HorizontalMove on Selectable {gameObject.name}");
    }

    public virtual void VerticalSelectionShift(float valueChange)
    {
        Log.e($"GamepadSelectable\tUnexpectedly Called VerticalMove on Selectable {gameObject.name}");
    }

    #endregion

    GameObject IGamepadNavigatable.gameObject => gameObject;
    Transform IGamepadNavigatable.transform => transform;
}
