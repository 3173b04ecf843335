using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace IXRARIX.Core.Utility
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Every value of the enum in declaration order, built on first use.
        /// </summary>
        public static Lazy<IReadOnlyList<T>> BuildLazyCollection<T>() where T : struct, Enum
        {
            return new Lazy<IReadOnlyList<T>>(() => Enum.GetValues<T>());
        }

        /// <summary>
        /// The value's [Description], else its name split into words (CentroidalAxes: "Centroidal Axes").
        /// </summary>
        public static string GetNiceName(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString().SplitCamelCase();
        }
    }
}
