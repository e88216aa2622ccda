/// <summary>
/// Gets the foe entity that holds the enemy waves.
/// </summary>
public interface IDependenceOnFoe
{
    void SetFoe(FoeEntity foe);
}
