/*
 * Pairs a back sprite and a front sprite in one serializable value.
 */
using System;
using UnityEngine;

[Serializable]
public struct SpriteFrontBack
{
	public Sprite Back;
	public Sprite Front;
}
