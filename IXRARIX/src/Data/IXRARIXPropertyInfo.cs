using IXRARIX.Core.Utility.Reflection;
using System;
using System.Collections.Generic;

namespace IXRARIX.Data {
    public interface IXRARIXPropertyInfo {
        /// <summary>
        /// True if the property is a complex data element (i.e. Evaluate opens a UI element).
        /// Note that non-UI state settings are treated as complex properties.
        /// </summary>
        bool IsDialogControl { get; }

        /// <summary>
        /// istrue if the type of the property is string but isn't framed with quotes
        /// </summary>
        bool IsStringComboBox { get; }

        /// <summary>
        /// Return true is the property has units.
        /// </summary>
        bool HasUnits { get; }

        /// <summary>
        /// Convert the string to double and return the parsed data using IUnitConverter.
        /// </summary>
        double Parse(string var, out string error);

        /// <summary>
        /// Return the property's unit label.
        /// </summary>
        string UnitLabel { get; }

        /// <summary>
        /// Inclusive bounds for integer-valued properties; meaningful only when the property type
        /// is an integer.
        /// </summary>
        IntValueRange IntRange { get; }

        /// <summary>
        /// The property type.
        /// </summary>
        Type PropertyType { get; }

        /// <summary>
        /// Gets the property identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string ID { get; }

        /// <summary>
        /// Determines whether the specified other property is the same property.
        /// </summary>
        /// <param name="otherProp">The other property.</param>
        /// <returns>
        ///   <c>true</c> if the specified other property is the same property; otherwise, <c>false</c>.
        /// </returns>
        bool IsSameProperty(IXRARIXPropertyInfo otherProp);

        /// <summary>
        /// Gets the display name that is usually used to display this property in a list of property descriptors.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        string DisplayName { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        string Category { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IXRARIXPropertyInfo"/> is read only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        bool IsPropertyReadOnly { get; }

        /// <summary>
        /// Maps display text to enum members for drop-down editors; the keys are what the user
        /// sees.
        /// </summary>
        IReadOnlyDictionary<string, Enum> DropDownOptions { get; }

        /// <summary>
        /// Fixed choices for string properties shown as a combo box rather than quoted free text.
        /// </summary>
        IReadOnlyList<string> StringDropDownOptions { get; }

        bool IsVisible { get; }

        /// <summary>
        /// Used for complex properties, where editing opens a dialog instead of an inline field.
        /// </summary>
        void ShowDialog();

        /// <summary>
        /// Display a Yes/No value as captioned in the attribute or Yes/No if not specified.
        /// </summary>
        string DisplayBoolean();

        /// <summary>
        /// GetValue may return a display-formatted value, while GetRawValue returns the stored
        /// value unchanged; use the raw form for comparison and persistence.
        /// </summary>
        object GetValue();

        object GetRawValue();
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        void SetValue(object value);
    }

    public interface IVisual {
        /// <summary>
        /// True if calling shows (watches for deletion) versus setting to Visible (doesn't watch for delete)
        /// </summary>
        bool CurrentlyVisible { get; }

        /// <summary>
        /// Points offered for snapping while this object is shown.
        /// </summary>
        List<IXRARIX.Core.Interfaces.IPoint3D> SnapPointLocations { get; }

        bool IsHighlighted { get; }
    }
}
