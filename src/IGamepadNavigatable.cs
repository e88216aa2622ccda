using UnityEngine;

/// <summary>
/// Common shape of a selectable element and a selectable group, for the direction- and list-based
/// neighbour search of GamepadSelectableFunction.
/// </summary>
public interface IGamepadNavigatable
{
    bool IsSelectable { get; }
    Vector3 Position { get; }
    GameObject gameObject { get; }
    Transform transform { get; }
}
