using System;
using IXRARIX.Core.Units;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A number in internal units, shown with its unit label in the current display units of
    /// UnitType, so stored text reads back whichever unit style is current. Text outside [min, max]
    /// is rejected; a direct assignment is clamped into the range.
    /// </summary>
    public class PhysicalPreference : BasePreference<double>, IPhysicalPreference
    {
        private readonly double mMin;
        private readonly double mMax;
        private readonly int mPrecision;

        /// <param name="precision">decimal places of ValueText; -1 keeps Unit.MaxDecimalPlace, so
        /// stored values keep their precision</param>
        public PhysicalPreference(string name, double defaultValue, ETUnit unit, double min = double.MinValue, double max = double.MaxValue, int precision = -1)
            : base(name, defaultValue)
        {
            UnitType = unit;
            mMin = min;
            mMax = max;
            mPrecision = precision;
        }

        public ETUnit UnitType { get; }

        public double DoubleValue
        {
            get { return mValue; }
            set { mValue = Math.Max(mMin, Math.Min(mMax, value)); }
        }

        public override string ValueText => Unit.show(UnitType, mValue, ETUnitFormat.Normal, mPrecision < 0 ? Unit.MaxDecimalPlace : mPrecision, ETShowUnit.Show);

        public override bool SetValue(string text)
        {
            double value = Unit.parseRange(UnitType, text, mMin, mMax);
            if (Unit.LastParseError != ETUnitParseError.OK)
            {
                return false;
            }
            mValue = value;
            return true;
        }
    }
}
