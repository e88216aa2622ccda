using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

// The engine stand-in is one per process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's boot, with the repository's data and a fresh save folder.
/// </summary>
public static class GameStart
{
    public static readonly string Data = Path.Combine(FindRoot(), "data");

    public static DiContainer Boot(string userData = null)
    {
        userData ??= Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Program.Boot(Data, userData);
        return ProjectContext.Instance.Container;
    }

    /// <summary>
    /// Runs frames (with the animators played, as the host does) until the condition holds; async waits of the game use
    /// real time, so this waits for it too.
    /// </summary>
    public static bool RunUntil(Func<bool> condition, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Program.Step();
        }
        return true;
    }

    /// <summary>
    /// The repository holds this source file's folder.
    /// </summary>
    private static string FindRoot([CallerFilePath] string source = "") => Path.GetDirectoryName(Path.GetDirectoryName(source));
}
