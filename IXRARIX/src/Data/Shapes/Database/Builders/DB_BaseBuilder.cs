/*
 * Keeps an editable copy of a database shape's place, default material and values, and builds a
 * new record from them. The value names come from the record constructor of the shape's type, and
 * the values list follows the same order, so entry i of each belongs together. The ValueText
 * setter parses typed text through DBShapeFactory.TokenValue and keeps the first error it meets.
 * ToShape returns that error if there is one; otherwise it builds the record with DB_Base.Create
 * and checks it with IsValid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database.LibreOffice;

namespace IXRARIX.Data.Shapes.Database.Builders
{
    /// <summary>
    /// An editable copy of a database shape: its place, its default material and its values by
    /// record parameter name (in an inspector, as one line of "name = value" pairs). ToShape
    /// makes the new record.
    /// </summary>
    public class DB_BaseBuilder : UIObject
    {
        public DB_BaseBuilder(DB_Base shape)
        {
            ShapeType = shape.GetType();
            Name = shape.Name;
            IsCustom = shape.IsBuilderShape;
            Database = shape.Database;
            DbCategory = shape.DB_ShapeCategory;
            DefaultMaterial = shape.DefaultMaterial;
            mNames = DB_Base.ValueParameters(ShapeType).Select(p => p.Name).ToList();
            // A new list, so edits through the indexer or ValueText replace entries here and leave
            // the record's own values as they are.
            mValues = shape.Values.ToList();
        }

        private readonly List<string> mNames;
        private readonly List<object> mValues;
        /// <summary>
        /// Set only by the ValueText setter: the first error of the text last set, or null; ToShape
        /// builds nothing while it is not null.
        /// </summary>
        private string mValueError;

        [Category("Database Path")]
        public string Name { get; set; }

        [Category("Database Path")]
        public string Database { get; set; }

        [Category("Database Path"), DisplayName("Category")]
        public string DbCategory { get; set; }

        [Browsable(false)]
        public bool IsCustom { get; set; }

        [Category("Material"), DisplayName("Default Material")]
        public string DefaultMaterial { get; set; }

        [Browsable(false)]
        public Type ShapeType { get; }

        [Browsable(false)]
        public IReadOnlyList<string> ValueNames => mNames;

        /// <summary>
        /// A dimension or section value by its record parameter name.
        /// </summary>
        [Browsable(false)]
        public object this[string valueName]
        {
            get => mValues[Index(valueName)];
            // Stores the object as given, with no type check; a value of the wrong type comes back
            // from ToShape as the ArgumentException message that Create catches.
            set => mValues[Index(valueName)] = value;
        }

        [Category("Dimensions"), DisplayName("Values")]
        [Description("The dimensions and section values as name = value pairs separated by semicolons; lengths in inches, angles in radians.")]
        public string ValueText
        {
            get => string.Join("; ", mNames.Select((n, i) => n + " = " + ShapeText.Cell(mValues[i])));
            set => mValueError = SetValues(value);
        }

        private string SetValues(string text)
        {
            ParameterInfo[] parameters = DB_Base.ValueParameters(ShapeType);
            // Empty pairs are skipped, so a trailing semicolon does no harm. Pairs are applied in
            // order and parsing stops at the first bad one, leaving earlier pairs stored. Example:
            // "depth = 10; widht = 4" sets depth to 10, then returns the error for "widht = 4".
            foreach (string pair in (text ?? string.Empty).Split(';').Where(p => !string.IsNullOrWhiteSpace(p)))
            {
                // Splits at the first '=' only; a pair without '=' has one part and gets the same
                // error as an unknown name.
                string[] parts = pair.Split(new[] { '=' }, 2);
                int index = mNames.FindIndex(n => string.Equals(n, parts[0].Trim(), StringComparison.OrdinalIgnoreCase));
                if (index < 0 || parts.Length < 2)
                {
                    return $"\"{pair.Trim()}\" names no value of a {ShapeType.Name}.";
                }
                var value = DBShapeFactory.TokenValue(ShapeText.Token(parts[1].Trim()), parameters[index].ParameterType);
                if (value.Error != null)
                {
                    return $"{mNames[index]} {value.Error}";
                }
                mValues[index] = value.Item;
            }
            return null;
        }

        private int Index(string valueName)
        {
            int index = mNames.IndexOf(valueName);
            // Names are matched exactly here, unlike the case-insensitive match in SetValues.
            Debugging.AssertCondition(index >= 0, $"{ShapeType.Name} has no value {valueName}");
            return index;
        }

        /// <summary>
        /// The shape the values make, or why they make none.
        /// </summary>
        public Return<DB_Base> ToShape()
        {
            if (mValueError != null)
            {
                return new Return<DB_Base>(mValueError);
            }
            var shape = DB_Base.Create(ShapeType, Name, IsCustom, Database, DbCategory, DefaultMaterial, mValues);
            // Create reports only what the constructor throws; IsValid then checks the name, the
            // numbers and the geometry.
            string error = shape.Error ?? shape.Item.IsValid();
            return error == null ? shape : new Return<DB_Base>(error);
        }
    }
}
