using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRARIX.Core.Utility
{
    public static class DoubleUtility
    {
        /// <summary>
        /// Absolute tolerance for values near zero; larger values compare relative to their size.
        /// </summary>
        public const double Tolerance = 1e-6;

        // Agreement to four significant figures: a relative difference of at most 5 in 10,000.
        private const double ENGINEERING_TOLERANCE = 5e-4;

        public static IEqualityComparer<double> EqualityComparer { get; } = new ToleranceComparer();

        public static bool Equals(double a, double b) => EqualsWithTolerance(a, b, Tolerance * Scale(a, b));

        /// <summary>
        /// Within the absolute tolerance the caller gives.
        /// </summary>
        public static bool EqualsWithTolerance(this double a, double b, double tolerance)
        {
            if (a == b)
                return true;
            return Math.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// Equal to four significant figures, as engineering values such as moduli are given.
        /// </summary>
        public static bool EngineeringEquals(double a, double b) => EqualsWithTolerance(a, b, ENGINEERING_TOLERANCE * Scale(a, b));

        private static double Scale(double a, double b) => Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));

        public static bool IsZero(this double value) => Math.Abs(value) <= Tolerance;

        public static bool NotZero(this double value) => !IsZero(value);

        public static bool NotZeroWithTolerance(this double value, double tolerance) => Math.Abs(value) > tolerance;

        public static double Bound(double value, double minimum, double maximum) => Math.Min(maximum, Math.Max(minimum, value));

        public static void CorrectForRangeAlways(ref double value, double minimum, double maximum)
        {
            value = Bound(value, minimum, maximum);
        }

        public static double? TryParse(string text)
        {
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value)
                || double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value))
                return value;
            return null;
        }

        /// <summary>
        /// The same angle in the range [0, 2 pi).
        /// </summary>
        public static double NormalizeAngleInRadians(double angle)
        {
            double twoPi = 2.0 * Math.PI;
            angle %= twoPi;
            if (angle < 0)
                angle += twoPi;
            return IsZero(angle - twoPi) ? 0.0 : angle;
        }

        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;

        /// <summary>
        /// The y at x on the line through (x1, y1) and (x2, y2).
        /// </summary>
        public static double LinearInterpolateY3(double x1, double y1, double x2, double y2, double x)
        {
            if (Equals(x1, x2))
                return y1;
            return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
        }

        private sealed class ToleranceComparer : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => DoubleUtility.Equals(x, y);

            // Values within tolerance must hash alike, so all hash to one bucket.
            public int GetHashCode(double obj) => 0;
        }
    }
}
