using System.Collections.Generic;
using System.Linq;

namespace EverydayTools
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A random element of the sequence, each equally likely; the sequence must not be empty.
        /// </summary>
        public static T Random<T>(this IEnumerable<T> source)
        {
            return Helpers.ListExtensions.Random(source as IList<T> ?? source.ToList());
        }
    }
}
