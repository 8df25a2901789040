/*
 * Sorts a sequence by a key, ascending or descending as a flag chooses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriNia
{
    public static class EnumerableExtensions
    {
        public static IOrderedEnumerable<T> OrderByWithDirection<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, bool ascending)
        {
            // Both LINQ sorts are stable: equal keys keep their source order.
            return ascending ? source.OrderBy(keySelector) : source.OrderByDescending(keySelector);
        }
    }
}
