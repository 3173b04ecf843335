using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// An object of the project and the edited copy whose values are to be assigned to it. Covariant, so that a
    /// pair of a derived type passes where pairs of the base type are asked for.
    /// </summary>
    public interface ModificationPair<out T> where T : class
    {
        T Original { get; }

        T Template { get; }
    }

    public static class ModificationPair
    {
        public static ModificationPair<T> Create<T>(T original, T template) where T : class => new Pair<T>(original, template);

        private sealed class Pair<T> : ModificationPair<T> where T : class
        {
            public Pair(T original, T template)
            {
                Debugging.AssertObject(original, "original of a modification");
                Debugging.AssertObject(template, "template of a modification");
                Original = original;
                Template = template;
            }

            public T Original { get; }

            public T Template { get; }
        }
    }

    /// <summary>
    /// Modifications applied together as one change.
    /// </summary>
    public interface ModificationSet<out T> : IEnumerable<ModificationPair<T>> where T : class
    {
    }

    public static class ModificationSet
    {
        public static ModificationSet<T> Create<T>(T original, T template) where T : class => Create(ModificationPair.Create(original, template).SequenceOne());

        public static ModificationSet<T> Create<T>(IEnumerable<ModificationPair<T>> pairs) where T : class => new Set<T>(pairs.ToList());

        private sealed class Set<T>(IReadOnlyList<ModificationPair<T>> pairs) : ModificationSet<T> where T : class
        {
            public IEnumerator<ModificationPair<T>> GetEnumerator() => pairs.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
