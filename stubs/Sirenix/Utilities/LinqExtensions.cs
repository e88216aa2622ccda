// Stand-in for Odin's Sirenix.Utilities.LinqExtensions: only what src/ uses.
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            // Items are added while the source is enumerated, so a filter over the list sees earlier additions.
            foreach (var item in collection)
            {
                list.Add(item);
            }
        }
    }
}
