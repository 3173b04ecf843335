using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// The labels and units of the advanced results, read from the attributes on <see cref="AdvResult"/>.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Every result type, in declaration order.
        /// </summary>
        public static IReadOnlyList<AdvResult> Types { get; } = Enum.GetValues<AdvResult>();

        public static string Name(this AdvResult result)
        {
            return Field(result).GetCustomAttribute<DescriptionAttribute>()?.Description ?? result.ToString();
        }

        public static string Description(this AdvResult result)
        {
            return Name(result);
        }

        public static ETUnit Dimension(this AdvResult result)
        {
            return Field(result).GetCustomAttribute<UnitsAttribute>()?.Unit ?? ETUnit.None;
        }

        private static FieldInfo Field(AdvResult result)
        {
            return typeof(AdvResult).GetField(result.ToString());
        }
    }
}
