/*
 * List helpers, used as extension methods.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public static class ListUtils
    {
        public static void Resize<T>(this List<T> list, int size)
        {
            // Only grows the list. For example, count 2 and size 5 adds 3 default(T) entries,
            // while a larger count is left as it is.
            if (list.Count >= size)
            {
                return;
            }

            list.Capacity = size;

            int countToAdd = size - list.Count;
            for (int i = 0; i < countToAdd; ++i)
            {
                list.Add(default(T));
            }
        }

        /// <summary>
        /// A random element, or default(T) for an empty list.
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> items)
        {
            // A sequence that is not already a list gets copied, so it can be indexed.
            var list = items as IList<T> ?? new List<T>(items);
            // Unity's integer Range excludes its maximum, so the index falls in 0..Count-1.
            return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
