using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Data;

namespace IXRARIX.UI.Inspector
{
    /// <summary>
    /// The rows an InspectorControl shows for a set of UIObjects: the browsable properties the objects share,
    /// grouped by category. Editing a row writes the value to every object, then OnObjectsModified runs.
    /// </summary>
    public abstract class Inspector
    {
        /// <summary>
        /// Raised by Refresh: values changed, the control re-reads them.
        /// </summary>
        public event EventHandler Refreshed;

        /// <summary>
        /// Raised when the rows themselves (properties, categories) must be gathered again.
        /// </summary>
        public event EventHandler CategoriesInvalid;

        protected abstract IEnumerable<UIObject> Objects { get; }

        public int ObjectCount => Objects.Count();

        /// <summary>
        /// The display name of the inspected type, with the count when more than one object is inspected.
        /// </summary>
        public virtual string Heading
        {
            get
            {
                var first = Objects.FirstOrDefault();
                if (first == null)
                    return string.Empty;
                int count = ObjectCount;
                string name = first.GetType().DisplayName();
                return count > 1 ? name + " (" + count + ")" : name;
            }
        }

        /// <summary>
        /// One row per browsable property that every inspected object has and shows.
        /// </summary>
        protected virtual List<IXRARIXPropertyInfo> InspectorItems()
        {
            var objects = Objects.ToList();
            var items = new List<IXRARIXPropertyInfo>();
            if (objects.Count == 0)
                return items;
            foreach (var property in objects[0].Properties)
            {
                if (!objects.All(o => o.Properties.Any(p => p.Name == property.Name)))
                    continue;
                if (typeof(IDictionary).IsAssignableFrom(property.PropertyType))
                {
                    // A dictionary shows one row per entry (of the first object), named by its key.
                    if (objects[0].GetValue(property.Name) is IDictionary entries)
                        items.AddRange(entries.Keys.Cast<object>().Select(k => new ObjectPropertyInfo(this, objects, property, k.ToString())));
                }
                else
                {
                    items.Add(new ObjectPropertyInfo(this, objects, property));
                }
            }
            return items;
        }

        /// <summary>
        /// The order of the categories on screen; a category left out of the list is not shown.
        /// </summary>
        protected virtual List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
        {
            return categoryNames.ToList();
        }

        /// <summary>
        /// Brings rows that belong to the inspector itself (not to an object) up to date before a refresh.
        /// </summary>
        protected virtual void RefreshInspectorLevelItems()
        {
        }

        /// <summary>
        /// Called after a row wrote a value to the objects.
        /// </summary>
        public virtual void OnObjectsModified()
        {
        }

        /// <summary>
        /// Opens the editor of a dialog property: each object's own dialog.
        /// </summary>
        public virtual void ShowDialog(string propertyName)
        {
            foreach (var o in Objects.ToList())
                o.ShowDialog(propertyName);
        }

        public void Refresh()
        {
            RefreshInspectorLevelItems();
            Refreshed?.Invoke(this, EventArgs.Empty);
        }

        protected void OnCategoriesInvalid()
        {
            CategoriesInvalid?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The visible rows by category, in the custom category order.
        /// </summary>
        public List<KeyValuePair<string, List<IXRARIXPropertyInfo>>> Categories()
        {
            Watch();
            RefreshInspectorLevelItems();
            var visible = InspectorItems().Where(i => i.IsVisible).ToList();
            var names = visible.Select(i => i.Category).Distinct().ToList();
            return CustomCategoryOrder(names)
                .Where(names.Contains)
                .Select(c => new KeyValuePair<string, List<IXRARIXPropertyInfo>>(c, visible.Where(i => i.Category == c).ToList()))
                .ToList();
        }

        private readonly List<UIObject> mWatched = new List<UIObject>();

        /// <summary>
        /// Listens to the objects shown: an object that changes which rows it has makes the rows be gathered again.
        /// </summary>
        private void Watch()
        {
            foreach (var o in mWatched)
                o.CategoriesInvalidated -= OnObjectCategoriesInvalidated;
            mWatched.Clear();
            mWatched.AddRange(Objects);
            foreach (var o in mWatched)
                o.CategoriesInvalidated += OnObjectCategoriesInvalidated;
        }

        private void OnObjectCategoriesInvalidated(object sender, EventArgs e) => OnCategoriesInvalid();

        /// <summary>
        /// Writes a value through a row; afterwards the objects are told and the rows re-read.
        /// </summary>
        internal void ObjectsModified()
        {
            OnObjectsModified();
            OnCategoriesInvalid();
        }
    }
}
