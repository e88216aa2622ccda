using System.Collections.Generic;

namespace Helpers
{
    public static class ListExtensions
    {
        /// <summary>
        /// A random element, each equally likely; the list must not be empty.
        /// </summary>
        public static T Random<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
