/*
 * Same as the Image variant but for a SpriteRenderer. It applies the found sprite and disables the
 * renderer when no icon is found.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class InputIconSpriteRenderer : InputIcon
{
	SpriteRenderer Image;

	protected void Awake()
	{
		Image = GetComponent<SpriteRenderer>();
	}

	protected override void UpdateButtonPrompt()
	{
		if (TryGetIcon(actionName, out var icon)) {
			Image.sprite = icon;
		}

		Image.enabled = icon != null;
	}
}
