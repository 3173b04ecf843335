using IXRARIX.Data.Load.ASCE7;

namespace IXRARIX.Core.Utility.Calculation
{
    /// <summary>
    /// How a factor is used: ignored, calculated, or overridden by the value given. Equal when both
    /// the option and the value are.
    /// </summary>
    public sealed record FactorInfo
    {
        public static FactorInfo Ignore { get; } = new FactorInfo(UseOption.Ignore, null);

        public static FactorInfo Calculate { get; } = new FactorInfo(UseOption.Calculate, null);

        public static FactorInfo Override(double value) => new FactorInfo(UseOption.Override, value);

        private FactorInfo(UseOption useOption, double? value)
        {
            UseOption = useOption;
            Value = value;
        }

        public UseOption UseOption { get; }

        /// <summary>
        /// The overriding value; null unless overridden.
        /// </summary>
        public double? Value { get; }

        /// <summary>
        /// Null when valid; an overriding value must be positive.
        /// </summary>
        public string IsValid(string name) => UseOption != UseOption.Override || Value > 0 ? null : name + " must be positive.";
    }
}
