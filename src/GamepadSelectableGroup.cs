/*
 * Holds a set of GamepadSelectable elements and turns gamepad, D-pad, number and mouse input into
 * changes of which one is selected, plus confirm, cancel and tabbing to neighbour groups. Each
 * enabled group registers with an injected GamepadSelectableGroupController, which calls
 * SetGroupIsSelected. While a group is flagged selected, Update repairs a lost selection and polls
 * the stick. Elements register through AddToGroup, and the list is sorted at the end of the frame;
 * that order drives number selection, the nearest-neighbour fallback and the default selection. A
 * static pause timestamp, shared by every group, throttles repeated stick moves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using lib_BelveTec.ShortWindows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

public class GamepadSelectableGroup : MonoBehaviour, IGamepadNavigatable
{
    /// <summary>
    /// Order matters here. It is the sort order after SortSelectableGroup, or registration order
    /// when useDPadLikeNumbers skips sorting, and SelectByNumber maps positions onto it.
    /// </summary>
    protected List<GamepadSelectable> groupSelectables = new List<GamepadSelectable>();
    /// <summary>
    /// When a receiver list is non-empty, its receivers take the matching action instead of the
    /// selected element.
    /// </summary>
    [HideInInspector] public List<GamepadReceiver> cancelRecievers = new List<GamepadReceiver>();
    [HideInInspector] public List<GamepadReceiver> confirmRecievers = new List<GamepadReceiver>();
    [HideInInspector] public List<GamepadReceiver> confirm2ndRecievers = new List<GamepadReceiver>();
    [HideInInspector] public List<GamepadReceiver> confirm3rdRecievers = new List<GamepadReceiver>();
    [HideInInspector] public List<GamepadCategorySwitcher> categories = new List<GamepadCategorySwitcher>();
    [UnityEngine.SerializeField] public int priority = 0;

    [UnityEngine.SerializeField] private bool sortHorizontal = false;

    [UnityEngine.Space]
    [UnityEngine.SerializeField] private bool selectByNumber = false;
    [UnityEngine.Tooltip("If true, elements selected through InputAction via their list position (default: Number Keys) are selected and also directly confirmed, without needing another input.")]
    [UnityEngine.SerializeField] private bool directlyConfirmNumberSelection = false;
    [UnityEngine.Tooltip("If true, the D-Pad might be used to select an element via their list position (counterclockwise, starting left).")]
    [UnityEngine.SerializeField] private bool useDPadLikeNumbers;
    [UnityEngine.SerializeField] private bool useDPadOnly;
    [UnityEngine.SerializeField] private bool useAlternativeConfirm;
    [UnityEngine.SerializeField] private bool useAlternativeSelect;
    [UnityEngine.SerializeField] private bool allowSelectionWithoutActiveSelectable = false;

    [UnityEngine.Header("Tab Menu Neighbors")]
    [UnityEngine.Tooltip("Priority List which active GamepadSelectableGroup should be selected if the player tabs left")]
    [UnityEngine.SerializeField] private List<GamepadSelectableGroup> nextSelectedGroupLeft;
    [UnityEngine.Tooltip("Priority List which active GamepadSelectableGroup should be selected if the player tabs right")]
    [UnityEngine.SerializeField] private List<GamepadSelectableGroup> nextSelectedGroupRight;
    [UnityEngine.Tooltip("Button pressed if none of the GamepadSelectableGroup of nextSelectedGroupLeft is selectable.")]
    [UnityEngine.SerializeField] private UnityEngine.UI.Selectable buttonPressLeft;
    [UnityEngine.Tooltip("Button pressed if none of the GamepadSelectableGroup of nextSelectedGroupRight is selectable.")]
    [UnityEngine.SerializeField] private UnityEngine.UI.Selectable buttonPressRight;
    [UnityEngine.Space]
    [UnityEngine.SerializeField] private UnityEvent onSelected;
    [UnityEngine.SerializeField] private UnityEvent onDelesected;

    private Coroutine waitingDelayedSorting;

    protected GamepadSelectable currentSelected;
    public bool isSelected;
    private GamepadSelectableGroupController gamepadSelectableGroupController;

    [UnityEngine.Tooltip("Used to limit Input interpretation. E.g. after how many Seconds the Stick Position results in another Selection Change, if zero, default(0.25s) is used.\nAlso used to avoid double shifting between Categories under specific circumstances.")]
    [SerializeField]
    private float inputPauseLength;
    /// <summary>
    /// Static, so every group shares one pause: a move in any group delays stick polling in all of
    /// them.
    /// </summary>
    private static float inputPauseEnd;

    [UnityEngine.Header("No Selectables in corresponding direction")]
    [UnityEngine.SerializeField]
    private bool useCategorySwapInvokes;
    [UnityEngine.SerializeField]
    private bool useHorizontalMenuSelectables;

    protected bool ignoreNewSelections;
    protected bool ignoreSelectionEnter;
    /// <summary>
    /// Set 100 ms after enabling or a group change; until then ConfirmSelected does nothing.
    /// </summary>
    private bool initialDelay;

    #region Properties

    public bool IsEmpty => groupSelectables.Count == 0;

    public bool UseAlternativeSelect => useAlternativeSelect;

    public GamepadSelectable CurrentSelected => currentSelected;

    protected bool IsVisible
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed object as null, which is
            // logged and read as not visible.
            if (gameObject == null)
            {
                Debug.LogError($"[GamepadSelectableGroup] IsVisible called on a group whose game" +
                    $" object is null (Type: {GetType()})\n");
                return false;
            }

            return gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Asks the controller, unlike the public isSelected field that SetGroupIsSelected sets.
    /// SetSelected uses this one to decide whether to highlight.
    /// </summary>
    protected virtual bool IsSelected => gamepadSelectableGroupController.IsSelected(this);

    /// <summary>
    /// Uses unscaled real time, so the pause also runs out while the time scale is zero.
    /// </summary>
    public static bool IsInputPauseOver => Time.realtimeSinceStartup > inputPauseEnd;

    public bool IgnoreNewSelections { get => ignoreNewSelections; set => ignoreNewSelections = value; }
    public bool IgnoreSelectionEnter { get => ignoreSelectionEnter; set => ignoreSelectionEnter = value; }


    public bool IsSelectable
    {
        get
        {
            if (gameObject == null)
            {
                Log.e($"[GamepadSelectableGroup] IsSelectable called on a group whose game" +
                    $" object is null (Type: {GetType()})\n");

                return false;
            }

            return gameObject.activeInHierarchy;
        }
    }

    public Vector3 Position
    {
        get
        {
            if (gameObject == null || transform == null)
            {
                Log.e($"[GamepadSelectableGroup] Position called on a group ({GetType()}) whose game" +
                    $" object or transform is null");
                return Vector3.zero;
            }

            return transform.position;
        }
    }
    #endregion

    #region Init

    /// <summary>
    /// Zenject method injection. OnEnable and OnDisable both use the controller, so it must be
    /// injected before the group is enabled.
    /// </summary>
    [Inject]
    private void Inject(GamepadSelectableGroupController obj)
    {
        gamepadSelectableGroupController = obj;
    }

    protected virtual void OnEnable()
    {
        gamepadSelectableGroupController.AddGroup(this);
        StartInitialDelay();
    }

    protected virtual void OnDisable()
    {
        gamepadSelectableGroupController.RemoveGroup(this);
    }

    /// <summary>
    /// The flag is cleared at once and set again when the async 100 ms delay ends.
    /// </summary>
    private async void StartInitialDelay()
    {
        initialDelay = false;
        await Task.Delay(100);
        initialDelay = true;
    }
    #endregion

    #region Selection Shift

    /// <summary>
    /// Only a group whose isSelected flag is set runs this. Unless either ignore flag is set, a
    /// missing or unlisted current element triggers a re-sort and a default selection. A listed but
    /// inactive element hands the selection to its nearest neighbour in list order.
    /// </summary>
    protected virtual void Update()
    {
        if (!isSelected)
        {
            return;
        }

        if (!ignoreNewSelections && !ignoreSelectionEnter)
        {
            if (currentSelected == null || !groupSelectables.Contains(currentSelected))
            {
                SortSelectableGroup();
            } else if (!currentSelected.IsSelectable)
            {
                SelectNextToCurrentlySelected();
            }
        }

        if (IsInputPauseOver && !useDPadOnly)
        {
            if (InputModeUtil.CurrentInputMode.IsGamepad())
            {
                // Polled once per pause rather than on input events, so a held stick repeats one
                // step per pause. The alternative-select flag reads the right stick instead of the
                // left.
                ChangeSelected(
                    useAlternativeSelect ?
                        gamepadSelectableGroupController.RightStickInput :
                        gamepadSelectableGroupController.LeftStickInput);
                UpdateInputPauseEnd();
                return;
            }

            // Outside gamepad input the pause is still renewed, so the first stick read after
            // switching to a gamepad can wait up to one pause length.
            UpdateInputPauseEnd();
        }
    }

    public void SetGroupIsSelected(bool isSelected)
    {
        // Restarting the delay blocks ConfirmSelected for 100 ms after the group gains or loses
        // focus.
        StartInitialDelay();
        Log.iDebug($"SelectableGroup\t{(isSelected ? "Selected" : "Deselect")} {GetType()} ({gameObject.name})");
        this.isSelected = isSelected;
        if (isSelected)
            onSelected?.Invoke();
        else
            onDelesected?.Invoke();

        // Brings the stored element's highlight in line with the new group state.
        currentSelected?.SetSelected(isSelected);
    }
    #endregion

    #region Group Changes

    public void AddToGroup(GamepadSelectable addedSelectable)
    {
        // Duplicates are ignored.
        if (!groupSelectables.Contains(addedSelectable))
        {
            groupSelectables.Add(addedSelectable);
            if (ignoreNewSelections)
            {
                // While new selections are ignored, the element is listed but no sort or default
                // selection is scheduled.
                return;
            }
            // Several additions in one frame share a single end-of-frame sort.
            if (waitingDelayedSorting == null)
            {
                waitingDelayedSorting = StartCoroutine(DelayedSortSelectableGroup());
            }
        }
    }

    public void RemoveFromGroup(GamepadSelectable removedSelectable)
    {
        // The selection must move while the element is still listed, because the neighbour search
        // starts from its index.
        if (removedSelectable == currentSelected && !ignoreNewSelections)
        {
            if (groupSelectables.Count > 1)
            {
                SelectNextToCurrentlySelected();
            }
            else
            {
                // With no other element left, the group ends with no selection.
                SetSelected(null);
            }
        }

        groupSelectables.Remove(removedSelectable);
    }
    #endregion

    #region Selection By Player Input

    /// <summary>
    /// Acts only on the started phase, so one push gives one move here; held input is handled by
    /// the polling in Update.
    /// </summary>
    public void ReactToMovementInput(InputAction.CallbackContext ctx)
    {
        if (!IsVisible || useDPadOnly)
        {
            return;
        }

        if (ctx.started)
        {
            ChangeSelected(ctx.ReadValue<Vector2>());
            UpdateInputPauseEnd();
        }
    }

    /// <summary>
    /// A current element that changes through moves, such as a slider, takes the move when its axis
    /// dominates; equal axes fall through. Otherwise the direction-based search picks a neighbour.
    /// A mainly horizontal move with no neighbour tabs to the next group.
    /// </summary>
    public virtual void ChangeSelected(Vector2 direction)
    {
        if (!IsVisible || ignoreSelectionEnter)
        {
            return;
        }

        // Slider, etc.
        if (currentSelected)
        {
            if (currentSelected.IsChangedTroughHorizontalMoves
                && Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
            {
                currentSelected.HorizontalSelectionShift(direction.x);
                return;
            }

            if (currentSelected.IsChangedTroughVerticalMoves
                && Mathf.Abs(direction.x) < Mathf.Abs(direction.y))
            {
                currentSelected.VerticalSelectionShift(direction.y);
                return;
            }
        }

        if(GamepadSelectableFunction.ChangeSelected_DirectionBased(direction, groupSelectables, currentSelected, out GamepadSelectable newSelected))
        {
            SetSelected(newSelected);
            return;
        }

        // Selection Change to another Category
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            SelectNextGroup(direction.x);
        }
    }

    /// <summary>
    /// Any nonzero x first tries scrolling and then tabbing to a neighbour group. Only if neither
    /// handles it does a normal selection change run, and that also waits for the input pause.
    /// </summary>
    public virtual void ChangeSelectedOrScroll(Vector2 direction)
    {
        if (useDPadOnly)
        {
            return;
        }

        if (Scroll(direction) || SelectNextGroup(direction.x))
        {
            return;
        }

        // Selection
        if (IsInputPauseOver)
        {
            ChangeSelected(direction);
        }
    }

    public virtual void ChangeSelected_DPad(Vector2 direction)
    {
        if (UseDPadOptions(direction))
        {
            return;
        }

        ChangeSelected(direction);
    }

    protected virtual bool Scroll(Vector2 direction)
    {
        return false;
    }

    /// <summary>
    /// Maps a D-pad press to a 1-based position counterclockwise from the left: left 1, down 2,
    /// right 3, up 4, with equal axes read as vertical. It returns true whenever the mapping
    /// applies, even if SelectByNumber selects nothing, so ChangeSelected_DPad doesn't navigate.
    /// </summary>
    protected virtual bool UseDPadOptions(Vector2 direction)
    {
        if (!useDPadLikeNumbers || groupSelectables.Count > 4)
        {
            return false;
        }

        int position;
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            position = direction.x < 0 ? 1 : 3;
        } else
        {
            position = direction.y < 0 ? 2 : 4;
        }

        SelectByNumber(position);
        return true;
    }



    protected virtual void SelectFirstPossible()
    {
        for (int i = 0; i < groupSelectables.Count; i++)
        {
            if (groupSelectables[i].IsSelectable)
            {
                SetSelected(groupSelectables[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Position is 1-based, so 3 selects index 2. Out-of-range or unselectable positions are
    /// ignored.
    /// </summary>
    public void SelectByNumber(int position)
    {
        if (!IsVisible || !selectByNumber)
        {
            return;
        }

        int index = position - 1;

        if (index >= 0 && index < groupSelectables.Count && groupSelectables[index].IsSelectable)
        {
            SetSelected(groupSelectables[index]);

            if (directlyConfirmNumberSelection)
            {
                ConfirmSelected();
            }
        }
    }
    #endregion

    private void SelectNextToCurrentlySelected()
    {
        SelectNearestSelectable(groupSelectables.IndexOf(currentSelected), true);
    }

    /// <summary>
    /// Searches outward from startIndex, trying the lower index before the higher one at each
    /// distance. From index 2 of 5, with the start ignored, it checks 1, 3, 0 and 4. A start of -1,
    /// for an unlisted element, checks from index 0 upward. If nothing is selectable, the selection
    /// is cleared.
    /// </summary>
    private void SelectNearestSelectable(int startIndex, bool ignoreSelectableAtStartIndex)
    {
        int count = groupSelectables.Count;
        for (int i = ignoreSelectableAtStartIndex ? 1 : 0; i < count; i++)
        {
            int index = startIndex - i;
            if (index >= 0 && groupSelectables[index].IsSelectable)
            {
                SetSelected(groupSelectables[index]);
                return;
            }
            index = startIndex + i;
            if (index < count && groupSelectables[index].IsSelectable)
            {
                SetSelected(groupSelectables[index]);
                return;
            }
        }

        // No Selection possible.
        SetSelected(null);
    }


    #region Confirm Selection

    /// <summary>
    /// Only one of ConfirmSelected and AlternativeConfirmSelected acts, chosen by
    /// useAlternativeConfirm, so the two confirm inputs don't both fire.
    /// </summary>
    public virtual void ConfirmSelected()
    {
        if (!useAlternativeConfirm)
        {
            ConfirmSelected(false);
        }
    }

    public virtual void AlternativeConfirmSelected()
    {
        if (useAlternativeConfirm)
        {
            ConfirmSelected(false);
        }
    }

    /// <summary>
    /// ignoreVisibility skips only the visibility check; the initial delay and ignoreSelectionEnter
    /// still block. Every confirm receiver is pressed, and the selected element is confirmed only
    /// when there are no receivers.
    /// </summary>
    public virtual void ConfirmSelected(bool ignoreVisibility)
    {
        if ((!ignoreVisibility && !IsVisible) || !initialDelay || ignoreSelectionEnter)
        {
            return;
        }

        if (confirmRecievers.Count > 0)
        {
            foreach (GamepadReceiver reciever in confirmRecievers)
            {
                reciever.PressButton();
            }
        }
        else if (currentSelected)
        {
            currentSelected.Confirm();
        }
    }

    /// <summary>
    /// Unlike ConfirmSelected, this and the third-action method check only visibility, not the
    /// initial delay.
    /// </summary>
    public virtual void Confirm2ndActionSelected()
    {
        if (!IsVisible)
        {
            return;
        }

        if (confirm2ndRecievers.Count > 0)
        {
            foreach (GamepadReceiver reciever in confirm2ndRecievers)
            {
                reciever.PressButton();
            }
        } else if (currentSelected)
        {
            currentSelected.Confirm2ndAction();
        }
    }

    public virtual void Confirm3rdActionSelected()
    {
        if (!IsVisible)
        {
            return;
        }

        if (confirm3rdRecievers.Count > 0)
        {
            foreach (GamepadReceiver reciever in confirm3rdRecievers)
            {
                reciever.PressButton();
            }
        }
        else if (currentSelected)
        {
            currentSelected.Confirm3rdAction();
        }
    }

    /// <summary>
    /// The selected element can consume the cancel by returning true. Otherwise the nearest
    /// IClosableMenu on this object or a parent is closed.
    /// </summary>
    public virtual void CancelSelection()
    {
        if (!IsVisible)
        {
            return;
        }

        if (currentSelected && currentSelected.Cancel())
        {
            return;
        }

        IClosableMenu closeElement = GetComponentInParent<IClosableMenu>();
        if(closeElement != null)
        {
            closeElement.Close();
        }
    }
    #endregion

    #region Selection Change

    /// <summary>
    /// The old element is deselected before the field changes. While the controller doesn't report
    /// this group as selected, the new element is only stored, not highlighted; SetGroupIsSelected
    /// highlights it later.
    /// </summary>
    public virtual void SetSelected(GamepadSelectable newSelected, bool selectedViaMouse = false)
    {
        if (currentSelected != null)
        {
            currentSelected.SetSelected(false, selectedViaMouse);
        }

        currentSelected = newSelected;

        if (newSelected != null && IsSelected)
        {
            newSelected.SetSelected(true, selectedViaMouse);
        }
    }

    public virtual void SetSelectedViaMouse(GamepadSelectable newSelected)
    {
        // The group is handed to the controller before SetSelected checks IsSelected.
        gamepadSelectableGroupController.SetSelectedGroup(this);
        SetSelected(newSelected, true);
    }

    public virtual void SetSelectedGroup()
    {
        gamepadSelectableGroupController.SetSelectedGroup(this);
    }
    #endregion

    #region Selectable Group Function
    /// <summary>
    /// Sorts Group to SelectedInput and selects first from Left to right/top to bottom.
    /// </summary>
    private void SortSelectableGroup()
    {
        if (groupSelectables.Count > 1)
        {
            // Sorting is skipped for D-pad numbering, so positions keep their registration order.
            if (!useDPadLikeNumbers)
            {
                if (sortHorizontal)
                {
                    // Horizontal order: left to right, with higher y first among equal x.
                    groupSelectables.Sort(delegate (GamepadSelectable first, GamepadSelectable second) {
                        int result = first.transform.position.x.CompareTo(second.transform.position.x);
                        return result == 0 ? second.transform.position.y.CompareTo(first.transform.position.y) : result;     // Descending Order
                    });
                }
                else
                {
                    // Default order: higher y first, then left to right. For example, (0,0),
                    // (1,1), (0,1) sorts to (0,1), (1,1), (0,0).
                    groupSelectables.Sort(delegate (GamepadSelectable first, GamepadSelectable second) {
                        int result = second.transform.position.y.CompareTo(first.transform.position.y);
                        return result == 0 ? first.transform.position.x.CompareTo(second.transform.position.x) : result;
                    });
                }
            }
        } else if(IsSelected)
        {
            // With one element or none, a group the controller reports as selected asks it to move
            // to the first non-empty group.
            gamepadSelectableGroupController.SelectFirstNonEmpty();
        }

        #region Selection

        // Runs after every sort, so sorting also resets the selection to the first selectable
        // element.
        SelectFirstPossible();
                #endregion

    }

    private IEnumerator DelayedSortSelectableGroup()
    {
        yield return new WaitForEndOfFrame();
        // Cleared before sorting, so additions made during the sort schedule a fresh one.
        waitingDelayedSorting = null;
        SortSelectableGroup();
    }
    #endregion

    #region Group Change

    /// <summary>
    /// Tries three options in order: category switching, which needs both the serialized flag and
    /// the argument and steps every switcher; the first active, non-empty group in the left or
    /// right priority list; then the fallback button. Returns whether any of them handled the move.
    /// A zero direction does nothing.
    /// </summary>
    public bool SelectNextGroup(float nextDirection, bool useCategorySwap = false)
    {
        if (nextDirection == 0)
            return false;      // Nothing to do

        Log.iDebug($"SelectableGroup\t{gameObject.name}: Select next Group/Menu({(nextDirection < 0 ? "left" : "right")})");

        // Check MenuSwapping first, if player wants to tab while in menu
        if (useCategorySwapInvokes && useCategorySwap)
        {
            foreach (GamepadCategorySwitcher aCategory in categories)
            {
                if (nextDirection < 0)
                    aCategory.Previous();
                else
                    aCategory.Next();
            }
            UpdateInputPauseEnd();
            return true;
        }

        List<GamepadSelectableGroup> groups = nextDirection < 0 ? nextSelectedGroupLeft : nextSelectedGroupRight;

        foreach (GamepadSelectableGroup group in groups)
        {
            if (group.IsSelectable && !group.IsEmpty)
            {
                gamepadSelectableGroupController.SetSelectedGroup(group);
                UpdateInputPauseEnd();
                return true;
            }
        }

        Selectable selectable = nextDirection < 0 ? buttonPressLeft : buttonPressRight;
        if (selectable != null)
        {
            ConfirmSelectable(selectable);
            UpdateInputPauseEnd();
            return true;
        }

        return false;
    }

    private void ConfirmSelectable(Selectable usedSelectable)
    {
        // Non-interactable controls are ignored. A Button fires onClick, and a Toggle flips its
        // value, which raises its change event.
        if (usedSelectable && usedSelectable.interactable)
        {
            if (usedSelectable is Button button)
            {
                button.onClick?.Invoke();
            }
            if (usedSelectable is Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
            }
        }
    }
    #endregion

    public void UpdateInputPauseEnd()
    {
        // A non-positive inputPauseLength falls back to 0.35 seconds; for example, 0.5 sets the
        // end to now plus 0.5 s.
        inputPauseEnd = Time.realtimeSinceStartup + (inputPauseLength > 0 ? inputPauseLength : 0.35f);
    }

    #region ISelectableGroup Implementation

    GameObject IGamepadNavigatable.gameObject => gameObject;
    Transform IGamepadNavigatable.transform => transform;

    protected enum InputReaction
    {
        ChangeSelection,
        CancelSelection,
        MoveButKeepSelection,
    }
    #endregion
}
