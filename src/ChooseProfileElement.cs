/*
 * Drives one profile slot in the profile list. SetProfile switches the slot between a create view
 * for an empty slot and a choose and remove view for a stored profile, and button clicks are
 * forwarded to callbacks supplied by Init. Listeners are attached in Awake, then detached in
 * OnDestroy, where the callbacks are also cleared.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseProfileElement : MonoBehaviour
{
    [SerializeField] private Button CreateButton;
    [SerializeField] private Button ChooseButton;
    [SerializeField] private Button RemoveButton;
    [SerializeField] private TMP_Text ProfileText;
    [SerializeField] private LocalizedString NewGameText;

    private Action OnChooseCallback;
    private Action OnRemoveCallback;
    private Action OnCreateCallback;
    private ProfileEntity Profile;

    private void Awake()
    {
        ChooseButton.onClick.AddListener(OnChooseButtonClick);
        RemoveButton.onClick.AddListener(OnRemoveButtonClick);
        CreateButton.onClick.AddListener(OnCreateButtonClick);
        // Remove stays hidden until SetProfile receives a non-null profile.
        RemoveButton.gameObject.SetActive(false);
    }

    public void SetProfile(ProfileEntity profile)
    {
        Profile = profile;

        // A null profile marks a free slot, so only the create button is shown and the text shows
        // the new-game caption.
        if (Profile == null)
        {
            ProfileText.text = NewGameText;
            ChooseButton.gameObject.SetActive(false);
            RemoveButton.gameObject.SetActive(false);
            CreateButton.gameObject.SetActive(true);
            return;
        }

        ProfileText.text = Profile.Name;
        CreateButton.gameObject.SetActive(false);
        ChooseButton.gameObject.SetActive(true);
        RemoveButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Overwrites the callbacks rather than adding to them, so rebinding the same element on each
    /// list refresh keeps only the latest set.
    /// </summary>
    public void Init(Action onCreateCallback, Action onChooseCallback, Action onRemoveCallback)
    {
        OnCreateCallback = onCreateCallback;
        OnChooseCallback = onChooseCallback;
        OnRemoveCallback = onRemoveCallback;
    }

    private void OnChooseButtonClick()
    {
        OnChooseCallback?.Invoke();
    }

    private void OnCreateButtonClick()
    {
        OnCreateCallback?.Invoke();
    }

    private void OnRemoveButtonClick()
    {
        OnRemoveCallback?.Invoke();
    }

    private void OnDestroy()
    {
        ChooseButton.onClick.RemoveListener(OnChooseButtonClick);
        RemoveButton.onClick.RemoveListener(OnRemoveButtonClick);
        CreateButton.onClick.RemoveListener(OnCreateButtonClick);
        this.OnCreateCallback = null;
        this.OnRemoveCallback = null;
        this.OnChooseCallback = null;
    }
}
