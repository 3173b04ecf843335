/*
 * A read-only inspector row that holds one text. It fills the IXRARIXPropertyInfo contract by
 * reporting itself read-only and string-typed, with no units, range, choices or dialog. The text
 * is set by the constructor, UpdateValue and SetValue, and GetValue and GetRawValue both return it
 * unchanged.
 */
using System;
using System.Collections.Generic;
using IXRARIX.Data;

namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// An inspector row that shows a text the program works out (not a property of an object); the user cannot edit it.
    /// </summary>
    public class ReadOnlyPropertyInfo : IXRARIXPropertyInfo
    {
        private string mValue;

        /// <summary>
        /// A new row starts visible.
        /// </summary>
        public ReadOnlyPropertyInfo(string id, string displayName, string description, string category, string value)
        {
            ID = id;
            DisplayName = displayName;
            Description = description;
            Category = category;
            mValue = value;
            IsVisible = true;
        }

        public string ID { get; }

        public string DisplayName { get; }

        public string Description { get; }

        public string Category { get; }

        public bool IsVisible { get; set; }

        public void UpdateValue(string value)
        {
            mValue = value;
        }

        /// <summary>
        /// Rows are the same when their IDs match, whatever their text.
        /// </summary>
        public bool IsSameProperty(IXRARIXPropertyInfo otherProp) => otherProp != null && otherProp.ID == ID;

        public bool IsPropertyReadOnly => true;

        public Type PropertyType => typeof(string);

        public object GetValue() => mValue;

        public object GetRawValue() => mValue;

        public void SetValue(object value)
        {
            // Any object is stored as its ToString text, and null stays null.
            mValue = value?.ToString();
        }

        public string DisplayBoolean() => mValue;

        /// <summary>
        /// Parsing always fails: it returns NaN and an error naming the row. Callers must check the
        /// error before using the result.
        /// </summary>
        public double Parse(string var, out string error)
        {
            error = DisplayName + " is read only.";
            return double.NaN;
        }

        #region Not a unit, range, choice or dialog property

        public bool IsDialogControl => false;

        public bool IsStringComboBox => false;

        public bool HasUnits => false;

        public string UnitLabel => string.Empty;

        /// <summary>
        /// These members return null, not empty collections, to show there is no range or choice
        /// list.
        /// </summary>
        public IntValueRange IntRange => null;

        public IReadOnlyDictionary<string, Enum> DropDownOptions => null;

        public IReadOnlyList<string> StringDropDownOptions => null;

        /// <summary>
        /// There is no dialog: IsDialogControl is false.
        /// </summary>
        public void ShowDialog()
        {
        }

        #endregion
    }
}
