using System;
using System.Collections.Generic;
using System.Linq;

namespace MoreLinq
{
    /// <summary>
    /// Extensions methods for the LINQ enumerable library.
    /// </summary>
    internal static class MoreEnumerable
    {
        #region MaxBy

        /// <summary>
        /// Returns the maximal element of the given sequence, based on
        /// the given projection.
        /// </summary>
        /// <remarks>
        /// If more than one element has the maximal projected value, the first
        /// one encountered will be returned. This overload uses the default comparer
        /// for the projected type. This operator uses immediate execution, but
        /// only buffers a single result (the current maximal element).
        /// </remarks>
        /// <typeparam name="TSource">Type of the source sequence</typeparam>
        /// <typeparam name="TKey">Type of the projected element</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="selector">Selector to use to pick the results to compare</param>
        /// <returns>The maximal element, according to the projection.</returns>

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source,
                                                   Func<TSource, TKey> selector)
        {
            // Passing null makes the three-argument overload fall back to the default comparer.
            return source.MaxBy(selector, null);
        }

        /// <summary>
        /// Returns the maximal element of the given sequence, based on
        /// the given projection and the specified comparer for projected values.
        /// </summary>
        /// <remarks>
        /// If more than one element has the maximal projected value, the first
        /// one encountered will be returned. This overload uses the specified comparer,
        /// or the default comparer for the projected type when none is given. This operator uses immediate execution, but
        /// only buffers a single result (the current maximal element).
        /// </remarks>
        /// <typeparam name="TSource">Type of the source sequence</typeparam>
        /// <typeparam name="TKey">Type of the projected element</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="selector">Selector to use to pick the results to compare</param>
        /// <param name="comparer">Comparer to use to compare projected values</param>
        /// <exception cref="InvalidOperationException"><paramref name="source"/> is an empty sequence</exception>
        /// <returns>The maximal element, according to the projection.</returns>

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source,
                                                   Func<TSource, TKey> selector,
                                                   IComparer<TKey> comparer)
        {
            // Both arguments are checked before any element is read, so a null selector throws
            // even on an empty sequence.
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            // The default comparer needs TKey to implement IComparable<TKey> or IComparable. If it
            // does not, the first Compare throws, and that only happens once a second element
            // exists.
            comparer = comparer ?? Comparer<TKey>.Default;

            // The using block disposes the enumerator even when the selector or the comparer
            // throws partway through.
            using (var sourceIterator = source.GetEnumerator())
            {
                // An empty sequence throws rather than returning default(TSource).
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var max = sourceIterator.Current;
                // Each element's key is computed exactly once. The best key so far is cached, so
                // the selector is never called again on the current maximum.
                var maxKey = selector(max);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // Strictly greater keeps the first of equal maxima: keys 3, 5, 5 return the
                    // element at index 1. With the default comparer, a null key sorts below every
                    // non-null key, so it is kept only while all keys seen are null.
                    if (comparer.Compare(candidateProjected, maxKey) > 0)
                    {
                        max = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return max;
            }
        }
        #endregion

        #region MinBy

        /// <summary>
        /// Returns the minimal element of the given sequence, based on
        /// the given projection.
        /// </summary>
        /// <remarks>
        /// If more than one element has the minimal projected value, the first
        /// one encountered will be returned. This overload uses the default comparer
        /// for the projected type. This operator uses immediate execution, but
        /// only buffers a single result (the current minimal element).
        /// </remarks>
        /// <typeparam name="TSource">Type of the source sequence</typeparam>
        /// <typeparam name="TKey">Type of the projected element</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="selector">Selector to use to pick the results to compare</param>
        /// <returns>The minimal element, according to the projection.</returns>

        public static TSource MinBy<TSource, TKey>
            (this IEnumerable<TSource> source,
             Func<TSource, TKey> selector)
        {
            // Passing null makes the three-argument overload fall back to the default comparer.
            return source.MinBy(selector, null);
        }

        /// <summary>
        /// Returns the minimal element of the given sequence, based on
        /// the given projection and the specified comparer for projected values.
        /// </summary>
        /// <remarks>
        /// If more than one element has the minimal projected value, the first
        /// one encountered will be returned. This overload uses the specified comparer,
        /// or the default comparer for the projected type when none is given. This operator uses immediate execution, but
        /// only buffers a single result (the current minimal element).
        /// </remarks>
        /// <typeparam name="TSource">Type of the source sequence</typeparam>
        /// <typeparam name="TKey">Type of the projected element</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="selector">Selector to use to pick the results to compare</param>
        /// <param name="comparer">Comparer to use to compare projected values</param>
        /// <exception cref="InvalidOperationException"><paramref name="source"/> is an empty sequence</exception>
        /// <returns>The minimal element, according to the projection.</returns>

        public static TSource MinBy<TSource, TKey>
            (this IEnumerable<TSource> source,
             Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            comparer = comparer ?? Comparer<TKey>.Default;

            using (var sourceIterator = source.GetEnumerator())
            {
                // An empty sequence throws rather than returning default(TSource).
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var min = sourceIterator.Current;
                // The key is cached so the selector runs once per element.
                var minKey = selector(min);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // Strictly less keeps the first of equal minima: keys 4, 2, 2 return the
                    // element at index 1. With the default comparer, a null key sorts below
                    // non-null keys and wins.
                    if (comparer.Compare(candidateProjected, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }
        #endregion
    }
}
