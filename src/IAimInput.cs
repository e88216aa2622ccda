using System;
using UnityEngine;

/// <summary>
/// Aim position from the mouse or the gamepad stick, and the primary and alternative buttons as
/// separate push and release events.
/// </summary>
public interface IAimInput
{
    event Action<Vector2> OnAimInput;
    event Action OnPrimaryPush;
    event Action OnPrimaryRelease;
    event Action OnAlternativePush;
    event Action OnAlternativeRelease;
}
