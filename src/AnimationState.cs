/// <summary>
/// Idle is the only member, so it is also the default value.
/// </summary>
public enum AnimationState
{
    Idle
}
