/*
 * Converts shape records to and from two forms: a binary record for files, made of a fixed header
 * followed by the JSON text of the values, and standalone JObjects. Values are paired with
 * parameters by index through DB_Base.ValueParameters, so a record's Values must follow its
 * constructor's parameter order. Reading runs through FromJson, which converts each token with
 * TokenValue and hands the list to DB_Base.Create. The builder also uses TokenValue to parse
 * typed-in values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// Turns shape records into JSON values and back, for the data files, the project files and
    /// the clipboard text. A value is keyed by its record constructor parameter name; an outline
    /// list is an array of loops, each an array of [x1, y1, x2, y2] sides.
    /// </summary>
    public static class DBShapeFactory
    {
        /// <summary>
        /// Written first by Write and required exactly by Read; a record carrying any other number
        /// is refused, not read.
        /// </summary>
        private const int CURRENT_VERSION = 20261214;

        public static void Write(BinaryWriter stream, DB_Base shape)
        {
            Debugging.AssertObject(shape, "shape sent to DBShapeFactory.Write");
            // Read takes these header fields back in this same order, one for one.
            stream.Write(CURRENT_VERSION);
            stream.Write(shape.GetType().Name);
            stream.Write(shape.IsBuilderShape);
            stream.Write(shape.Database);
            stream.Write(shape.DB_ShapeCategory);
            // BinaryWriter.Write(string) does not take null, so a missing material is written as
            // an empty string and read back as one.
            stream.Write(shape.DefaultMaterial ?? string.Empty);
            // With null as the category material, ToJson writes Material whenever the shape has
            // one; on reading, that JSON Material takes precedence over the header material.
            stream.Write(ToJson(shape, false, null).ToString(Formatting.None));
        }

        public static DB_Base Read(BinaryReader stream)
        {
            int version = stream.ReadInt32();
            if (version != CURRENT_VERSION)
            {
                throw new IXRARIXException($"Unknown database shape version {version} in the file.");
            }
            string typeName = stream.ReadString();
            // The type is looked up by its simple name within DB_Base's namespace.
            Type type = ShapeType(typeName) ?? throw new IXRARIXException($"Unknown database shape type {typeName} in the file.");
            bool isBuilderShape = stream.ReadBoolean();
            string database = stream.ReadString();
            string category = stream.ReadString();
            string material = stream.ReadString();
            var shape = FromJson(JObject.Parse(stream.ReadString()), type, database, category, isBuilderShape, material);
            // FromJson does not call IsValid, so a record read here has been checked only by its
            // constructor.
            return shape.Item ?? throw new IXRARIXException(shape.Error);
        }

        /// <summary>
        /// The concrete shape record class of that name, or null.
        /// </summary>
        public static Type ShapeType(string typeName)
        {
            // Assembly.GetType gives null for an unknown name. Example: "DB_Angle" resolves to
            // IXRARIX.Data.Shapes.Database.DB_Angle, while "DB_Base" itself fails the subclass
            // test.
            Type type = typeof(DB_Base).Assembly.GetType(typeof(DB_Base).Namespace + "." + typeName);
            return type != null && type.IsSubclassOf(typeof(DB_Base)) && !type.IsAbstract ? type : null;
        }

        /// <summary>
        /// Name, values and, when asked or when it differs from the category's, the type and the
        /// material.
        /// </summary>
        public static JObject ToJson(DB_Base shape, bool withType, string categoryMaterial)
        {
            var item = new JObject { ["Name"] = shape.Name };
            if (withType)
            {
                item["Type"] = shape.GetType().Name;
            }
            // Example: if the category material and the shape's material are both "M", no Material
            // key is written, and FromJson gives the shape the category's material back.
            if (shape.DefaultMaterial != categoryMaterial)
            {
                item["Material"] = shape.DefaultMaterial;
            }
            ParameterInfo[] parameters = DB_Base.ValueParameters(shape.GetType());
            for (int i = 0; i < parameters.Length; i++)
            {
                // Values[i] belongs to parameters[i] because the record's values were passed in
                // constructor parameter order.
                item[parameters[i].Name] = ValueToken(shape.Values[i]);
            }
            return item;
        }

        public static Return<DB_Base> FromJson(JObject item, Type type, string database, string category, bool isBuilderShape, string categoryMaterial)
        {
            string name = (string)item["Name"];
            var values = new List<object>();
            foreach (ParameterInfo parameter in DB_Base.ValueParameters(type))
            {
                // Value keys match case-insensitively, but Name and Material are looked up by
                // their exact keys.
                JToken token = item.GetValue(parameter.Name, StringComparison.OrdinalIgnoreCase);
                var value = TokenValue(token, parameter.ParameterType);
                if (value.Error != null)
                {
                    // Stops at the first bad value. Example: a record "L4" whose depth is "x"
                    // gives "L4: depth must be a number.".
                    return new Return<DB_Base>($"{name}: {parameter.Name} {value.Error}");
                }
                values.Add(value.Item);
            }
            return DB_Base.Create(type, name, isBuilderShape, database, category, (string)item["Material"] ?? categoryMaterial, values);
        }

        public static JToken ValueToken(object value)
        {
            if (value is List<Arc2D[]> loops)
            {
                // Each side keeps only its start and end points; TokenValue reads them back
                // through the two-point Arc2D constructor.
                return new JArray(loops.Select(loop => new JArray(loop.Select(a => new JArray(a.StartPoint.X, a.StartPoint.Y, a.EndPoint.X, a.EndPoint.Y)))));
            }
            return value == null ? JValue.CreateNull() : new JValue(value);
        }

        /// <summary>
        /// The value of a parameter type from its token; a missing or wrong token is the error.
        /// </summary>
        public static Return<object> TokenValue(JToken token, Type type)
        {
            bool missing = token == null || token.Type == JTokenType.Null;
            if (type == typeof(double?))
            {
                // Checked before the missing test, so an absent optional number reads as null, not
                // as an error.
                return missing ? new Return<object>((object)null) : Number(token);
            }
            if (missing)
            {
                // A missing string reads as null; a missing value of any other type is an error.
                return type == typeof(string) ? new Return<object>((object)null) : new Return<object>("is missing.");
            }
            if (type == typeof(double))
            {
                return Number(token);
            }
            if (type == typeof(int))
            {
                // Only an integer token passes: 3 is read, while 3.0 gives the error.
                return token.Type == JTokenType.Integer ? new Return<object>((object)(int)token) : new Return<object>("must be a whole number.");
            }
            if (type == typeof(string))
            {
                return new Return<object>((object)(string)token);
            }
            if (type == typeof(List<Arc2D[]>) && token is JArray loops)
            {
                return new Return<object>(loops.Select(loop => loop.Select(s => new Arc2D(new Point3D((double)s[0], (double)s[1]), new Point3D((double)s[2], (double)s[3]))).ToArray()).ToList());
            }
            return new Return<object>("has the wrong form.");
        }

        private static Return<object> Number(JToken token)
        {
            // An integer token is widened, so 4 and 4.0 both read as 4.0; the string "4" is
            // refused.
            return token.Type == JTokenType.Float || token.Type == JTokenType.Integer
                ? new Return<object>((object)(double)token)
                : new Return<object>("must be a number.");
        }
    }
}
