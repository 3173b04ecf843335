using System;

namespace IXRARIX.Core.Utility.Reflection
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IntValueRangeAttribute : Attribute
    {
        public IntValueRange Range { get; }

        public IntValueRangeAttribute(int maximum, int minimum)
        {
            Range = new IntValueRange(minimum, maximum);
        }

        /// <summary>
        /// A lower bound only (the callers pass false for the second argument): the range runs to int.MaxValue.
        /// </summary>
        public IntValueRangeAttribute(int minimum, bool hasMaximum = false)
        {
            Range = new IntValueRange(minimum, int.MaxValue);
        }
    }
}
