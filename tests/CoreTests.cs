/*
 * These tests boot the core through GameStart and check four parts of it. TimeEntity is checked
 * for day length and pause owners, SessionEntitiesInitable for init, ticks, day ends and deinit
 * through the Part test double, and AdvancedAudioManager for music, sounds and saved volumes. The
 * AI condition executors are run against a DispatchProxy unit that counts its moves. The executors
 * are built from JSON with the Sirenix serializer, and Run pumps frames at real pace until their
 * tasks finish.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Sirenix.Serialization;
using UnityEngine;
using Xunit;
using Zenject;

/// <summary>
/// The core: the game clock, the session, audio and the AI ability conditions, through the start.
/// </summary>
public class CoreTests
{
    [Fact]
    public void DayEndsAfterItsLengthAndPauseByTwoKeysLastsUntilBothPlay()
    {
        var container = GameStart.Boot();
        var time = container.Resolve<TimeEntity>();
        // A one-second day makes the end of day fall within a few dozen frames.
        container.Resolve<TimeSettings>().DayDuration = 1f;
        int ended = 0, started = 0;
        time.OnDayEnded += _ => ended++;
        time.OnDayStarted += () => started++;
        // Without a session the clock does not advance, so 90 frames leave it daytime.
        Engine.RunFrames(90);
        Assert.False(time.IsNight);

        // The days run with a game session.
        container.Resolve<SessionEntitiesInitable>().ImplementEntity(new Part());
        Engine.RunFrames(30);
        Assert.False(time.IsNight);
        Engine.RunFrames(40);
        Assert.Equal((true, 1), (time.IsNight, ended));

        time.NextDay();
        Assert.Equal((false, 1), (time.IsNight, started));
        // Pauses are kept per owner object, so releasing only the first owner leaves time paused
        // with timeScale at 0, and 120 frames do not bring night.
        object first = new object(), second = new object();
        time.Pause(first);
        time.Pause(second);
        time.Play(first);
        Assert.Equal((true, 0f), (time.IsPaused, Time.timeScale));
        Engine.RunFrames(120);
        Assert.False(time.IsNight);
        time.Play(second);
        Assert.False(time.IsPaused);
        // After both owners play, 70 frames end the second day, so ended reaches 2.
        Engine.RunFrames(70);
        Assert.Equal((true, 2), (time.IsNight, ended));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SessionInitsOnceEveryPartReportedTicksAndTellsDayEndsThenDeinits()
    {
        var container = GameStart.Boot();
        var session = container.Resolve<SessionEntitiesInitable>();
        var time = container.Resolve<TimeEntity>();
        var slow = new Part { Slow = true };
        var notifier = new Part();
        var inits = 0;
        // The callback given to Init runs only once every part has reported.
        session.Init(() => inits++);

        // The slow part has not reported yet, so the session is not initialised, and the other
        // part has not been ticked.
        session.ImplementEntity(slow, notifier);
        Engine.RunFrames(2);
        Assert.Equal((false, 0, 0), (session.IsInited, inits, notifier.Ticks));
        // The slow part's report completes the init, and PostInit then runs on both parts.
        slow.Report();
        Assert.Equal((true, 1, true), (session.IsInited, inits, notifier.PostInited && slow.PostInited));

        Engine.RunFrames(3);
        // One tick per frame gives 3 ticks after 3 frames.
        Assert.Equal(3, notifier.Ticks);
        time.NextNight();
        // NextNight tells each IDayNotifier part which day has ended.
        Assert.Equal(new[] { time.Day }, notifier.Days);

        var deinited = false;
        // Deinit finishes within 3 frames, and the parts, the session and the time entity all
        // report not initialised; the tick count staying at 3 shows no ticks happened after
        // deinit.
        session.Deinit(() => deinited = true);
        Engine.RunFrames(3);
        Assert.True(deinited);
        Assert.False(session.IsInited || slow.IsInited || notifier.IsInited || time.IsInited);
        Assert.Equal(3, notifier.Ticks);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// A session part that counts its ticks and the ends of day; a slow one reports its init later.
    /// </summary>
    private class Part : SessionEntityBase, IDayNotifier
    {
        public bool Slow, PostInited;
        public int Ticks;
        public System.Collections.Generic.List<int> Days = new System.Collections.Generic.List<int>();
        private System.Action Callback;

        /// <summary>
        /// The session's callback is kept, and a part that is not slow reports at once, while a
        /// slow part waits for Report to be called.
        /// </summary>
        public override void Init(System.Action callBack)
        {
            Callback = callBack;
            if (!Slow)
                Report();
        }

        /// <summary>
        /// Report hands the stored callback to the base Init.
        /// </summary>
        public void Report() => base.Init(Callback);
        public override void PostInit() => PostInited = true;
        public override void Tick() => Ticks++;
        public void DayEnded(int day) => Days.Add(day);
        public void ResetDays(int day) { }
    }

    [Fact]
    public void MusicFollowsTheSceneBattleThemeTogglesSoundsTakeAFreeChannelAndVolumesSurviveAReboot()
    {
        var container = GameStart.Boot();
        // Booting again on persistentDataPath reads back the volume that ChangeVolume saved there.
        var folder = Application.persistentDataPath;
        var settings = container.Resolve<GameAudioSettings>();
        var channels = AdvancedAudioManager.Instance.GetComponentsInChildren<AudioChannel>();
        var music = channels.Single(c => c.ChannelType == ChannelType.Music);
        Engine.RunFrames(30);
        Assert.Equal(settings.MainThemeMusic.Clip, music.AudioSource.clip);

        AdvancedAudioManager.PlayBattleTheme(true);
        Assert.Equal(settings.BattleThemeMusic.Clip, music.AudioSource.clip);
        AdvancedAudioManager.PlayBattleTheme(false);
        // Turning the battle theme off switches to one of the gameplay tracks, not back to the
        // main theme.
        Assert.Contains(music.AudioSource.clip, settings.GameplayMusic.Select(m => m.Clip));

        AdvancedAudioManager.PlayButtonUI();
        // The button clip plays on a Sounds channel, and 30 frames later that channel's clip is
        // cleared, which frees it for the next sound.
        var sound = channels.Single(c => c.AudioSource.clip == settings.TapButton.Clip);
        Assert.Equal((ChannelType.Sounds, true), (sound.ChannelType, sound.AudioSource.isPlaying));
        Engine.RunFrames(30);
        Assert.Null(sound.AudioSource.clip);

        AdvancedAudioManager.ChangeVolume(ChannelType.Music, 0.5f);
        container = GameStart.Boot(folder);
        Assert.Equal(0.5f, AdvancedAudioManager.GetVolume(ChannelType.Music, false), 3);
        settings = container.Resolve<GameAudioSettings>();
        // The stored volume of 0.5 is scaled by MaxMasterVolume when it is read as effective.
        Assert.Equal(0.5f * settings.MaxMasterVolume, AdvancedAudioManager.GetVolume(ChannelType.Music), 3);
        settings.AudioMixer.GetFloat(settings.MusicVolumeParam, out var decibels);
        // The mixer value matches 20·log10(0.5), which is about -6.02 dB.
        Assert.Equal(-6.02f, decibels, 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CheckExecutorRunsTheAbilityOnceWhenItsTargetsAreMetAndWhileExecutorLoopsWhileTheyAre()
    {
        GameStart.Boot();
        // The proxy implements IUnitEntity by routing every call to UnitRecorder.Invoke.
        var unit = DispatchProxy.Create<IUnitEntity, UnitRecorder>();
        var context = new AiContext { Unit = unit, Token = CancellationToken.None };
        var moves = () => ((UnitRecorder)(object)unit).Moves;

        // With a TimeTarget, a check against 10 seconds fails and orders no move, while a check
        // against 0 seconds passes and moves once.
        var check = Ability("CheckConditionExecutor", "");
        Run(check.Execute(context, 10f));
        Assert.Equal(0, moves());
        Run(check.Execute(context, 0f));
        Assert.Equal(1, moves());

        // IsNot turns the elapsed-time target into "while 0.5 s have not passed".
        var loop = Ability("WhileConditionExecutor", ", \"IsNot\": true, \"MillisecondsBetweenIteration\": 1");
        var start = Time.time;
        Run(loop.Execute(context, 0.5f));
        // With 1 ms between iterations and each pumped frame sleeping 15 ms, the loop runs a
        // bounded number of times and stops just after 0.5 s.
        Assert.InRange(moves(), 2, 32);
        Assert.InRange(Time.time - start, 0.5f, 0.6f);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The JSON names the executor type as generic over float in the Game assembly, adds any extra
    /// fields to it, and gives the ability a single TimeTarget.
    /// </summary>
    private static WaitingAbilityDescription Ability(string executor, string fields) =>
        SerializationUtility.DeserializeValue<WaitingAbilityDescription>(Encoding.UTF8.GetBytes(
            "{\"Executor\": {\"$type\": \"" + executor + "`1[[System.Single, System.Private.CoreLib]], Game\"" + fields +
            "}, \"Target\": [{\"$type\": \"TimeTarget, Game\"}]}"), DataFormat.JSON);

    /// <summary>
    /// Runs frames at the player's pace, since the executors wait in real time between their checks.
    /// </summary>
    private static void Run(System.Threading.Tasks.Task task) =>
        Assert.True(GameStart.RunUntil(() => { Thread.Sleep(15); return task.IsCompleted; }, 5));

    /// <summary>
    /// A unit that counts the moves its abilities order.
    /// </summary>
    public class UnitRecorder : DispatchProxy
    {
        public int Moves;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == nameof(IUnitEntity.Move))
                Moves++;
            // Value-type results are returned as their default values and everything else as null,
            // so a call that expects a struct does not fail when it unboxes the result.
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? System.Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
