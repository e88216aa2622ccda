using UnityEngine;

/// <summary>
/// An item the spider carries (bomb, dock station, seismic generator) that the hoover can push out.
/// </summary>
public interface ICarriedItem
{
    Vector2 Position { get; }

    /// <summary>
    /// A pick-locked item is left alone by the hoover.
    /// </summary>
    bool PickLocked { get; }

    void PushOut(Vector3 position, float force);
}
