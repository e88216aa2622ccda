/*
 * Turns the actions of its own PlayerInput into plain C# events for navigation, interaction and
 * confirmation. Every handler first passes the callback context to InputModeUtil.MatchInputMode
 * and raises its event only when the input came from the mode already active, so the press that
 * switches devices is consumed as a mode change. The any-key and targeting actions are wired only
 * to update the mode. Subscriptions are made in the constructor and removed in the finalizer.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

public class NavigationInputSystemHandler : INavigationInput, ITickable, IInteractInput
{
	protected PlayerInput playerInput;
	public NavigationInputSystemHandler()
	{
		// The instance builds and enables its own PlayerInput, so its actions fire from
		// construction on without any outside setup.
		playerInput = new PlayerInput();
		playerInput.Enable();

		playerInput.Navigation.TabNext.started += NextTab;
		playerInput.Navigation.TabPrev.started += PrevTab;

		// Select and AlternativeSelect forward the started, performed and canceled phases, so
		// listeners get every phase and can read it from the context. The other actions forward
		// only started.
		playerInput.Navigation.Select.started += Select;
		playerInput.Navigation.Select.performed += Select;
		playerInput.Navigation.Select.canceled += Select;

		playerInput.Navigation.AlternativeSelect.started += SelectAlternative;
		playerInput.Navigation.AlternativeSelect.performed += SelectAlternative;
		playerInput.Navigation.AlternativeSelect.canceled += SelectAlternative;

		playerInput.Navigation.SelectDPad.started += SelectDPad;

		playerInput.Navigation.ConfirmChoice.started += Confirm;
		playerInput.Navigation.ConfirmChoiceAlternative.started += AlternativeConfirm;
		playerInput.Navigation.Confirm2ndAction.started += Confirm2ndAction;
		playerInput.Navigation.Confirm3rdAction.started += Confirm3ndAction;

		playerInput.Navigation.Cancel.started += Cancel;

		playerInput.Navigation.Start.started += Start;

		// These inputs raise no event; they only let a keyboard, mouse or aim input switch the
		// mode.
		playerInput.Navigation.KeyboardAndMousAnyKey.started += ChackInputChange;

		playerInput.Targeting.GamepadAim.started += ChackInputChange;
		playerInput.Targeting.Primary.started += ChackInputChange;
		playerInput.Targeting.Alternative.started += ChackInputChange;

		playerInput.Interaction.Interact.started += Interact;
		playerInput.Interaction.Quit.started += Quit;
		playerInput.Interaction.SkipDialog.started += SkipDialog;
	}

	public event Action<InputAction.CallbackContext> OnSelect;
	public event Action<InputAction.CallbackContext> OnSelectAlternative;
	public event Action<Vector2> OnSelectDPad;
	public event Action OnTabNext;
	public event Action OnTabPrev;
	public event Action OnConfirm;
	public event Action OnAlternativeConfirm;
	public event Action OnConfirm2ndAction;
	public event Action OnConfirm3ndAction;
	public event Action OnCancel;
	public event Action OnStart;
	/// <summary>
	/// These three events start with an empty handler, so they are never null and are invoked
	/// without a null check.
	/// </summary>
	public event Action OnInteract = () => { };
	public event Action OnSkip = () => { };
	public event Action OnQuitInteraction = () => { };
	private void SkipDialog(InputAction.CallbackContext ctx) {
		// Like every other handler here, this drops input that only changed the input mode.
		if (InputModeUtil.MatchInputMode(ctx)) {
			OnSkip.Invoke();
		}
	}
	private void Quit(InputAction.CallbackContext ctx) {
		if (InputModeUtil.MatchInputMode(ctx)) {
			OnQuitInteraction.Invoke();
		}
	}
	private void Interact(InputAction.CallbackContext ctx) {
		if(InputModeUtil.MatchInputMode(ctx)) {
			OnInteract.Invoke();
		}
	}

	/// <summary>
	/// Runs when the garbage collector finalizes the instance, and removes each subscription made
	/// in the constructor.
	/// </summary>
	~NavigationInputSystemHandler()
	{
		playerInput.Navigation.TabNext.started -= NextTab;
		playerInput.Navigation.TabPrev.started -= PrevTab;

		playerInput.Navigation.Select.started -= Select;
		playerInput.Navigation.Select.performed -= Select;
		playerInput.Navigation.Select.canceled -= Select;

		playerInput.Navigation.AlternativeSelect.started -= SelectAlternative;
		playerInput.Navigation.AlternativeSelect.performed -= SelectAlternative;
		playerInput.Navigation.AlternativeSelect.canceled -= SelectAlternative;

		playerInput.Navigation.SelectDPad.started -= SelectDPad;

		playerInput.Navigation.ConfirmChoice.started -= Confirm;
		playerInput.Navigation.ConfirmChoiceAlternative.started -= AlternativeConfirm;
		playerInput.Navigation.Confirm2ndAction.started -= Confirm2ndAction;
		playerInput.Navigation.Confirm3rdAction.started -= Confirm3ndAction;

		playerInput.Navigation.Cancel.started -= Cancel;

		playerInput.Navigation.Start.started -= Start;

		playerInput.Navigation.KeyboardAndMousAnyKey.started -= ChackInputChange;

		playerInput.Targeting.GamepadAim.started -= ChackInputChange;
		playerInput.Targeting.Primary.started -= ChackInputChange;
		playerInput.Targeting.Alternative.started -= ChackInputChange;

		playerInput.Interaction.Interact.started -= Interact;
		playerInput.Interaction.Quit.started -= Quit;
		playerInput.Interaction.SkipDialog.started -= SkipDialog;
	}


	/// <summary>
	/// This ITickable member does no per-frame work; all input arrives through the action
	/// callbacks.
	/// </summary>
	public void Tick() { }

	private void NextTab(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnTabNext?.Invoke();
		}
	}

	private void PrevTab(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnTabPrev?.Invoke();
		}
	}

	private void Select(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnSelect?.Invoke(context);
		}
	}

	private void SelectAlternative(InputAction.CallbackContext context)
	{
		if(InputModeUtil.MatchInputMode(context))
		{
			OnSelectAlternative?.Invoke(context);
		}
	}

	private void SelectDPad(InputAction.CallbackContext context)
	{
		if(InputModeUtil.MatchInputMode(context))
		{
			// The D-pad direction is read as a Vector2 and forwarded in place of the context.
			OnSelectDPad?.Invoke(context.ReadValue<Vector2>());
		}
	}

	private void AlternativeConfirm(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnAlternativeConfirm?.Invoke();
		}
	}

	private void Confirm(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnConfirm?.Invoke();
		}
	}

	private void Confirm2ndAction(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnConfirm2ndAction?.Invoke();
		}
	}
	private void Confirm3ndAction(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnConfirm3ndAction?.Invoke();
		}
	}

	private void Cancel(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnCancel?.Invoke();
		}
	}

	private void Start(InputAction.CallbackContext context)
	{
		if (InputModeUtil.MatchInputMode(context))
		{
			OnStart?.Invoke();
		}
	}

	private void ChackInputChange(InputAction.CallbackContext context) {
		// The return value is ignored, because the mode update is the whole effect.
		InputModeUtil.MatchInputMode(context);
	}
}
