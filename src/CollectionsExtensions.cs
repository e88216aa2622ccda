using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// List helpers of the world generation: slots filled out of order, and visits over every item.
/// </summary>
public static class CollectionsExtensions
{
    private static readonly Random Random = new Random();

    /// <summary>
    /// Fills the list with count empty slots, so items can be set by index in any order.
    /// </summary>
    public static void Init<T>(List<T> list, int count)
    {
        for (int i = 0; i < count; i++)
        {
            list.Add(default);
        }
    }

    /// <summary>
    /// Removes the slots that were never set.
    /// </summary>
    public static void Restore<T>(this List<T> list)
    {
        list.RemoveAll(x => EqualityComparer<T>.Default.Equals(x, default));
    }

    /// <summary>
    /// Starts the task of every item with its index, then waits for all of them.
    /// </summary>
    public static Task RubicForTask<T>(this IList<T> list, Func<T, int, Task> func)
    {
        var tasks = new Task[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            tasks[i] = func(list[i], i);
        }

        return Task.WhenAll(tasks);
    }

    /// <summary>
    /// Visits every item once, like a turned ring: starting at a random item and wrapping around.
    /// The action gets the item, its index and the number of the visit.
    /// </summary>
    public static void RubicFor<T>(this IList<T> list, Action<T, int, int> action)
    {
        if (list.Count == 0)
        {
            return;
        }

        int start;
        lock (Random)
        {
            start = Random.Next(0, list.Count);
        }

        for (int step = 0; step < list.Count; step++)
        {
            var index = (start + step) % list.Count;
            action(list[index], index, step);
        }
    }
}
