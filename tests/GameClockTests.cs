using System.Reflection;
using UnityEngine;
using Xunit;
using Zenject;

public class GameClockTests
{
    [Fact]
    public void DayEndsAfterItsLengthAndPauseByTwoKeysLastsUntilBothPlay()
    {
        Engine.Reset();
        var settings = ScriptableObject.CreateInstance<SettingsContainer>();
        settings.TimeSettings = ScriptableObject.CreateInstance<TimeSettings>();
        settings.TimeSettings.DayDuration = 1f;
        var project = ProjectContext.Create();
        var installer = project.gameObject.AddComponent<ProjectUtilsInstaller>();
        typeof(ProjectUtilsInstaller).GetField("Settings", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(installer, settings);
        project.Installers.Add(installer);
        project.Install();
        var time = project.Container.Resolve<TimeEntity>();
        var ended = 0;
        time.OnDayEnded += _ => ended++;

        Engine.RunFrames(30);
        Assert.False(time.IsNight);
        Engine.RunFrames(40);
        Assert.True(time.IsNight);
        Assert.Equal(1, ended);

        time.NextDay();
        object first = new object(), second = new object();
        time.Pause(first);
        time.Pause(second);
        time.Play(first);
        Assert.True(time.IsPaused);
        Engine.RunFrames(120);
        Assert.False(time.IsNight);
        time.Play(second);
        Assert.False(time.IsPaused);
        Engine.RunFrames(70);
        Assert.True(time.IsNight);
        Assert.Equal(2, ended);
        Assert.Empty(Engine.Exceptions);
    }
}
