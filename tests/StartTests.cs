using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

public class StartTests
{
    [Fact]
    public void PlayLoadsTheGameThroughLoadingWithItsSessionAndMusicAndTheMenuButtonEndsItOneLoadingCompletionAnEntry()
    {
        var project = GameStart.Boot();
        var loading = project.Resolve<LoadSceneEntity>();
        var session = project.Resolve<SessionEntitiesInitable>();
        var music = AdvancedAudioManager.Instance.GetComponentsInChildren<AudioChannel>().Single(c => c.ChannelType == ChannelType.Music);
        var settings = project.Resolve<GameAudioSettings>();
        var completed = 0;
        loading.LoadingCompleted += () => completed++;
        Press(KeyCode.Space);
        Click("Create");
        Click("Submit");
        Click("Choose");
        // A part as slow as the world on a slow machine: the first session is ready only after the loading's wait.
        var late = new LatePart();
        session.ImplementEntity(late);

        for (var entry = 1; entry <= 2; entry++)
        {
            Click("Play");
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            if (entry == 1)
            {
                Assert.True(GameStart.RunUntil(() => Paced() && SceneManager.GetSceneByName("Game").isLoaded, 30));
                Wait(90);
                late.Report();
            }
            Assert.True(GameStart.RunUntil(() => Paced() && !loading.IsLoading, 30));
            var player = Object.FindObjectOfType<SceneContext>().Container.Resolve<PlayerEntity>();
            Assert.Equal(("Game", false, true, true, 2 * entry - 1),
                (SceneManager.GetActiveScene().name, SceneManager.GetSceneByName("Loading").isLoaded, session.IsInited, player.IsInited, completed));
            Assert.Contains(music.AudioSource.clip, settings.GameplayMusic.Select(m => m.Clip));

            // Escape opens the pause menu; on the first entry of a start it closes the controls window shown first.
            Press(KeyCode.Escape);
            if (entry == 1)
                Press(KeyCode.Escape);
            Click("Menu");
            Assert.True(GameStart.RunUntil(() => Paced() && !loading.IsLoading, 30));
            Assert.Equal(("Menu", false, false, 2 * entry), (SceneManager.GetActiveScene().name, session.IsInited, player.IsInited, completed));
            Assert.Equal(settings.MainThemeMusic.Clip, music.AudioSource.clip);
        }
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Clicks the shown button of that name, as the host's "click NAME", and gives the player's moment after it.
    /// </summary>
    private static void Click(string button)
    {
        GameStart.RunUntil(() => Paced() && Object.FindObjectsOfType<Button>().Any(b => b.name == button && b.interactable), 5);
        Object.FindObjectsOfType<Button>().First(b => b.name == button && b.interactable).onClick.Invoke();
        Program.Step();
    }

    private static void Press(KeyCode key)
    {
        Engine.PressKey(key);
        UnityEngine.InputSystem.InputSystem.Press("<Keyboard>/" + key.ToString().ToLowerInvariant());
        Program.Step();
        UnityEngine.InputSystem.InputSystem.Release("<Keyboard>/" + key.ToString().ToLowerInvariant());
        Wait(30);
    }

    private static void Wait(int frames) => GameStart.RunUntil(() => Paced() && --frames < 0);

    /// <summary>
    /// A session part that reports its init when told.
    /// </summary>
    private class LatePart : SessionEntityBase
    {
        public System.Action Report;

        public override void Init(System.Action callBack) => Report = () => base.Init(callBack);
    }

    /// <summary>
    /// Keeps a frame to the player's pace, as the loading and the menu wait in real time.
    /// </summary>
    private static bool Paced()
    {
        System.Threading.Thread.Sleep(16);
        return true;
    }
}
