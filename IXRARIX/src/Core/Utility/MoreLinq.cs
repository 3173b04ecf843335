/*
 * Small sequence helpers. They wrap items as sequences, build evenly spaced doubles, take extremes
 * that default to zero on empty input, and convert null to an empty immutable list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace IXRARIX.Core.Utility
{
    public static class MoreLinq
    {
        /// <summary>
        /// The params array is wrapped, so a caller cannot cast the result back to the array and
        /// change it.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(params T[] items) => items.Enumerate();

        public static IEnumerable<T> SequenceOne<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// The head followed by the tail.
        /// </summary>
        public static IEnumerable<T> cons<T>(T head, IEnumerable<T> tail) => tail.Prepend(head);

        /// <summary>
        /// The sequence without any element equal to the one given.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> items, T item) => items.Where(i => !EqualityComparer<T>.Default.Equals(i, item));

        /// <summary>
        /// Count values evenly spaced from start to end, both ends included.
        /// </summary>
        public static IEnumerable<double> InclusiveRange_Count(double start, double end, int count)
        {
            // This is an iterator, so the check runs on the first MoveNext, not when the method is
            // called. A count of zero throws only when the result is enumerated.
            Debugging.AssertCondition(count > 0, "InclusiveRange_Count needs at least one value");
            if (count == 1)
            {
                yield return start;
                yield break;
            }
            // Example: start 0, end 10, count 5 gives a step of 2.5 and the values 0, 2.5, 5, 7.5.
            double step = (end - start) / (count - 1);
            for (int i = 0; i < count - 1; i++)
                yield return start + i * step;
            // The end is yielded as given rather than computed as start + (count - 1) * step.
            // Rounding therefore cannot leave the last value slightly off.
            yield return end;
        }

        /// <summary>
        /// An empty sequence gives 0 instead of throwing. A non-empty sequence that is all negative
        /// still gives its own maximum, not 0.
        /// </summary>
        public static double MaxOrZero(this IEnumerable<double> values) => values.DefaultIfEmpty(0.0).Max();

        public static double MinOrZero(this IEnumerable<double> values) => values.DefaultIfEmpty(0.0).Min();

        public static double MaxOrZero<T>(this IEnumerable<T> items, Func<T, double> selector) => items.Select(selector).MaxOrZero();

        public static double MinOrZero<T>(this IEnumerable<T> items, Func<T, double> selector) => items.Select(selector).MinOrZero();

        /// <summary>
        /// Null input gives the shared empty list rather than throwing.
        /// </summary>
        public static ImmutableList<T> ToImmutableOrEmpty<T>(this IEnumerable<T> items) => items?.ToImmutableList() ?? ImmutableList<T>.Empty;
    }
}
