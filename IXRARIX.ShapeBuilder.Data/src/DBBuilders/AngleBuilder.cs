/*
 * Turns section properties from the shape analysis into an editable angle and then into a database
 * angle shape. The constructor copies the computed values and marks Zx/Zy as missing when the
 * analysis gave none. The user then fills in what UnknownProperties lists, such as fillets and
 * thickness, before ConstructRealShape builds the DB_Angle. The derived properties, Kdes through
 * PrincipalShearCenter, only read from that built shape, so they work only after a successful
 * ConstructRealShape call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using IXRARIX.Core.Geometry;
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
        /// Copies the analysis results once. J and Cw stay null when no advanced analysis ran, and
        /// UnknownProperties then reports them as required.
        /// </summary>
        public AngleBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw, IPoint3D minPoint) : base (defaultMaterial)
        {
            // This is in the constructor doesn't need to be set later
            // Shouldn't change based on what the user does
            mRealShape = null;
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            I2 = results.I2;
            Width = results.Width;
            Depth = results.Depth;
            PrincipalAngle = results.PrincipalAngle;
            // GetZ returns -1 for a missing modulus and sets mNeededZ, so if either Zx or Zy is
            // null the flag ends up true.
            Zx = GetZ(results.Zx, ref mNeededZ);
            Zy = GetZ(results.Zy, ref mNeededZ);
            // The centroid is re-expressed from the lower-left corner of the boundary bounding
            // box; an analysis centroid X of 5.2 with a minimum boundary X of 2.0 gives CentroidX
            // 3.2.
            CentroidX = results.CentroidX - minPoint.X;
            CentroidY = results.CentroidY - minPoint.Y;
            J = j;
            Cw = cw;
            CenterFillet = 0.0;
            EdgeFillet = 0.0;
            // -1 marks thickness as not yet entered; Thickness is always in the unknown list, so
            // the user is asked for it.
            Thickness = -1.0;
            ShearArea1 = 0.0;
            ShearArea2 = 0.0;
        }

        /// <summary>
        /// Builds the DB_Angle from the current values. Any exception, including an unset J or Cw
        /// or a non-positive plastic modulus, becomes the error text instead of propagating.
        /// </summary>
        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                double j = JToDouble(J);
                double cw = CwToDouble(Cw);
                // Radius is thickness plus centre fillet, e.g. 0.5 + 0.375 = 0.875; with the
                // constructor defaults it is -1 + 0 = -1.
                double radius = Thickness + CenterFillet; 
                CheckZs();
                mRealShape = new DB_Angle(shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j, ShearArea1,
                    ShearArea2, I2, Width, Depth, CentroidX, CentroidY, cw, PrincipalAngle, Zx, Zy, Thickness, radius,
                    CenterFillet, EdgeFillet);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            // On failure this returns the shape from an earlier successful call, or null if there
            // was none.
            return mRealShape;
        }

        // IRolledAngle
        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // A new list is built on each call from the fixed fillet and thickness names; J,
                // Cw, Zx and Zy are added while missing. BaseBuilder.Category uses it to label
                // required fields.
                List<string> props = mUnknowns.ToList();
                if (!J.HasValue) { props.Add(nameof(J)); }
                if (!Cw.HasValue) { props.Add(nameof(Cw)); }
                UnknownZ(props, mNeededZ);
                return props;
            }
        }
        private static string[] mUnknowns = { nameof(CenterFillet), nameof(EdgeFillet), nameof(Thickness) };

        public double CenterFillet { get; set; }
        public double EdgeFillet { get; set; }
        public double Thickness { get; set; }

        // IAngle
        public double Area { get; set; }
        public double Ix { get; set; }
        public double Iy { get; set; }
        public double? J { get; set; }
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }

        // ICrossSectionProperties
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
        /// Guards the pass-through properties below, which all read mRealShape.
        /// </summary>
        private void CheckShape()
        {
            Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        [Browsable(false)]
        public double Kdes { get { CheckShape(); return mRealShape.Kdes; } }
        [Browsable(false)]
        public double Ixy { get { CheckShape(); return mRealShape.Ixy; } }
        [Browsable(false)]
        public double Ip { get { CheckShape(); return mRealShape.Ip; } }
        [Browsable(false)]
        public double SxPlus { get { CheckShape(); return mRealShape.SxPlus; } }
        [Browsable(false)]
        public double SxMinus { get { CheckShape(); return mRealShape.SxMinus; } }
        [Browsable(false)]
        public double SyPlus { get { CheckShape(); return mRealShape.SyPlus; } }
        [Browsable(false)]
        public double SyMinus { get { CheckShape(); return mRealShape.SyMinus; } }
        [Browsable(false)]
        public double? ShearCenterX { get { CheckShape(); return mRealShape.ShearCenterX; } }
        [Browsable(false)]
        public double? ShearCenterY { get { CheckShape(); return mRealShape.ShearCenterY; } }
        [Browsable(false)]
        public double R1 { get { CheckShape(); return mRealShape.R1; } }
        [Browsable(false)]
        public double R2 { get { CheckShape(); return mRealShape.R2; } }
        [Browsable(false)]
        public double Rx { get { CheckShape(); return mRealShape.Rx; } }
        [Browsable(false)]
        public double Ry { get { CheckShape(); return mRealShape.Ry; } }
        [Browsable(false)]
        public double? Ro { get { CheckShape(); return mRealShape.Ro; } }
        [Browsable(false)]
        public double? H { get { CheckShape(); return mRealShape.H; } }

        // IAnalysisBlob
        [Browsable(false)]
        public double I1 { get { CheckShape(); return mRealShape.I1; } }
        [Browsable(false)]
        public double S1Plus { get { CheckShape(); return mRealShape.S1Plus; } }
        [Browsable(false)]
        public double S1Minus { get { CheckShape(); return mRealShape.S1Minus; } }
        [Browsable(false)]
        public double S2Plus { get { CheckShape(); return mRealShape.S2Plus; } }
        [Browsable(false)]
        public double S2Minus { get { CheckShape(); return mRealShape.S2Minus; } }
        [Browsable(false)]
        public double Beta1 { get { CheckShape(); return mRealShape.Beta1; } }
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter { get { CheckShape(); return mRealShape.PrincipalShearCenter; } }

        private DB_Angle mRealShape;
        /// <summary>
        /// Set through GetZ's ref parameter in the constructor and never changed afterwards, so Zx
        /// and Zy stay listed as unknown even after the user enters them.
        /// </summary>
        private readonly bool mNeededZ;
    }
}
