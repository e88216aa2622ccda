/*
 * Shows one of two plain strings in a TextMeshPro text: the keyboard string in KeyboardAndMouse
 * mode and the gamepad string in any other mode.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class InputText : MonoBehaviour {
	[SerializeField] private string GamepadText;
	[SerializeField] private string KeyboardText;

	private TextMeshProUGUI Text;

	private void Awake() {
		Text	= GetComponent<TextMeshProUGUI>();
	}

	private void OnEnable()	{
		InputModeUtil.OnInputModeChanged += OnInputModeChanged;

		OnInputModeChanged(InputModeUtil.CurrentInputMode);
	}

	private void OnDisable() {
		InputModeUtil.OnInputModeChanged -= OnInputModeChanged;
	}

	public void SetText(string gamepadText, string keyboardText) {
		GamepadText = gamepadText;
		KeyboardText = keyboardText;

		// Reapplies at once so the new strings appear without waiting for a mode change.
		OnInputModeChanged(InputModeUtil.CurrentInputMode);
	}


	private void OnInputModeChanged(InputMode newMode) {
		if(newMode == InputMode.KeyboardAndMouse) {
			Text.text = KeyboardText;
			return;
		}

		Text.text = GamepadText;
	}
}
