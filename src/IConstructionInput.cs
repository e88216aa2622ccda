using System;

/// <summary>
/// OnBuild opens building; OnBuildClose closes it when the gamepad build button is released.
/// </summary>
public interface IConstructionInput
{
    event Action OnBuild;
    event Action OnBuildClose;
}
