using System;
using Gameplay;

/// <summary>
/// A source of camera framings that CameraEntity follows while they are active.
/// </summary>
public interface ICameraTrigger
{
    event Action<CameraDescriptionBase> OnTriggerStart;
    event Action<CameraDescriptionBase> OnTriggerEnd;
}
