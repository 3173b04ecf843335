/*
 * Turns one property of the inspected objects, or one entry of a dictionary property, into an
 * inspector row. Labels, descriptions, categories and drop-down choices come from the first
 * object; the row is visible only if every object shows it and read-only if any object says so.
 * Reads collapse the objects' values into one, and give empty text or null when they differ.
 * SetValue writes to each object, using SetDynamicValue for a keyed entry, then calls
 * Inspector.ObjectsModified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;

namespace IXRARIX.UI.Inspector
{
    /// <summary>
    /// One property of the inspected objects as an inspector row, or one entry of a dictionary property (key
    /// given). The objects answer for its name, category, visibility and choices; a value written goes to every
    /// object.
    /// </summary>
    internal class ObjectPropertyInfo : IXRARIXPropertyInfo
    {
        private readonly Inspector mInspector;
        private readonly List<UIObject> mObjects;
        private readonly PropertyInfo mProperty;
        private readonly string mKey;
        /// <summary>
        /// Looked up once in the constructor; it drives HasUnits, UnitLabel, Parse and the text of
        /// keyed entries.
        /// </summary>
        private readonly UnitsAttribute mUnits;

        public ObjectPropertyInfo(Inspector inspector, List<UIObject> objects, PropertyInfo property, string key = null)
        {
            mInspector = inspector;
            mObjects = objects;
            mProperty = property;
            mKey = key;
            mUnits = property.FindAttribute<UnitsAttribute>(true, true);
        }

        /// <summary>
        /// Assumes at least one object; InspectorItems makes no rows when the list is empty.
        /// </summary>
        private UIObject First => mObjects[0];

        private string Name => mProperty.Name;

        /// <summary>
        /// A keyed entry gets an ID joined by a dot; for example, property "Loads" with key "Dead"
        /// gives "Loads.Dead". IsSameProperty compares this ID.
        /// </summary>
        public string ID => mKey == null ? Name : Name + "." + mKey;

        /// <summary>
        /// A keyed entry takes its type from the first object's value for that key, falling back to
        /// string when that value is missing or null. A double entry therefore gets number parsing
        /// in the text box.
        /// </summary>
        public Type PropertyType => mKey == null ? mProperty.PropertyType : (RawValue(First)?.GetType() ?? typeof(string));

        public string DisplayName => mKey ?? First.DisplayName(Name);

        public string Description => First.Description(Name);

        public string Category => First.Category(Name);

        public bool IsVisible => mObjects.All(o => o.Visible(Name, o.Category(Name)));

        /// <summary>
        /// Keyed entries are never read-only; a plain property is read-only as soon as any object
        /// reports it.
        /// </summary>
        public bool IsPropertyReadOnly => mKey == null ? mObjects.Any(o => o.IsPropertyReadOnly(Name)) : false;

        public bool IsDialogControl => mKey == null && mProperty.FindAttribute<DialogControlAttribute>(true, true) != null;

        public bool IsStringComboBox => mKey == null && mProperty.FindAttribute<StringComboBoxAttribute>(true, true) != null;

        public bool HasUnits => mUnits != null;

        public string UnitLabel => HasUnits ? Unit.showUnit(mUnits.Unit) : string.Empty;

        public IntValueRange IntRange => mProperty.FindAttribute<IntValueRangeAttribute>(true, true)?.Range;

        public IReadOnlyDictionary<string, Enum> DropDownOptions
        {
            get
            {
                if (mKey != null)
                    return null;
                var options = First.EnumConverter(Name);
                // Unwrapping Nullable lets a nullable enum still get a drop-down.
                Type type = Nullable.GetUnderlyingType(PropertyType) ?? PropertyType;
                // The first object's own converter wins; otherwise every value of the enum is
                // listed under its nice name.
                if (options == null && type.IsEnum)
                    options = Enum.GetValues(type).Cast<Enum>().ToDictionary(e => e.GetNiceName(), e => e);
                return options;
            }
        }

        public IReadOnlyList<string> StringDropDownOptions => mKey == null ? First.StringDropDownOptions(Name) : null;

        public bool IsSameProperty(IXRARIXPropertyInfo otherProp) => otherProp != null && otherProp.ID == ID && otherProp.PropertyType == PropertyType;

        private object RawValue(UIObject o)
        {
            object value = o.GetValue(Name);
            if (mKey == null)
                return value;
            var entries = value as IDictionary;
            // A key missing from an object's dictionary, or a value that is not a dictionary,
            // reads as null.
            return entries != null && entries.Contains(mKey) ? entries[mKey] : null;
        }

        private string Text(UIObject o)
        {
            if (mKey == null)
                return o.DisplayValue(Name, false);
            object value = RawValue(o);
            // A keyed double with units is formatted through Unit.show; every other value uses the
            // current culture.
            if (value is double number && HasUnits)
                return Unit.show(mUnits.Unit, number, ETUnitFormat.NICE_UNIT, -1, ETShowUnit.NO_UNIT);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The shown text: the common value of the objects, empty when they differ.
        /// </summary>
        public object GetValue()
        {
            // Compares the shown text, not the raw values. For example, "5" and "5" give "5",
            // while "5" and "6" give an empty string.
            var texts = mObjects.Select(Text).Distinct().ToList();
            return texts.Count == 1 ? texts[0] : string.Empty;
        }

        /// <summary>
        /// The value of the objects; null when they hold different values.
        /// </summary>
        public object GetRawValue()
        {
            var values = mObjects.Select(RawValue).ToList();
            // The static Equals also handles a null first value, and any mismatch gives null.
            return values.All(v => Equals(v, values[0])) ? values[0] : null;
        }

        public void SetValue(object value)
        {
            foreach (var o in mObjects)
            {
                if (mKey == null)
                    o.SetValue(Name, value);
                else
                    o.SetDynamicValue(Name, mKey, value);
            }
            // ObjectsModified runs once, after all the objects have been written.
            mInspector.ObjectsModified();
        }

        public string DisplayBoolean()
        {
            return mKey == null ? First.DisplayValue(Name, false) : Text(First);
        }

        public double Parse(string var, out string error)
        {
            error = null;
            if (HasUnits)
            {
                ETUnitParseError parseError = ETUnitParseError.OK;
                // SPECIFIED_RANGE parses within the attribute's minimum and maximum. The error
                // comes from Unit's last-parse state, and the value is returned anyway; the set
                // error makes Commit refuse it.
                double value = mUnits.Range == ETUnitRange.SPECIFIED_RANGE
                    ? Unit.parseRange(mUnits.Unit, var, mUnits.Minimum, mUnits.Maximum)
                    : Unit.parse(mUnits.Unit, var, ref parseError, mUnits.Range);
                if (Unit.LastParseError != ETUnitParseError.OK)
                    error = Unit.LastParseMessage;
                return value;
            }
            // Without units, the text is parsed as a current-culture float. Failure gives NaN and
            // a message.
            if (double.TryParse(var, NumberStyles.Float, CultureInfo.CurrentCulture, out double number))
                return number;
            error = "'" + var + "' is not a number.";
            return double.NaN;
        }

        public void ShowDialog()
        {
            // Inspector.ShowDialog opens the dialog on every inspected object. Refresh then raises
            // Refreshed so the control rebuilds with the new values.
            mInspector.ShowDialog(Name);
            mInspector.Refresh();
        }
    }
}
