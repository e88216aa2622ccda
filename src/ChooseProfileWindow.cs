/*
 * Shows the fixed set of profile slots and runs the create, choose and delete flows for them. One
 * element is spawned per slot. Whenever the container reports profiles, every element is rebound
 * with its slot's profile and three callbacks: create opens a name panel, choose stores the
 * profile and switches to the room window, and delete asks for confirmation. While either panel is
 * open, the window's gamepad selection group is disabled, and it is re-enabled when a panel button
 * is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Windows.Core;
using Zenject;

public class ChooseProfileWindow : MonoBehaviour
{
    [SerializeField] private ChooseProfileElement ElementPrefab;
    [SerializeField] private Transform Parent;
    [SerializeField] private WindowAsset RoomWindow;
    
    [Space]
    [SerializeField] private string PlayerDefaultName = "Player ";
    
    [Space]
    [SerializeField] private GameObject RegisterPanel;
    [SerializeField] private TMP_InputField NameInput;
    [SerializeField] private Button SubmitRegisterButton;
    [SerializeField] private Button DeclineRegisterButton;

    [Space]
    [SerializeField] private GameObject DeletePanel;
    [SerializeField] private Button YesButton;
    [SerializeField] private Button NoButton;

    /// <summary>
    /// Indexed by slot, so its count must be at least the length of the profiles array passed to
    /// OnProfilesUpdate; both sizes come from MaxProfileQuantity.
    /// </summary>
    private IList<ChooseProfileElement> Buttons = new List<ChooseProfileElement>();
    
    [Inject] private ProfileEntityContainer ProfilesContainer;
    [Inject] private DiContainer Container;

    private GamepadSelectableGroup mainSlectableGroup;

    private void Awake()
    {
        for (int i = 0; i < ProfileEntityContainer.MaxProfileQuantity; i++)
        {
            // Spawned through the DI container rather than plain Instantiate, so injection runs on
            // each new element.
            ChooseProfileElement childInstance =
                Container.InstantiatePrefab(ElementPrefab, Parent).GetComponent<ChooseProfileElement>();
            Buttons.Add(childInstance);
        }

        OnProfilesUpdate(ProfilesContainer.GetProfiles());
        NameInput.onValueChanged.AddListener(OnNameInputChanged);
        
        // Assigned after the first binding, which works because the callbacks read this field only
        // when a button is clicked.
        mainSlectableGroup = GetComponent<GamepadSelectableGroup>();
    }

    private void OnDestroy()
    {
        NameInput.onValueChanged.RemoveListener(OnNameInputChanged);
    }

    /// <summary>
    /// Enables submit only for a non-empty name that matches no stored profile. string.Equals is
    /// ordinal and case-sensitive here, so with "Player 1" stored, typing "Player 1" disables
    /// submit but "player 1" does not.
    /// </summary>
    private void OnNameInputChanged(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            SubmitRegisterButton.interactable = false;
            return;
        }

        ProfileEntity[] profiles = ProfilesContainer.GetProfiles();

        for (int i = 0; i < profiles.Length; i++)
        {
            if(profiles[i] == null)
                continue;
            
            if (profiles[i].Name.Equals(value))
            {
                SubmitRegisterButton.interactable = false;
                return;
            }
        }
        
        SubmitRegisterButton.interactable = true;
    }

    private void OnEnable()
    {
        // Subscribing and rebinding at once keeps the slots current with changes made while the
        // window was disabled.
        ProfilesContainer.OnProfilesUpdated += OnProfilesUpdate;
        OnProfilesUpdate(ProfilesContainer.GetProfiles());
    }
    private void OnDisable() => ProfilesContainer.OnProfilesUpdated -= OnProfilesUpdate;

    private void OnProfilesUpdate(ProfileEntity[] profiles)
    {
        for (int i = 0; i < profiles.Length; i++)
        {
            // Copied on each iteration so each callback captures its own slot rather than the
            // shared loop variable.
            int index = i;
            
            Buttons[i].SetProfile(profiles[i]);
        
            Buttons[i].Init(async () =>
                {
                    RegisterPanel.SetActive(true);
                    mainSlectableGroup.enabled = false;
                    // The default name is one-based, so slot 0 gets "Player 1". Setting the text
                    // fires onValueChanged, so the default name is also checked for duplicates.
                    NameInput.text = PlayerDefaultName + (index + 1);
                    NameInput.Select();
                    IAwaitable submitAwaiter = SubmitRegisterButton.GetAwaiter();
                    IAwaitable declineAwaiter = DeclineRegisterButton.GetAwaiter();

                    // Creates the profile only if the field is still non-empty, then clears the
                    // field, closes the panel and disposes both awaiters, whichever button
                    // answered.
                    submitAwaiter.OnCompleted(() =>
                    {
                        if (!string.IsNullOrEmpty(NameInput.text))
                        {
                            ProfilesContainer.CreateProfile(NameInput.text, index);
                            Buttons[index].SetProfile(ProfilesContainer.GetProfiles()[index]);
                        }

                        NameInput.text = string.Empty;

                        RegisterPanel.SetActive(false);
                        mainSlectableGroup.enabled = true;
                        submitAwaiter.Dispose();
                        declineAwaiter.Dispose();
                    });

                    declineAwaiter.OnCompleted(() =>
                    {
                        NameInput.text = string.Empty;

                        RegisterPanel.SetActive(false);
                        mainSlectableGroup.enabled = true;
                        submitAwaiter.Dispose();
                        declineAwaiter.Dispose();
                    });
                },
                () =>
                {
                    // Reads the slot from the array given at binding time and records it as the
                    // chosen profile before switching windows.
                    ProfilesContainer.ChooseEntity = profiles[index];
                    WindowsAggregator.SetWindow(RoomWindow.ID);
                },
                async () =>
                {
                    DeletePanel.SetActive(true);
                    mainSlectableGroup.enabled = false;
                    IAwaitable yesButtonAwaiter = YesButton.GetAwaiter();
                    IAwaitable notButtonAwaiter = NoButton.GetAwaiter();
                
                    yesButtonAwaiter.OnCompleted(() =>
                    {
                        // RemoveProfile finds the profile by reference, so this relies on the
                        // bound array holding the same instances the container stores.
                        ProfilesContainer.RemoveProfile(profiles[index]);
                        Buttons[index].SetProfile(null);
                    
                        DeletePanel.SetActive(false);
                        mainSlectableGroup.enabled = true;
                        yesButtonAwaiter.Dispose();
                        notButtonAwaiter.Dispose();
                    });

                    notButtonAwaiter.OnCompleted(() =>
                    {
                        // Declining rebinds the slot from the container's current array, which
                        // restores its normal view.
                        Buttons[index].SetProfile(ProfilesContainer.GetProfiles()[index]);
                        DeletePanel.SetActive(false);
                        mainSlectableGroup.enabled = true;
                        yesButtonAwaiter.Dispose();
                        notButtonAwaiter.Dispose();
                    });
                });
        }
    }
}
