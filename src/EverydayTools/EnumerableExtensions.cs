using System.Collections.Generic;
using System.Linq;
using Helpers;

namespace EverydayTools
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A random element of the sequence, each equally likely; the sequence must not be empty.
        /// </summary>
        public static T Random<T>(this IEnumerable<T> source)
        {
            return (source as IList<T> ?? source.ToList()).Random();
        }
    }
}
