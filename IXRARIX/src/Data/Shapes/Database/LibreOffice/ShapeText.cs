using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXRARIX.Data.Shapes.Database.LibreOffice
{
    /// <summary>
    /// Shapes as tab-separated text, as a spreadsheet copies and pastes it: a header row "Name",
    /// "Type", "Material" and the value names of the record type, then one row per shape. An
    /// empty cell is a value not given.
    /// </summary>
    public static class ShapeText
    {
        /// <summary>
        /// The category's shapes as text; when error is set the text says why there is none.
        /// </summary>
        public static string Print(SubShapeDatabase database, ShapeCategory category, out bool error)
        {
            var types = category.Select(s => s.GetType()).Distinct().ToList();
            error = types.Count != 1;
            if (types.Count == 0)
            {
                return $"The category {category.DatabaseShapeCategory} of {database.DatabaseName} holds no shapes to export.";
            }
            if (types.Count > 1)
            {
                return $"The category {category.DatabaseShapeCategory} holds shapes of several types; they cannot share one table.";
            }
            ParameterInfo[] parameters = DB_Base.ValueParameters(types[0]);
            var lines = new List<string> { string.Join("\t", new[] { "Name", "Type", "Material" }.Concat(parameters.Select(p => p.Name))) };
            lines.AddRange(category.Select(s => string.Join("\t", new[] { s.Name, types[0].Name, s.DefaultMaterial }.Concat(s.Values.Select(Cell)))));
            return string.Join(Environment.NewLine, lines);
        }

        internal static string Cell(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case string s:
                    return s;
                default:
                    return DBShapeFactory.ValueToken(value).ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Reads the shapes of text Print wrote (or a spreadsheet with the same columns) into a
        /// category; the Type column may be left out when the category has a shape type.
        /// </summary>
        public static Return<List<DB_Base>> Parse(string text, Type categoryType, string database, string category, bool isCustom, string categoryMaterial)
        {
            var rows = (text ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Where(line => !string.IsNullOrWhiteSpace(line)).Select(line => line.Split('\t')).ToList();
            if (rows.Count < 2 || !rows[0].Contains("Name"))
            {
                return new Return<List<DB_Base>>("The text holds no table of shapes: a header row with a Name column and a row per shape.");
            }
            var shapes = new List<DB_Base>();
            foreach (string[] row in rows.Skip(1))
            {
                var item = new JObject();
                for (int i = 0; i < rows[0].Length && i < row.Length; i++)
                {
                    item[rows[0][i]] = Token(row[i].Trim());
                }
                Type type = categoryType ?? DBShapeFactory.ShapeType((string)item["Type"] ?? string.Empty);
                if (type == null || (item["Type"] != null && (string)item["Type"] != type.Name))
                {
                    return new Return<List<DB_Base>>($"{item["Name"]}: the type {item["Type"]} does not fit the category.");
                }
                var shape = DBShapeFactory.FromJson(item, type, database, category, isCustom, categoryMaterial);
                if (shape.Error != null)
                {
                    return new Return<List<DB_Base>>(shape.Error);
                }
                shapes.Add(shape.Item);
            }
            return new Return<List<DB_Base>>(shapes);
        }

        internal static JToken Token(string cell)
        {
            if (cell.Length == 0)
            {
                return JValue.CreateNull();
            }
            if (long.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole))
            {
                return new JValue(whole);
            }
            if (double.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return new JValue(number);
            }
            return cell.StartsWith("[") ? JToken.Parse(cell) : new JValue(cell);
        }
    }
}
