/*
 * Opens a configured window when a device that InputModeUtil.IsGamepad classifies as a gamepad
 * disconnects. It applies the same focus and alive checks as the Start-button variant.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Zenject;

public class OpenWindowByDisconnectGamepad : AbstractWindowInternalBehaviour
{
	[FormerlySerializedAs("Window")]
	[SerializeField] private Windows.Core.WindowAsset WindowAsset;
	[SerializeField] private bool IsNeedCloseWindow;
	protected SpiderEntity Spider;

	[Inject]
	private void Inject(SpiderEntity spider) {
		this.Spider = spider;
	}	
	private void OnEnable() {
		// Register for device change notifications
		InputSystem.onDeviceChange += OnDeviceChange;
	}

	private void OnDisable() {
		// Unregister when the object is disabled
		InputSystem.onDeviceChange -= OnDeviceChange;
	}

	private void OnDeviceChange(InputDevice device, InputDeviceChange change) {
		// Other device changes, such as Added or Reconnected, are ignored.
		if (change == InputDeviceChange.Disconnected) {
			if (InputModeUtil.IsGamepad(device)) {
				OpenWindow();
			}
		}
	}
	protected virtual void OpenWindow() {
		// The window's ID and the IsNeedCloseWindow flag are passed to WindowsAggregator
		// unchanged.
		if (window.IsFocus && Spider.Health.IsAlive) {
			Windows.Core.WindowsAggregator.SetWindow(WindowAsset.ID, IsNeedCloseWindow);
		}
	}
}
