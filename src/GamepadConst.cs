/// <summary>
/// Shared constants of the gamepad navigation.
/// </summary>
public static class GamepadConst
{
    /// <summary>
    /// A candidate counts as lying in the input direction within 45 degrees of it.
    /// </summary>
    public const float Cos_45_Degree = 0.70710678f;
}
