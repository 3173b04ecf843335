/*
 * Collects an angle section's computed properties, lets a user fill in the values the analysis
 * does not supply, and then builds a DB_Angle record from them. The constructor copies the
 * SimpleProperties results, shifts the centroid so it is measured from the model's lowest corner,
 * and records whether either plastic modulus was missing. UnknownProperties reports which values
 * still need input. ConstructRealShape checks J, Cw and the plastic moduli before creating the
 * shape. Every read-only derived property reads from that created shape, so ConstructRealShape
 * must have succeeded before any of them is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class AngleBuilder : BaseBuilder, IRolledAngle
    {
        /// <summary>
        /// Null until ConstructRealShape succeeds; each derived property below reads from it.
        /// </summary>
        private DB_Angle mRealShape = null;
        /// <summary>
        /// Set in the constructor when results.Zx or results.Zy has no value; once true it stays
        /// true, and UnknownProperties then adds Zx and Zy.
        /// </summary>
        private readonly bool mNeededZ;
        /// <summary>
        /// Always reported as unknown, whatever their current values, because the constructor gives
        /// these three fixed defaults rather than values from the analysis results.
        /// </summary>
        private static readonly string[] mUnknowns = new[] { "CenterFillet", "EdgeFillet", "Thickness" };

        public AngleBuilder(SimpleProperties results, string defaultMaterial, double? j,
            double? cw, IPoint3D minPoint) : base(defaultMaterial)
        {
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            I2 = results.I2;
            Width = results.Width;
            Depth = results.Depth;
            PrincipalAngle = results.PrincipalAngle;
            // Both calls share mNeededZ by ref. With Zx present and Zy null, the first call leaves
            // the flag false and returns Zx, and the second sets it true and returns -1 for Zy.
            Zx = GetZ(results.Zx, ref mNeededZ);
            Zy = GetZ(results.Zy, ref mNeededZ);

            // The centroid becomes relative to the lowest X and Y over all boundary corners: a
            // centroid X of 5 with a minimum X of 2 becomes 3.
            CentroidX = results.CentroidX - minPoint.X;
            CentroidY = results.CentroidY - minPoint.Y;
            J = j;
            Cw = cw;
            CenterFillet = 0.0;
            EdgeFillet = 0.0;
            // Thickness stays -1 until the user enters it; with the default CenterFillet of 0, qs
            // in ConstructRealShape is then also -1.
            Thickness = -1.0;
            ShearArea1 = 0.0;
            ShearArea2 = 0.0;
        }

        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;

            try
            {
                // JToDouble, CwToDouble and CheckZs throw when J or Cw is null or a plastic
                // modulus is not positive. The catch turns that into the error text, and the
                // DB_Angle constructor is never reached.
                double j = JToDouble(J);
                double cw = CwToDouble(Cw);
                // Example: a Thickness of 0.5 and a CenterFillet of 0.25 give a qs of 0.75.
                double qs = Thickness + CenterFillet;
                CheckZs();
                mRealShape = new DB_Angle(shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j,
                        ShearArea1, ShearArea2, I2, Width, Depth, CentroidX, CentroidY, cw, PrincipalAngle,
                        Zx, Zy, Thickness, qs, CenterFillet, EdgeFillet);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            // After a failure this returns whatever mRealShape already held: null if no earlier
            // call succeeded, otherwise the shape from the last successful call.
            return mRealShape;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // ToList copies the static array, so adding J, Cw, Zx and Zy here never changes
                // mUnknowns, and a new list is built on every read. The order is the three fixed
                // names, then J, Cw, Zx and Zy as needed.
                var lst = mUnknowns.ToList();
                if (!J.HasValue) lst.Add("J");
                if (!Cw.HasValue) lst.Add("Cw");
                UnknownZ(lst, mNeededZ);
                return lst;
            }
        }

        public double CenterFillet { get; set; }

        public double EdgeFillet { get; set; }

        public double Thickness { get; set; }

        public double Area { get; set; }

        public double Ix { get; set; }

        public double Iy { get; set; }

        public double? J { get; set; }

        public double ShearArea1 { get; set; }

        public double ShearArea2 { get; set; }

        public double I2 { get; set; }

        public double Width { get; set; }

        public double Depth { get; set; }

        public double CentroidX { get; set; }

        public double CentroidY { get; set; }

        public double? Cw { get; set; }

        public double PrincipalAngle { get; set; }

        public double Zx { get; set; }

        public double Zy { get; set; }

        /// <summary>
        /// Guards the derived properties below; each one calls this and then returns the matching
        /// value from mRealShape.
        /// </summary>
        private void CheckShape()
        {
            Debugging.AssertCondition(mRealShape != null,
                "Must call ConstructRealShape before accessing derived properties");
        }

        /// <summary>
        /// Browsable(false) keeps this and the other derived values out of the editable property
        /// list, since they exist only once mRealShape is built.
        /// </summary>
        [Browsable(false)]
        public double Kdes
        {
            get
            {
                CheckShape();
                return mRealShape.Kdes;
            }
        }

        [Browsable(false)]
        public double Ixy
        {
            get
            {
                CheckShape();
                return mRealShape.Ixy;
            }
        }

        [Browsable(false)]
        public double Ip
        {
            get
            {
                CheckShape();
                return mRealShape.Ip;
            }
        }

        [Browsable(false)]
        public double SxPlus
        {
            get
            {
                CheckShape();
                return mRealShape.SxPlus;
            }
        }

        [Browsable(false)]
        public double SxMinus
        {
            get
            {
                CheckShape();
                return mRealShape.SxMinus;
            }
        }

        [Browsable(false)]
        public double SyPlus
        {
            get
            {
                CheckShape();
                return mRealShape.SyPlus;
            }
        }

        [Browsable(false)]
        public double SyMinus
        {
            get
            {
                CheckShape();
                return mRealShape.SyMinus;
            }
        }

        [Browsable(false)]
        public double? ShearCenterX
        {
            get
            {
                CheckShape();
                return mRealShape.ShearCenterX;
            }
        }

        [Browsable(false)]
        public double? ShearCenterY
        {
            get
            {
                CheckShape();
                return mRealShape.ShearCenterY;
            }
        }

        [Browsable(false)]
        public double R1
        {
            get
            {
                CheckShape();
                return mRealShape.R1;
            }
        }

        [Browsable(false)]
        public double R2
        {
            get
            {
                CheckShape();
                return mRealShape.R2;
            }
        }

        [Browsable(false)]
        public double Rx
        {
            get
            {
                CheckShape();
                return mRealShape.Rx;
            }
        }

        [Browsable(false)]
        public double Ry
        {
            get
            {
                CheckShape();
                return mRealShape.Ry;
            }
        }

        [Browsable(false)]
        public double? Ro
        {
            get
            {
                CheckShape();
                return mRealShape.Ro;
            }
        }

        [Browsable(false)]
        public double? H
        {
            get
            {
                CheckShape();
                return mRealShape.H;
            }
        }

        [Browsable(false)]
        public double I1
        {
            get
            {
                CheckShape();
                return mRealShape.I1;
            }
        }

        [Browsable(false)]
        public double S1Plus
        {
            get
            {
                CheckShape();
                return mRealShape.S1Plus;
            }
        }

        [Browsable(false)]
        public double S1Minus
        {
            get
            {
                CheckShape();
                return mRealShape.S1Minus;
            }
        }

        [Browsable(false)]
        public double S2Plus
        {
            get
            {
                CheckShape();
                return mRealShape.S2Plus;
            }
        }

        [Browsable(false)]
        public double S2Minus
        {
            get
            {
                CheckShape();
                return mRealShape.S2Minus;
            }
        }

        [Browsable(false)]
        public double Beta1
        {
            get
            {
                CheckShape();
                return mRealShape.Beta1;
            }
        }

        /// <summary>
        /// Like the values above, this is read from mRealShape and depends on an earlier successful
        /// ConstructRealShape.
        /// </summary>
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter
        {
            get
            {
                CheckShape();
                return mRealShape.PrincipalShearCenter;
            }
        }
    }
}
