namespace Actions.Tutorial.Conditions
{
    /// <summary>
    /// Met while no wave is on: before its first enemy spawns and once the foe has ended it.
    /// </summary>
    public class WaveCleared : ITutorialCondition
    {
        public bool IsMet(TutorialContext context) => !context.Foe.WaveSpawned;
    }
}
