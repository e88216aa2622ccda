/// <summary>
/// Gets the boss entity once it exists.
/// </summary>
public interface IDependenceOnBoss
{
    void SetBoss(BossEntity boss);
}
