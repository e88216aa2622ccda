using System;

/// <summary>
/// Interaction presses: interact, skip a dialog line and quit the current interaction.
/// </summary>
public interface IInteractInput
{
    event Action OnInteract;
    event Action OnSkip;
    event Action OnQuitInteraction;
}
