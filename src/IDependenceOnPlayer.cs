/// <summary>
/// Gets the player entity and its hero once the hero has been spawned.
/// </summary>
public interface IDependenceOnPlayer
{
    void InjectHero(PlayerEntity player, IUnitEntity hero);
}
