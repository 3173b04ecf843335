using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Core.Utility
{
    public static class FunctionalExtensions
    {
        public static TResult Map<T, TResult>(this T item, Func<T, TResult> func) => func(item);

        /// <summary>
        /// Runs the action on the item and hands the same item on, so a chain can act on a value in passing.
        /// </summary>
        public static T Tee<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }

        public static T Tee<T>(this T item, Action action)
        {
            action();
            return item;
        }

        public static T TeeAssertObject<T>(this T item, string message) where T : class
        {
            Debugging.AssertObject(item, message);
            return item;
        }

        /// <summary>
        /// Runs the action once on every element and returns them as a list, so enumerating the result
        /// again does not run the action again.
        /// </summary>
        public static IReadOnlyList<T> TeeSequence<T>(this IEnumerable<T> items, Action<T> action)
        {
            var list = items.ToList();
            list.ForEach(action);
            return list;
        }

        /// <summary>
        /// The elements as a plain sequence, which a caller cannot cast back to the array and change.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(this T[] items)
        {
            foreach (var item in items)
                yield return item;
        }
    }
}
