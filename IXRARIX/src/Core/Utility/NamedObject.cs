/*
 * Pairs an item with a display name; both are fixed at construction.
 */
namespace IXRARIX.Core.Utility
{
    public class NamedObject<T>
    {
        public NamedObject(string name, T item)
        {
            Name = name;
            Item = item;
        }

        public string Name { get; }

        public T Item { get; }
    }
}
