/// <summary>
/// Marks an element that a GamepadSelectableGroup can select, confirm and cancel.
/// </summary>
public interface IGamepadSelectable
{
}
