/*
 * Tracks the kind of device used last. MatchInputMode classifies the device behind an input
 * callback, updates CurrentInputMode and raises OnInputModeChanged on a change. NotifyInput lets
 * prompts refresh without a mode change.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public static class InputModeEnumExtension {
	public static string FriendlyName(this InputMode category) {
		switch (category) {
			case InputMode.KeyboardAndMouse:
				return "Keyboard & Mouse";
			case InputMode.XBoxController:
				return "XBox Controller";
				case InputMode.PSController:
				return "PS Controller";
			default:
				return category.ToString();
		}
	}

	public static bool IsGamepad(this InputMode category) {
		// Everything except KeyboardAndMouse and NONE counts, so Gamepad, XBoxController and
		// PSController all do.
		return category != InputMode.KeyboardAndMouse && category != InputMode.NONE;
	}
}

public static class InputModeUtil {
	public static event Action<InputMode> OnInputModeChanged;
	public static event Action OnChangeInputButton;

	public static InputMode CurrentInputMode { get; private set; } = InputMode.KeyboardAndMouse;
	private const InputMode FALLBACKINPUTMODE = InputMode.XBoxController;

	public static bool MatchInputMode(InputAction.CallbackContext ctx) {
		var displayName = ctx.control.device.displayName;

		var newMode = InputMode.KeyboardAndMouse;
		if (displayName == "Mouse" || displayName == "Keyboard") {
			newMode = InputMode.KeyboardAndMouse;
		} else if (displayName.Contains("Xbox")) {
			newMode = InputMode.XBoxController;
		} else if (ctx.control.device.description.manufacturer?.Contains("Sony") == true) {
			newMode = InputMode.PSController;
		} else {
			//DEFAULTS
			newMode = InputModeUtil.FALLBACKINPUTMODE;
			if(InputModeUtil.CurrentInputMode != InputModeUtil.FALLBACKINPUTMODE) {
				Log.e($"InputActions\tMatchInputMode UNDEFINED for Device " + $"'{displayName}', using {InputModeUtil.FALLBACKINPUTMODE} as Fallback.");
			}
		}

		if (newMode != CurrentInputMode) {
			Log.i($"InputActions\tShifting Input Mode to {newMode}\n\t\tCause: {ctx.control.displayName}");
			CurrentInputMode = newMode;

			OnInputModeChanged?.Invoke(newMode);
			// Returning false on a switch lets callers drop the input that caused it, so the first
			// press on a new device only changes the mode.
			return false;
		}
		return true;
	}

	public static void NotifyInput() {
		OnChangeInputButton?.Invoke();
	}

	public static bool IsGamepad(InputDevice device) {
		var displayName = device.displayName;

		// Only Xbox-named or Sony-made devices count here; other gamepads return false.
		if (displayName.Contains("Xbox") || device.description.manufacturer?.Contains("Sony") == true) {
			return true;
		}

		return false;
	}
}
