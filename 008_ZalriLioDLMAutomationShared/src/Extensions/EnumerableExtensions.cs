/*
 * Filters out items of a sequence whose own value, or a value selected from them, is null. The
 * filtering is deferred through Where.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> sequence) where T: class
        {
            // Uses the identity selector, so the item itself is what is tested for null.
            return sequence.WhereNotNull(item => item);
        }

        public static IEnumerable<T> WhereNotNull<T, TSelector>(this IEnumerable<T> sequence, Func<T, TSelector> selector) where TSelector: class
        {
            // The selector runs once per item during enumeration, not when this method is called.
            return sequence.Where(item => selector(item) != null);
        }
    }
}
