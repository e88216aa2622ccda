/*
 * Opens a configured window when Start is pressed, provided the base class's window has focus and
 * the spider is alive.
 */
using Zenject;
using UnityEngine;
using UnityEngine.Serialization;

public class OpenWindowByClickStart : AbstractWindowInternalBehaviour
{
	/// <summary>
	/// Data serialized under the field name 'Window' still loads into this field.
	/// </summary>
	[FormerlySerializedAs("Window")]
	[SerializeField] private Windows.Core.WindowAsset WindowAsset;
	[SerializeField] private bool IsNeedCloseWindow;

	protected INavigationInput NavigationInput;
	protected SpiderEntity Spider;

	[Inject]
	private void Inject(INavigationInput navInput, SpiderEntity spider) {
		this.NavigationInput = navInput;
		this.Spider = spider;
	}

	private void Init() {
		NavigationInput.OnStart += OnGetKeyDown;
	}

	/// <summary>
	/// Subscribing in OnEnable and removing the handler in OnDisable keeps exactly one handler
	/// attached while the component is enabled.
	/// </summary>
	private void OnEnable() {
		Init();
	}

	private void OnDisable() {
		NavigationInput.OnStart -= OnGetKeyDown;
	}

	protected virtual void OnGetKeyDown() {
		if(window.IsFocus && Spider.Health.IsAlive) {
			Windows.Core.WindowsAggregator.SetWindow(WindowAsset.ID, IsNeedCloseWindow);
		}
	}
}
