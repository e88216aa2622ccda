/*
 * Shows the action's sprite on the attached UI Image and disables the Image when no icon is found.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class InputIconImage : InputIcon
{
	Image Image;

	protected void Awake()
	{
		Image = GetComponent<Image>();
	}

	protected override void UpdateButtonPrompt()
	{
		if (TryGetIcon(actionName, out var icon)) {
			Image.sprite = icon;
		}

		Image.enabled = icon != null;
	}
}
