/*
 * Handles one row of the key-binding menu for a group of input actions that share binding index 0.
 * A click starts an interactive rebind on the first action. An accepted key is held as a pending
 * path while the action itself is put back to its previous path, so nothing changes until Save
 * applies the path to every action and writes it to PlayerPrefs. The owning window supplies two
 * callbacks: one notified when a rebind starts, and one asked to check the pending path against
 * the other rows. That window also calls Clear, Cancel, Reset and Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class BindingOption : MonoBehaviour
{
    [SerializeField]
    private LocalizedTextMeshProUGUI TitleLocalized;
    [SerializeField]
    private string AwaitingKeyTitle = "_";
    [SerializeField]
    private Button ChangeBindButton;
    [SerializeField]
    private TMP_Text BindTitle;
    [SerializeField]
    private Color DeniedColor;
    [SerializeField]
    private Color DefaultColor;
    [SerializeField]
    private string[] CancelingThroughs = new[] { "<Keyboard>/escape" };

    private string[] ExceptedControls;
    private string[] ExcludingControls;
    private string[] DeniedControls;
    private int[] InputBindingIndexes;
    private Action<string, InputAction> CheckInputExcept;
    private Action<BindingOption> StartRebinding;

    private List<InputAction> InputAction;
    private InputActionRebindingExtensions.RebindingOperation RebindOperation;

    /// <summary>
    /// LastInputPath is the path applied before the current rebind; NewInputPath is the pending
    /// choice, null when there is none.
    /// </summary>
    private string LastInputPath;
    private string NewInputPath;

    public bool IsContainsCurrentBindingIndex => InputAction[0].bindings.Count > BindingIndex;
    private int BindingIndex => 0;
    #region Unity Callbacks

    private void Awake()
    {
        ChangeBindButton.onClick.AddListener(ChangeBindButtonClick);
        InputModeUtil.OnInputModeChanged += OnInputModeChanged;
    }

    private void OnInputModeChanged(InputMode mode)
    {
        // Re-runs Init with the stored arguments, so the saved PlayerPrefs overrides are applied
        // again.
        Init(TitleLocalized.Id, InputAction, ExcludingControls, ExceptedControls, DeniedControls, 
            InputBindingIndexes, CheckInputExcept, StartRebinding);
    }

    private void OnDestroy()
    {
        ChangeBindButton.onClick.RemoveListener(ChangeBindButtonClick);
        InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
    }

    #endregion
    public void Init(string term, List<InputAction> action,
        string[] excludingControls, string[] exceptedControls, string[] deniedControls, int[] inputAcceptedBindingIndexes,
        Action<string, InputAction> checkInputExpect, Action<BindingOption> startRebinding)
    {
        gameObject.SetActive(true);
        TitleLocalized.SetId(term);
        InputAction = action;
        ExcludingControls = excludingControls;
        ExceptedControls = exceptedControls;
        DeniedControls = deniedControls;
        InputBindingIndexes = inputAcceptedBindingIndexes;
        CheckInputExcept = checkInputExpect;
        StartRebinding = startRebinding;

        if (BindingIndex > 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // Each action gets the override stored under its name plus the index, e.g. "Jump0",
        // falling back to its effective path. A row whose index is absent or not accepted is
        // hidden.
        if (InputAction[0].bindings.Count > BindingIndex
            && InputBindingIndexes.Contains(BindingIndex))
        {
            for (int i = 0; i < InputAction.Count; i++)
                InputAction[i].ApplyBindingOverride(BindingIndex,
                PlayerPrefs.GetString(InputAction[i].name + BindingIndex, InputAction[i].bindings[BindingIndex].effectivePath));

            LastInputPath = GetPathCurrentAction();
            NewInputPath = LastInputPath;
            SetDisplayString();
        }
        else
        {
            gameObject.SetActive(false);
        }

    }

    public void NotifyDenied(bool isDenied)
    {
        BindTitle.color = isDenied ? DeniedColor : DefaultColor;
    }

    private void ChangeBindButtonClick()
    {
        ChangeBindButton.interactable = false;
        LastInputPath = GetPath(InputAction[0]);


        // Uses Unity's overloaded check, so this stops if the component has been destroyed.
        if (!this)
            return;

        // The Input System needs the actions disabled during an interactive rebind; they are
        // enabled again in SaveBinding or by Set.
        for (int i = 0; i < InputAction.Count; i++)
            InputAction[i].Disable();

        RebindOperation = InputAction[0].PerformInteractiveRebinding(BindingIndex);

        for (int i = 0; i < ExcludingControls.Length; i++)
            RebindOperation.WithControlsExcluding(ExcludingControls[i]);

        for (int i = 0; i < ExceptedControls.Length; i++)
            RebindOperation.WithExpectedControlType(ExceptedControls[i]);

        for(int i = 0; i < CancelingThroughs.Length; i++)
            RebindOperation.WithCancelingThrough(CancelingThroughs[i]);

        BindTitle.text = AwaitingKeyTitle;

        StartRebinding?.Invoke(this);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        RebindOperation.Start()
            .OnCancel((_) =>
            {
                CleanUp();
                ActivateBindButton(true);
            })
            .OnComplete((_) =>
            {
                SaveBinding();
                ActivateBindButton(true);
            });
    }

    private async void ActivateBindButton(bool value)
    {
        //prevent immediate sequential key presses
        await Task.Delay(50);
        ChangeBindButton.interactable = value;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    private void CleanUp()
    {
        Set();
        Dispose();
    }

    private void Dispose()
    {
        RebindOperation?.Dispose();
        RebindOperation = null;
    }

    public void Clear()
    {
        NewInputPath = null;
        LastInputPath = GetPathCurrentAction();
        SetDisplayString();

        Dispose();
    }

    public void Cancel()
    {
        RebindOperation?.Cancel();
        Dispose();
    }

    private void SaveBinding()
    {
        // The completed rebind has already written the new path as an override on the first
        // action, so it is read back here.
        string text = GetPath(InputAction[0]);
        for (int i = 0; i < DeniedControls.Length; i++)
        {
            if (DeniedControls[i].Equals(text))
            {
                InputAction[0].ApplyBindingOverride(BindingIndex, LastInputPath);
                CleanUp();
                return;
            }
        }

        // A path from neither the keyboard nor the mouse is rejected the same way: the old path is
        // restored and CleanUp copies it to every action.
        if (!text.Contains("<Keyboard>")
           && !text.Contains("<Mouse>"))
        {
            InputAction[0].ApplyBindingOverride(BindingIndex, LastInputPath);
            CleanUp();
            return;
        }

        for (int i = 0; i < InputAction.Count; i++)
            InputAction[i].Enable();

        // Runs before the override is reverted, so the title shows the new key while the action
        // keeps its old one.
        SetDisplayString();

        NewInputPath = text;
        InputAction[0].ApplyBindingOverride(BindingIndex, LastInputPath);
        // Lets the window compare this pending path with the other rows and mark duplicates.
        CheckInputExcept(NewInputPath, InputAction[0]);

        Dispose();
    }

    public void Tick()
    {
        // Rebuilds from inner to outer, so a changed title width reaches the row's own layout in
        // the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(BindTitle.transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(ChangeBindButton.transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    private async void Set()
    {
        // Copies the first action's path to all actions, one per frame. NewInputPath is cleared
        // and the title refreshed only after the last yield.
        var resetPath = GetPath(InputAction[0]);
        for (int i = 0; i < InputAction.Count; i++)
        {
            InputAction[i].ApplyBindingOverride(BindingIndex, resetPath);
            InputAction[i].Enable();
            await Task.Yield();
        }
        NewInputPath = null;

        SetDisplayString();
    }

    public void Reset()
    {
        for (int i = 0; i < InputAction.Count; i++)
        {
            if (InputAction[i].bindings.Count > BindingIndex)
            {
                // bindings[i].path is the default path without overrides. Deleting the keys keeps
                // the old override from being reapplied at the next load.
                InputAction[i].ApplyBindingOverride(BindingIndex, InputAction[i].bindings[BindingIndex].path);
                PlayerPrefs.DeleteKey(InputAction[i].name + BindingIndex);
            }
        }

        PlayerPrefs.Save();
        Set();
        NotifyDenied(false);

        LastInputPath = GetPath(InputAction[0]);
        InputModeUtil.NotifyInput();
    }

    /// <summary>
    /// Returns the pending path if there is one, otherwise the path the first action uses now.
    /// </summary>
    public string GetPathCurrentAction() => NewInputPath ?? (GetPath(InputAction[0]));

    public bool ContainsInput(InputAction action) => InputAction.Contains(action);

    private string GetPath(InputAction action)
    {
        action.GetBindingDisplayString(BindingIndex, out var controlScheme,
            out var controlName);

        // Built from the device layout and control path, e.g. "<Keyboard>/space". This is the form
        // compared against DeniedControls and against other rows.
        return $"<{controlScheme}>/{controlName}";
    }

    public void Save()
    {
        string bindingPath;
        if (NewInputPath != null)
            bindingPath = NewInputPath;
        else bindingPath = LastInputPath;

        for (int i = 0; i < InputAction.Count; i++)
        {
            InputAction[i].ApplyBindingOverride(BindingIndex, bindingPath);

            // A path equal to the default removes the saved key instead of storing it.
            if (bindingPath.Equals(InputAction[i].bindings[BindingIndex].path))
                PlayerPrefs.DeleteKey(InputAction[i].name + BindingIndex);
            else
                PlayerPrefs.SetString(InputAction[i].name + BindingIndex, bindingPath);

        }

        PlayerPrefs.Save();
        InputModeUtil.NotifyInput();
    }

    private void SetDisplayString()
    {
        BindTitle.text = InputAction[0].GetBindingDisplayString(BindingIndex, InputBinding.DisplayStringOptions.DontIncludeInteractions);
    }
}
