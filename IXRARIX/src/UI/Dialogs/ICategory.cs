/*
 * A category node with a name, an image, subcategories, and selection and expansion flags.
 */
using System.Collections.Generic;

namespace IXRARIX.UI.Dialogs
{
    public interface ICategory
    {
        string Name { get; }
        string Image { get; }

        /// <summary>
        /// Subcategories are a non-generic IEnumerable, so their item type is not fixed.
        /// </summary>
        System.Collections.IEnumerable SubCategories { get; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        bool HasItems { get; }
    }
}
