/*
 * Keeps one optional location that starts undefined, or at positive infinity when asked, and is
 * replaced whole by SetLocation; every getter and check reads that field, so an undefined point
 * reports NaN coordinates and is neither infinite nor at any location.
 */
using System;
using IXRARIX.Core.Interfaces;
using WPoint3D = System.Windows.Media.Media3D.Point3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// A point that follows the mouse; undefined until first set.
    /// </summary>
    public class ChangingPoint : IPoint3D
    {
        private WPoint3D? mLocation;

        /// <param name="infiniteStart">True starts the point at infinity rather than undefined.</param>
        public ChangingPoint(bool infiniteStart)
        {
            if (infiniteStart)
                mLocation = new WPoint3D(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        public double X => mLocation?.X ?? double.NaN;

        public double Y => mLocation?.Y ?? double.NaN;

        public double Z => mLocation?.Z ?? double.NaN;

        public bool IsUndefined() => mLocation == null;

        public bool IsInfinity() => mLocation != null && (double.IsInfinity(mLocation.Value.X) || double.IsInfinity(mLocation.Value.Y) || double.IsInfinity(mLocation.Value.Z));

        public bool IsSameLocation(IPoint3D other)
        {
            // Each axis must differ by under 1e-9; NaN fails the test, and infinity minus infinity
            // is NaN, so an infinite point matches no point, itself included.
            return other != null && mLocation != null && Math.Abs(mLocation.Value.X - other.X) < 1e-9 && Math.Abs(mLocation.Value.Y - other.Y) < 1e-9 && Math.Abs(mLocation.Value.Z - other.Z) < 1e-9;
        }

        public void SetLocation(WPoint3D? location)
        {
            mLocation = location;
        }
    }
}
