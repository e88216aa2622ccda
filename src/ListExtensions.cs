using System;
using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// Index of the first element that matches the predicate, or -1 when none does.
    /// </summary>
    public static int IndexOf<T>(this IList<T> list, Func<T, bool> predicate)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (predicate(list[i]))
            {
                return i;
            }
        }
        return -1;
    }
}
