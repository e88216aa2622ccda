/*
 * Declares a store input source that Zenject can tick and that raises a move-vector event and a
 * choose event.
 */
using System;
using UnityEngine;
using Zenject;

public interface IStoreInput : ITickable
{
	event Action<Vector2> OnMoveInput;
	event Action OnChoose;
}
