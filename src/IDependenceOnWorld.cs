/// <summary>
/// Gets the world entity once it exists.
/// </summary>
public interface IDependenceOnWorld
{
    void SetWorld(WorldEntity world);
}
