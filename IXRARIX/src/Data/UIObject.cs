using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Preferences;

namespace IXRARIX.Data
{
    /// <summary>
    /// An object whose public properties an inspector shows and edits: those of its reflection object,
    /// which is the object itself or the one it wraps. Attributes give each property's category, name,
    /// description, units and editor; subclasses override the answers per property.
    /// </summary>
    public class UIObject : INotifyPropertyChanged
    {
        /// <summary>
        /// In an inspector, Enter moves on to the next row as Tab does.
        /// </summary>
        public static readonly BoolPreference TreatEnterAsTab = new BoolPreference("Enter Key Moves to Next Field", false);

        protected object mReflectionObject;

        public UIObject()
        {
            mReflectionObject = this;
        }

        public UIObject(object reflectionObject)
        {
            Debugging.AssertObject(reflectionObject, "reflectionObject sent to UIObject");
            mReflectionObject = reflectionObject;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the rows shown (which properties, in which categories) must be gathered again.
        /// </summary>
        public event EventHandler CategoriesInvalidated;

        /// <summary>
        /// The browsable properties of the reflection object, in declaration order.
        /// </summary>
        public IEnumerable<PropertyInfo> Properties => mReflectionObject.GetType().BrowsableProperties();

        private PropertyInfo Property(string propertyName)
        {
            PropertyInfo property = mReflectionObject.GetType().GetProperty(propertyName);
            Debugging.AssertObject(property, propertyName + " of " + mReflectionObject.GetType().Name);
            return property;
        }

        /// <summary>
        /// The property's [Category], or "Misc" when it has none (as a property grid groups it).
        /// </summary>
        public virtual string Category(string propertyName)
        {
            return Property(propertyName).PropertyCategory();
        }

        public virtual string DisplayName(string propertyName)
        {
            return Property(propertyName).PropertyDisplayName();
        }

        public virtual string Description(string propertyName)
        {
            return Property(propertyName).PropertyDescription();
        }

        public virtual bool Visible(string propertyName, string categoryName)
        {
            return true;
        }

        /// <summary>
        /// Read-only without a public setter, or with [ReadOnly(true)].
        /// </summary>
        public virtual bool IsPropertyReadOnly(string propertyName)
        {
            PropertyInfo property = Property(propertyName);
            return property.SetMethod?.IsPublic != true || (property.FindAttribute<ReadOnlyAttribute>(true, true)?.IsReadOnly ?? false);
        }

        /// <summary>
        /// The choices of an enum property by their shown text; null lists every value of the enum.
        /// </summary>
        public virtual IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
        {
            return null;
        }

        /// <summary>
        /// The choices of a [StringComboBox] property; null when there are none.
        /// </summary>
        public virtual IReadOnlyList<string> StringDropDownOptions(string propertyName)
        {
            return null;
        }

        public object GetValue(string propertyName)
        {
            return Property(propertyName).GetValue(mReflectionObject);
        }

        /// <summary>
        /// The value as the user reads it: numbers in the current unit style, a bool by its
        /// [BooleanText] (else Yes or No), an enum by its choice text.
        /// </summary>
        public virtual string DisplayValue(string propertyName, bool showUnit)
        {
            PropertyInfo property = Property(propertyName);
            object value = property.GetValue(mReflectionObject);
            if (value is bool flag)
            {
                BooleanTextAttribute text = property.FindAttribute<BooleanTextAttribute>(true, true);
                return text != null ? text.Text(flag) : (flag ? "Yes" : "No");
            }
            if (value is Enum choice)
            {
                string key = EnumConverter(propertyName)?.FirstOrDefault(c => Equals(c.Value, choice)).Key;
                return key ?? choice.GetNiceName();
            }
            return property.DisplayValue(mReflectionObject, showUnit);
        }

        /// <summary>
        /// Writes the value to the reflection object, converting a value of another simple type.
        /// </summary>
        public virtual void SetValue(string propertyName, object value)
        {
            PropertyInfo property = Property(propertyName);
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            property.SetValue(mReflectionObject, value);
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Writes one entry of a dictionary property.
        /// </summary>
        public virtual void SetDynamicValue(string propertyName, string key, object value)
        {
            if (GetValue(propertyName) is IDictionary entries)
            {
                entries[key] = value;
            }
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Opens the editor of a [DialogControl] property; subclasses with such properties open theirs.
        /// </summary>
        public virtual void ShowDialog(string propertyName)
        {
        }

        /// <summary>
        /// An EnumConverter answer: the values by their names, made when first asked for.
        /// </summary>
        protected static Lazy<IReadOnlyDictionary<string, Enum>> MakeLazyMap<T>(IEnumerable<T> values, Func<T, string> name) where T : Enum
        {
            return new Lazy<IReadOnlyDictionary<string, Enum>>(() => values.ToDictionary(name, v => (Enum)v));
        }

        /// <summary>
        /// The rows an inspector shows, as a report: a sub-category per category, holding the shown
        /// properties (a dictionary one result per entry, named by its key) with their values and units.
        /// </summary>
        public ReportCategory BuildReport()
        {
            var report = new ReportCategory(mReflectionObject.GetType().DisplayName());
            foreach (IGrouping<string, PropertyInfo> properties in Properties.GroupBy(p => Category(p.Name)))
            {
                var category = new ReportCategory(properties.Key);
                foreach (PropertyInfo property in properties.Where(p => Visible(p.Name, properties.Key)))
                {
                    if (GetValue(property.Name) is IDictionary entries)
                    {
                        foreach (DictionaryEntry entry in entries)
                        {
                            string text = entry.Value is double number ? Unit.show(property.GetETUnit(), number) : Convert.ToString(entry.Value, CultureInfo.CurrentCulture);
                            category.AddResult(new ReportResult(entry.Key.ToString(), text, Description(property.Name)));
                        }
                    }
                    else
                    {
                        category.AddResult(new ReportResult(DisplayName(property.Name), DisplayValue(property.Name, true), Description(property.Name)));
                    }
                }
                report.AddSubCategory(category);
            }
            return report;
        }

        protected void InvalidateCategories()
        {
            CategoriesInvalidated?.Invoke(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
