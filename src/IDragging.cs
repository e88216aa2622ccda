using System;
using UnityEngine;

/// <summary>
/// An object the hero drags on a rope. Its weight slows the hero.
/// </summary>
public interface IDragging
{
    /// <summary>
    /// Raised when the rope to the object breaks.
    /// </summary>
    event Action OnRoppingBreak;

    Vector2 Position { get; }
    int Weight { get; }

    void OnDrop();
}
