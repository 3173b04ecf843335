using System;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A database shape with the full set of cross-section properties. Each record sets the
    /// values it holds (published, or computed from its dimensions); the rest follow here. The
    /// extreme fibres for the principal section moduli come from the outline.
    /// </summary>
    public abstract class DB_Section : DB_Base, ICrossSectionProperties
    {
        protected DB_Section(string name, bool isBuilderShape, string database, string category, string material, params object[] values)
            : base(name, isBuilderShape, database, category, material, values)
        {
        }

        /// <summary>
        /// For the records whose values start with the properties every section holds.
        /// </summary>
        protected DB_Section(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, params object[] moreValues)
            : this(name, isBuilderShape, database, category, material, new object[] { area, ix, iy, j, shearArea1, shearArea2 }.Concat(moreValues).ToArray())
        {
            mArea = area;
            Ix = ix;
            Iy = iy;
            mJ = j;
            mShearArea1 = shearArea1;
            mShearArea2 = shearArea2;
        }

        #region values set by the records

        public override double Area => mArea;
        public double Ix { get; protected set; }
        public double Iy { get; protected set; }
        public double Ixy { get; protected set; }
        public override double? J => mJ;
        public override double? Cw => mCw;
        public double Width { get; protected set; }
        public double Depth { get; protected set; }
        public double CentroidX { get; protected set; }
        public double CentroidY { get; protected set; }
        public double Zx { get; protected set; }
        public double Zy { get; protected set; }
        public double? ShearCenterX { get; protected set; } = 0.0;
        public double? ShearCenterY { get; protected set; } = 0.0;
        public override double ShearArea1 => mShearArea1;
        public override double ShearArea2 => mShearArea2;

        protected double mArea;
        protected double? mJ;
        protected double? mCw;
        protected double mShearArea1;
        protected double mShearArea2;

        /// <summary>
        /// A published polar radius of gyration about the shear center; otherwise it is derived.
        /// </summary>
        protected double? mRo;

        /// <summary>
        /// Sets Ixy from the minor principal moment and the principal angle (records that publish
        /// those instead of Ixy).
        /// </summary>
        protected void SetPrincipal(double i2, double angle)
        {
            double i1 = Ix + Iy - i2;
            Ixy = -(i1 - i2) / 2.0 * Math.Sin(2.0 * angle);
        }

        #endregion

        public override string IsValid()
        {
            if (!(Area > 0.0 && Ix > 0.0 && Iy > 0.0))
            {
                return $"{Name}: the area and the moments of inertia must be positive.";
            }
            return base.IsValid();
        }

        #region derived

        private double Mean => (Ix + Iy) / 2.0;
        private double Radius => Math.Sqrt(Math.Pow((Ix - Iy) / 2.0, 2) + Ixy * Ixy);

        public override double I1 => Mean + Radius;
        public override double I2 => Mean - Radius;

        public override double PrincipalAngle => Radius <= 1e-9 * Mean ? 0.0 : Math.Atan2(0.0 - 2.0 * Ixy, Ix - Iy) / 2.0;

        public double Ip => Ix + Iy;

        public double SxPlus => Ix / (Depth - CentroidY);
        public double SxMinus => Ix / CentroidY;
        public double SyPlus => Iy / (Width - CentroidX);
        public double SyMinus => Iy / CentroidX;

        public double Rx => Math.Sqrt(Ix / Area);
        public double Ry => Math.Sqrt(Iy / Area);
        public double R1 => Math.Sqrt(I1 / Area);
        public double R2 => Math.Sqrt(I2 / Area);

        private double ScSquared => Math.Pow(ShearCenterX ?? 0.0, 2) + Math.Pow(ShearCenterY ?? 0.0, 2);

        public double? Ro => mRo ?? (ShearCenterX.HasValue && ShearCenterY.HasValue ? Math.Sqrt(ScSquared + Ip / Area) : null);

        public double? H => Ro.HasValue ? 1.0 - ScSquared / (Ro.Value * Ro.Value) : null;

        public IPoint3D PrincipalShearCenter
        {
            get
            {
                double x = ShearCenterX ?? 0.0, y = ShearCenterY ?? 0.0, a = PrincipalAngle;
                return new Point3D(x * Math.Cos(a) + y * Math.Sin(a), -x * Math.Sin(a) + y * Math.Cos(a), 0.0);
            }
        }

        /// <summary>
        /// Extreme fibre distances of the outline from the centroid along the principal axes:
        /// the largest and smallest coordinate along axis 1 (c1) and axis 2 (c2).
        /// </summary>
        private (double C1Min, double C1Max, double C2Min, double C2Max) Fibres
        {
            get
            {
                var fibres = (C1Min: 0.0, C1Max: 0.0, C2Min: 0.0, C2Max: 0.0);
                double a = PrincipalAngle;
                for (int i = 0; i < Outlines; i++)
                {
                    foreach (IPoint3D p in OutlinePolygon(i).CornerPoints)
                    {
                        double c1 = p.X * Math.Cos(a) + p.Y * Math.Sin(a), c2 = -p.X * Math.Sin(a) + p.Y * Math.Cos(a);
                        fibres = (Math.Min(fibres.C1Min, c1), Math.Max(fibres.C1Max, c1), Math.Min(fibres.C2Min, c2), Math.Max(fibres.C2Max, c2));
                    }
                }
                return fibres;
            }
        }

        public override double S1Plus => I1 / Fibres.C2Max;
        public override double S1Minus => I1 / -Fibres.C2Min;
        public override double S2Plus => I2 / Fibres.C1Max;
        public override double S2Minus => I2 / -Fibres.C1Min;

        #endregion
    }
}
