using System.ComponentModel;
using System.Reflection;

namespace IXRARIX.Data
{
    /// <summary>
    /// An object whose public properties an inspector shows and edits; subclasses override how a
    /// property is grouped.
    /// </summary>
    public class UIObject
    {
        /// <summary>
        /// The property's [Category], or "Misc" when it has none (as a property grid groups it).
        /// </summary>
        public virtual string Category(string propertyName)
        {
            PropertyInfo property = GetType().GetProperty(propertyName);
            return property?.GetCustomAttribute<CategoryAttribute>()?.Category ?? "Misc";
        }
    }
}
