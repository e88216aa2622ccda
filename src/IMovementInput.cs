using System;
using UnityEngine;

/// <summary>
/// Walking input: OnInput carries the direction polled each frame, Horizontal and Vertical keep the
/// last one sent.
/// </summary>
public interface IMovementInput
{
    float Horizontal { get; }
    float Vertical { get; }
    event Action<Vector2> OnInput;
}
