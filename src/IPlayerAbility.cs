/// <summary>
/// An ability held by PlayerEntity. A locked ability keeps running but must not be fired.
/// </summary>
public interface IPlayerAbility
{
    bool IsLocked { get; set; }
}
