// Stand-in for Insane Scatterbrain's extension methods, as called: an in-place shuffle.
using System;
using System.Collections.Generic;

namespace InsaneScatterbrain.Extensions
{
    public static class ListExtensions
    {
        /// <summary>Fisher–Yates shuffle of the list in place, drawing from the given random source.</summary>
        public static void Shuffle<T>(this IList<T> list, Random random)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
