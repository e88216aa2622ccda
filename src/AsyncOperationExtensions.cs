using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Lets an AsyncOperation be awaited; the continuation runs on the main loop.
/// </summary>
public static class AsyncOperationExtensions
{
    public static TaskAwaiter GetAwaiter(this AsyncOperation operation)
    {
        return WaitAsync(operation).GetAwaiter();
    }

    /// <summary>
    /// A scene load held back from activation stops at 0.9 progress, and counts as finished there.
    /// </summary>
    private static async Task WaitAsync(AsyncOperation operation)
    {
        while (!operation.isDone && (operation.allowSceneActivation || operation.progress < 0.9f))
            await Task.Yield();
    }
}
