using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

public class StartTests
{
    [Fact]
    public void ANewGameRunsFromTheMenuThroughADayAndAWaveAndBack()
    {
        var project = GameStart.Boot();
        var profiles = project.Resolve<ProfileEntityContainer>();
        profiles.ChooseEntity = profiles.GetProfiles()[profiles.CreateProfile("Player")];
        // A player who has done the tutorials, so that the day runs on its own.
        foreach (var tutorial in project.Resolve<TutorialSettings>().Tutorials)
            profiles.ChooseEntity.SaveTutorial(tutorial);
        var session = project.Resolve<SessionEntitiesInitable>();
        var play = Object.FindObjectOfType<LoadSceneButton>();
        if (play != null)
            play.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        else
            project.Resolve<LoadSceneEntity>().LoadSceneAsync("Game", true);

        Assert.True(GameStart.RunUntil(() => session.IsInited && SceneManager.GetActiveScene().name == "Game", 30));
        var game = Object.FindObjectOfType<SceneContext>().Container;
        Assert.NotNull(game.Resolve<WorldEntity>().Wall.CurrentTier);
        Assert.NotNull(game.Resolve<PlayerEntity>().HeroEntity);
        Assert.NotNull(Object.FindObjectOfType<Spider>());

        var time = project.Resolve<TimeEntity>();
        var foe = game.Resolve<FoeEntity>();
        var waves = 0;
        foe.OnWaveSpawned += spawned => waves += spawned ? 1 : 0;
        GameStart.RunUntil(() => time.IsNight && foe.HasEnemy, 120);
        Assert.True(time.IsNight);
        Assert.True(foe.HasEnemy || waves > 0);
        Assert.Empty(Engine.Exceptions);

        project.Resolve<LoadSceneEntity>().LoadSceneAsync("Menu", false);
        Assert.True(GameStart.RunUntil(() => !session.IsInited && SceneManager.GetActiveScene().name == "Menu", 30));
        Assert.Empty(Engine.Exceptions);
    }
}
