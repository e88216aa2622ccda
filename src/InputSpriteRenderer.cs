/*
 * Supplies SetImage by assigning the sprite to the SpriteRenderer set in the inspector.
 */
using lib_BelveTec.Input;
using UnityEngine;

public class InputSpriteRenderer : AbstractInputSprite
{
	[SerializeField] private SpriteRenderer	Renderer;

	protected override void SetImage(Sprite sprite) {
		Renderer.sprite = sprite;
	}
}
