/*
 * Switches a localized text between a keyboard term and a gamepad term as the input mode changes,
 * and applies the current mode on enable.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(LocalizedTextMeshProUGUI))]
public class InputLocalizedText : MonoBehaviour {
	[SerializeField] private LocalizedString GamepadText;
	[SerializeField] private LocalizedString KeyboardText;


	private LocalizedTextMeshProUGUI Text;

	private void Awake() {
		Text	= GetComponent<LocalizedTextMeshProUGUI>();
	}

	private void OnEnable()	{
		InputModeUtil.OnInputModeChanged += OnInputModeChanged;

		OnInputModeChanged(InputModeUtil.CurrentInputMode);
	}

	private void OnDisable() {
		InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
	}

	/// <summary>
	/// Only KeyboardAndMouse picks the keyboard term; every other mode, NONE included, shows the
	/// gamepad term.
	/// </summary>
	private void OnInputModeChanged(InputMode newMode) {
		if(newMode == InputMode.KeyboardAndMouse) {
			Text.SetId(KeyboardText.Term);
			return;
		}

		Text.SetId(GamepadText.Term);
	}
}
