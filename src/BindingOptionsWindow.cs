/*
 * Builds the key-binding menu: one BindingOption per configured input entry, each bound to actions
 * looked up by name in the player's input handler so that overrides land on that instance. Accept
 * is enabled only when a duplicate check after each rebind passes, and Accept and Reset are
 * forwarded to every row. Pending choices are cleared when the menu reopens, and running rebinds
 * are cancelled when it closes. A hint plate is shown only while the input mode is not keyboard
 * and mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

public class BindingOptionsWindow : MonoBehaviour
{
    [SerializeField]
    private string[] AllExcludingControls = new[] { "<Mouse>/position", "<Mouse>/delta" };
    [SerializeField]
    private Transform Content;
    [SerializeField]
    private BindingOption OptionPrefab;
    [SerializeField]
    private GameObject TextPlatePrefab;
    [SerializeField]
    private InputReference[] Inputs;
    [SerializeField]
    private Button ResetButton;
    [SerializeField]
    private Button AcceptButton;
    [SerializeField]
    private string[] DeniedControls;

    [Inject]
    private PlayerInputSystemHandler PlayerInput;

    private List<BindingOption> Options;
    private GameObject TextPlate;

    #region Unity Callbacks

    private void Awake()
    {
        InputModeUtil.OnInputModeChanged += OnInputModeChanged;
    }

    private void Start()
    {
        ResetButton.onClick.AddListener(OnResetButtonClick);
        AcceptButton.onClick.AddListener(OnAcceptButtonClick);

        Options = new List<BindingOption>();
        foreach (var input in Inputs)
        {
            var option = Instantiate(OptionPrefab, Content);

            List<InputAction> newActiions = new List<InputAction>();
            for(int i = 0; i < input.Reference.Length; i++)
                newActiions.Add(PlayerInput.InternalInput.FindAction(input.Reference[i].action.name));

            // Union merges the entry's exclusions with the global ones and drops duplicates.
            option.Init(input.Term, newActiions,
                input.ExcludingControls.Union(AllExcludingControls).ToArray(), input.ExceptedControlTypes, DeniedControls,
                input.AcceptedBindingIndexes,
                CheckInputExcept, StartRebinding);

            Options.Add(option);
        }
        // Applies the current input mode once, since the subscription only reports later changes.
        OnInputModeChanged(InputModeUtil.CurrentInputMode);
    }

    private void OnEnable()
    {
        // Accept stays off until a rebind passes the duplicate check. Options is still null on the
        // first enable, before Start runs.
        AcceptButton.interactable = false;
        if (Options == null) return;
        for (int i = 0; i < Options.Count; i++) Options[i].Clear();
    }

    private void OnDisable()
    {
        for (int i = 0; i < Options.Count; i++)
        {
            Options[i].Cancel();
            Options[i].NotifyDenied(false);
        }
    }

    private void OnAcceptButtonClick()
    {
        for (int i = 0; i < Options.Count; i++)
            Options[i].Save();
    }

    private async void StartRebinding(BindingOption option)
    {
        // The content position is put back one frame later, undoing any move made during that
        // frame.
        var localPos = Content.localPosition;
        
        await Task.Yield();

        Content.localPosition = localPos;
    }

    /// <summary>
    /// Compares every pair of rows that have the binding. Each row is first reset to its normal
    /// colour, then every row in a matching pair is marked red. With A and C both on
    /// "&lt;Keyboard&gt;/e", both turn red and Accept is disabled; Accept is enabled only when no
    /// pair matches.
    /// </summary>
    private void CheckInputExcept(string inputPath, InputAction action)
    {
        bool isDennied = false;
        List<BindingOption> buffer = new List<BindingOption>();

        for (int i = 0; i < Options.Count; i++)
        {
            if (Options[i].IsContainsCurrentBindingIndex)
            {
                for (int j = 0; j < Options.Count; j++)
                {
                    if (Options[j].IsContainsCurrentBindingIndex &&
                        Options[i] != Options[j])
                    {
                        var isDenied = Options[j].GetPathCurrentAction()
                                    .Equals(Options[i].GetPathCurrentAction());

                        isDennied |= isDenied;

                        Options[i].NotifyDenied(false);
                        if (isDenied)
                        {
                            if (!buffer.Contains(Options[j]))
                                buffer.Add(Options[j]);
                            if (!buffer.Contains(Options[i]))
                                buffer.Add(Options[i]);
                        }
                    }
                }
            }
        }
        for (int i = 0; i < buffer.Count; i++)
            buffer[i].NotifyDenied(true);

        AcceptButton.interactable = !isDennied;
    }

    private void Update()
    {
        for (int i = 0; i < Options.Count; i++)
            Options[i].Tick();

        FixContentPosition();
    }

    private void FixContentPosition()
    {
        // Clamps only a negative z to 0 and leaves x and y as they are.
        if (Content.localPosition.z < 0f)
        {
            var pos = Content.localPosition;
            pos.z = 0f;
            Content.localPosition = pos;
        }
    }

    private void OnDestroy()
    {
        ResetButton.onClick.RemoveListener(OnResetButtonClick);
        AcceptButton.onClick.RemoveListener(OnAcceptButtonClick);
        InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
    }

    #endregion

    private void OnResetButtonClick()
    {
        for (int i = 0; i < Options.Count; i++)
            Options[i].Reset();
    }

    private void OnInputModeChanged(InputMode mode)
    {
        if (TextPlate == null && mode != InputMode.KeyboardAndMouse)
        {
            TextPlate = Instantiate(TextPlatePrefab, Content);
        }
        else if(TextPlate != null && mode == InputMode.KeyboardAndMouse)
        {
            // After Destroy the reference compares equal to null under Unity's rules, so a later
            // switch away from keyboard and mouse creates a new plate.
            Destroy(TextPlate);
        }
    }

    [Serializable]
    private class InputReference
    {
        public string Term;
        public InputActionReference[] Reference;
        /// <summary>
        /// These defaults apply unless set in the inspector, including accepted binding indexes 0
        /// and 1.
        /// </summary>
        public string[] ExcludingControls = new string[] 
        {
            "<Pointer>/position", "<Pointer>/delta", 
            "<Mouse>/position", "<Mouse>/delta" 
        };
        public string[] ExceptedControlTypes = new string[]
        {
            "axis"
        };
        public int[] AcceptedBindingIndexes = new int[] { 0, 1 };
    }
}
