/*
 * Supplies AbstractInputSprite's SetImage by assigning the sprite to the UI Image fetched in
 * Awake.
 */
using lib_BelveTec.Input;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class InputImage : AbstractInputSprite
{
	Image Image;

	private void Awake() {
		Image		= GetComponent<Image>();
	}

	protected override void SetImage(Sprite sprite) {
		Image.sprite = sprite;
	}
}
