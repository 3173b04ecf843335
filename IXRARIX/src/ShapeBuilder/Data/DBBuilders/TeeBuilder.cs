/*
 * Collects the properties of a tee section so it can be stored in the shape database. The area,
 * inertias, width, depth, plastic moduli and centroid come from the computed SimpleProperties; J
 * and Cw may be missing; and the flange and web thicknesses and fillets must be supplied by the
 * caller. ConstructRealShape derives an average flange thickness and a center web depth, then
 * creates a DB_Tee. The remaining IRolledTee values, such as section moduli, radii, shear center
 * and principal properties, are read straight from that built shape, so they are only meaningful
 * after a successful ConstructRealShape. UnknownProperties always lists the seven detail
 * dimensions, adds J and Cw when they are null, and lets UnknownZ add entries based on mNeededZ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using DB = IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class TeeBuilder : BaseBuilder, IRolledTee
    {
        /// <summary>
        /// Stays null until ConstructRealShape succeeds. Every derived getter reads from it.
        /// </summary>
        private DB.DB_Tee mRealShape;
        /// <summary>
        /// Set only through the two GetZ calls in the constructor; a readonly field can be passed
        /// by ref only there. It is later handed to UnknownZ.
        /// </summary>
        private readonly bool mNeededZ;
        /// <summary>
        /// Shared by all instances and filled once by the static constructor. The getter copies it
        /// before adding entries, so the array itself is never changed.
        /// </summary>
        private static string[] mUnknowns;

        public TeeBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw, IPoint3D minPoint) :
            base(defaultMaterial)
        {
            mRealShape = null;
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            J = j;
            Width = results.Width;
            Depth = results.Depth;
            Cw = cw;
            // Both calls write to the same flag, so its final value reflects the Zx call followed
            // by the Zy call.
            Zx = GetZ(results.Zx, ref mNeededZ);
            Zy = GetZ(results.Zy, ref mNeededZ);
            // Makes the centroid relative to minPoint.Y. For example, a computed CentroidY of 5
            // with minPoint.Y of 2 stores 3.
            CentroidY = results.CentroidY - minPoint.Y;
            // The thicknesses start at -1 and the fillets at 0. All seven are in mUnknowns, so the
            // caller is expected to replace them before construction.
            FlangeCenterThickness = -1;
            FlangeEdgeThickness = -1;
            TopWebThickness = -1;
            BottomWebThickness = -1;
            CenterFillet = 0;
            FlangeFillet = 0;
            WebFillet = 0;
            ShearArea1 = 0;
            ShearArea2 = 0;
        }

        public override DB.DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                double j = JToDouble(J);
                double cw = CwToDouble(Cw);
                // For example, a center thickness of 0.6 and an edge thickness of 0.4 give an
                // average of 0.5. With the -1 defaults still in place, the average would be -1.
                double flangeAverageThickness = (FlangeCenterThickness + FlangeEdgeThickness) / 2.0;
                //Use the average since this is TEE and not TS (has tapered inner flanges)
                double centerWebDepth = FlangeCenterThickness + CenterFillet;

                // Runs inside the try, so if it throws, its message is reported through error like
                // any other construction failure.
                CheckZs();

                // Arguments are positional and must follow the DB_Tee constructor's order. The two
                // derived values go before the raw flange thicknesses.
                mRealShape = new DB.DB_Tee(shapeName, true, database, category, DefaultMaterial,
                    Area,
                    Ix,
                    Iy,
                    j,
                    ShearArea1,
                    ShearArea2,
                    Width,
                    Depth,
                    CentroidY,
                    cw,
                    Zx,
                    Zy,
                    centerWebDepth,
                    flangeAverageThickness,
                    FlangeCenterThickness,
                    FlangeEdgeThickness,
                    TopWebThickness,
                    BottomWebThickness,
                    CenterFillet,
                    FlangeFillet,
                    WebFillet);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return mRealShape;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // For example, with J null and Cw set, the list holds eight names before UnknownZ
                // adds any Z entries.
                List<string> unknowns = mUnknowns.ToList();
                if (J == null)
                {
                    unknowns.Add("J");
                }
                if (Cw == null)
                {
                    unknowns.Add("Cw");
                }
                UnknownZ(unknowns, mNeededZ);
                return unknowns;
            }
        }

        public double FlangeCenterThickness { get; set; }

        public double FlangeEdgeThickness { get; set; }

        public double TopWebThickness { get; set; }

        public double BottomWebThickness { get; set; }

        public double CenterFillet { get; set; }

        public double FlangeFillet { get; set; }

        public double WebFillet { get; set; }

        public double Area { get; set; }
        public double Ix { get; set; }
        public double Iy { get; set; }

        public double? J { get; set; }

        public double ShearArea1 { get; set; }

        public double ShearArea2 { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public double CentroidY { get; set; }

        public double? Cw { get; set; }
        public double Zx { get; set; }
        public double Zy { get; set; }

        private void CheckShape()
        {
            // Guards every derived getter below: they all read mRealShape, which only
            // ConstructRealShape assigns.
            Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        /// <summary>
        /// These pass-through values are fixed at the last successful build. Editing input
        /// properties such as Width afterwards does not change them until ConstructRealShape is
        /// called again.
        /// </summary>
        [Browsable(false)]
        public double FlangeThickness { get { CheckShape(); return mRealShape.FlangeThickness; } }

        [Browsable(false)]
        public double WebThickness { get { CheckShape(); return mRealShape.WebThickness; } }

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
        [Browsable(false)]
        public double CentroidX { get { CheckShape(); return mRealShape.CentroidX; } }
        [Browsable(false)]
        public double I1 { get { CheckShape(); return mRealShape.I1; } }
        [Browsable(false)]
        public double I2 { get { CheckShape(); return mRealShape.I2; } }
        [Browsable(false)]
        public double S1Plus { get { CheckShape(); return mRealShape.S1Plus; } }
        [Browsable(false)]
        public double S1Minus { get { CheckShape(); return mRealShape.S1Minus; } }
        [Browsable(false)]
        public double S2Plus { get { CheckShape(); return mRealShape.S2Plus; } }
        [Browsable(false)]
        public double S2Minus { get { CheckShape(); return mRealShape.S2Minus; } }
        [Browsable(false)]
        public double PrincipalAngle { get { CheckShape(); return mRealShape.PrincipalAngle; } }
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter { get { CheckShape(); return mRealShape.PrincipalShearCenter; } }


        /// <summary>
        /// Runs once before the type is first used and fills the shared list of always-unknown
        /// detail dimensions.
        /// </summary>
        static TeeBuilder()
        {
            mUnknowns = new string[] {"FlangeCenterThickness", "FlangeEdgeThickness",
                "TopWebThickness", "BottomWebThickness", "CenterFillet", "FlangeFillet", "WebFillet" };
        }
    }
}
