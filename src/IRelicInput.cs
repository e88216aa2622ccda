using System;

/// <summary>
/// Raised with the number of the relic ability whose button was pressed.
/// </summary>
public interface IRelicInput
{
    event Action<int> OnRelicInput;
}
