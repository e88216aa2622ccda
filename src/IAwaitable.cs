using System;
using System.Runtime.CompilerServices;

/// <summary>
/// A one-shot awaiter: the continuation runs once the awaited thing has happened, and Dispose stops
/// listening for it.
/// </summary>
public interface IAwaitable : INotifyCompletion, IDisposable
{
    bool IsCompleted { get; }
    void GetResult();
}
