/*
 * Declares a take-and-drop input source that Zenject can tick and that raises separate take and
 * drop events.
 */
using System;
using Zenject;

public interface ITakingInput : ITickable
{
	event Action OnTake;
	event Action OnDrop;
}
