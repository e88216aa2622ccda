/*
 * Base for components that display the sprite bound to a named input action in the current input
 * mode. A subclass overrides UpdateButtonPrompt to apply TryGetIcon's result, and the base
 * triggers it on enable, on SetActionName, on every mode change and on InputModeUtil's button
 * notice. TryGetIcon picks the sprite data for the mode, finds a binding path that fits the mode
 * and asks that data for the sprite.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Zenject;

public abstract class InputIcon : MonoBehaviour {
	[SerializeField] protected InputIconSpriteData KeyboardData;
	[SerializeField] protected InputIconSpriteData PlaystationData;
	[SerializeField] protected InputIconSpriteData XBoxData;

	[SerializeField] protected string actionName;

	[SerializeField] protected bool showKeyboardIcon = true;
	[SerializeField] protected bool showGamepadIcon = true;

	private InputMode inputMode { get { return InputModeUtil.CurrentInputMode; } }

	private PlayerInputSystemHandler playerInput;
	/// <summary>
	/// When no handler was resolved, or it returns no InternalInput, a newly built PlayerInput is
	/// used so binding lookups still have actions to search.
	/// </summary>
	protected PlayerInput Input { get { return playerInput?.InternalInput ?? new PlayerInput(); } }

	[Inject]
	private void InjectInput(DiContainer handler) {
		playerInput = handler.TryResolve<PlayerInputSystemHandler>();
	}

	[SerializeField] private UnityEvent OnKeyboard;
	[SerializeField] private UnityEvent OnGamepad;

	public void SetActionName(string name) {
		actionName = name;
		UpdateButtonPrompt();
	}


	protected virtual void OnEnable() {
		InputModeUtil.OnInputModeChanged += OnInputModeChanged;
		InputModeUtil.OnChangeInputButton += UpdateButtonPrompt;
		UpdateButtonPrompt();
	}

	protected virtual void OnDisable() {
		InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
		InputModeUtil.OnChangeInputButton -= UpdateButtonPrompt;
	}

	protected virtual void OnInputModeChanged(InputMode newMode) {
		UpdateButtonPrompt();
	}

	protected virtual void UpdateButtonPrompt() {

	}

	protected virtual bool TryGetIcon(string actionName, out Sprite icon) {
		icon = null;
		if (Input == null || string.IsNullOrEmpty(actionName)) { return false; }

		InputIconSpriteData data;
		// The mode events fire before the show check, so OnKeyboard or OnGamepad is raised even
		// when the icon stays hidden. NONE and unknown modes yield no icon.
		switch (inputMode) {
			case InputMode.KeyboardAndMouse:
				data = KeyboardData;
				OnKeyboard?.Invoke();
				if (!showKeyboardIcon) { return false; }
				break;

			case InputMode.Gamepad:
			case InputMode.XBoxController:
				data = XBoxData;
				OnGamepad?.Invoke();
				if (!showGamepadIcon) { return false; }
				break;

			case InputMode.PSController:
				data = PlaystationData;
				OnGamepad?.Invoke();
				if (!showGamepadIcon) { return false; }
				break;

			case InputMode.NONE:
			default:
				return false;
		}

		if (data == null) { return false; }
		// Only the first binding whose effectivePath fits the mode is looked up. For example, in
		// XBox mode with '<Keyboard>/e' and then '<Gamepad>/buttonWest', the second is used and
		// any later bindings are never tried.
		foreach (var binding in Input.FindAction(actionName).bindings) {
			var isGamepad = InputModeEnumExtension.IsGamepad(inputMode);
			if (isGamepad) {
				if (!binding.effectivePath.Contains("Gamepad")) {
					continue;
				}
			} else {
				if (!(binding.effectivePath.Contains("Keyboard") || binding.effectivePath.Contains("Mouse"))) {
					continue;
				}
			}

			return data.TryGetIcon(binding.effectivePath, out icon);
		}

		return false;
	}
}
