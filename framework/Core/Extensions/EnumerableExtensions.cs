/*
 * Flattens a tree into a lazy depth-first sequence in which each item comes before everything
 * below it, recursing through the children function.
 */
using System;
using System.Collections.Generic;

namespace Welririx.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items and, depth first, all the items below them.
        /// </summary>
        public static IEnumerable<T> Descendants<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
        {
            foreach (T item in source)
            {
                yield return item;
                // The children are asked for only when enumeration moves past the item.
                IEnumerable<T> below = children(item);
                // A null result is treated as an item with nothing below it.
                if (below != null)
                    foreach (T descendant in below.Descendants(children))
                        yield return descendant;
            }
        }
    }
}
