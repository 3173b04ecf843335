/*
 * Keeps an integer inside an inclusive range. Text is parsed with the invariant culture, and a
 * rejected text leaves the old value unchanged.
 */
using System;
using System.Globalization;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// An integer kept within [min, max]: text outside the range is rejected, a direct assignment is
    /// clamped into it.
    /// </summary>
    public class IntPreference : BasePreference<int>, IIntPreference
    {
        private readonly int mMin;
        private readonly int mMax;

        public IntPreference(string name, int defaultValue, int min, int max)
            : base(name, defaultValue)
        {
            mMin = min;
            mMax = max;
        }

        public int IntValue
        {
            get { return mValue; }
            // Max is applied inside Min, so with min 0 and max 16, 20 becomes 16 and -3 becomes 0.
            set { mValue = Math.Max(mMin, Math.Min(mMax, value)); }
        }

        public override string ValueText => mValue.ToString(CultureInfo.InvariantCulture);

        public override bool SetValue(string text)
        {
            // Null text stays null after ?. and TryParse fails, so false is returned; spaces
            // around the number are trimmed, so " 8 " is accepted.
            if (!int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
                || value < mMin || value > mMax)
            {
                return false;
            }
            mValue = value;
            return true;
        }
    }
}
