using IXRARIX.Core.Units;
using System;

namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// The physical quantity of a numeric property, and the range its parsed values must fall in
    /// (Minimum and Maximum apply to ETUnitRange.SPECIFIED_RANGE).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class UnitsAttribute : Attribute
    {
        public ETUnit Unit { get; }

        public ETUnitRange Range { get; }

        public double Minimum { get; }

        public double Maximum { get; }

        public UnitsAttribute(ETUnit unit, ETUnitRange range = ETUnitRange.ANY_VALUE, double minimum = double.MinValue, double maximum = double.MaxValue)
        {
            Unit = unit;
            Range = range;
            Minimum = minimum;
            Maximum = maximum;
        }
    }
}
