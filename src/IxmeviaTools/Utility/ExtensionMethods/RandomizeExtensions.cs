using System.Collections.Generic;

namespace IxmeviaTools.Utility.ExtensionMethods
{
    public static class RandomizeExtensions
    {
        /// <summary>
        /// Shuffles the list in place, every order equally likely.
        /// </summary>
        public static void Randomize<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
