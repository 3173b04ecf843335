/*
 * Collects the properties of a Z section so it can be stored in the shape database. The area,
 * inertias, I2, depth, principal angle and plastic moduli come from the computed SimpleProperties;
 * J and Cw may be missing; and the single thickness, the fillets and the flange width must be
 * supplied by the caller. ConstructRealShape computes a center web depth and creates a DB_Zee.
 * Values such as width, centroid and section moduli are then read back from that built shape. One
 * backing field serves as thickness, flange thickness and web thickness, so these three always
 * match.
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
    public class ZeeBuilder : BaseBuilder, IRolledZee
    {
        /// <summary>
        /// Single thickness shared by web and flange. Thickness writes it, and FlangeThickness and
        /// WebThickness only read it.
        /// </summary>
        private double mThickness;
        private DB.DB_Zee mRealShape;
        /// <summary>
        /// Passed by ref to GetZ for both Zx and Zy in the constructor, then used by UnknownZ.
        /// </summary>
        private readonly bool mNeededZ;
        /// <summary>
        /// Shared list filled by the static constructor. The getter copies it with ToList, so the
        /// array is never modified.
        /// </summary>
        private static string[] mUnknowns;

        public ZeeBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw) :
            base(defaultMaterial)
        {
            mRealShape = null;
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            J = j;
            // Unlike the tee, I2 and PrincipalAngle are inputs taken from the computed results
            // rather than values read back from the built shape.
            I2 = results.I2;
            Depth = results.Depth;
            Cw = cw;
            PrincipalAngle = results.PrincipalAngle;
            // Both calls share one flag, so its final value reflects the Zx call followed by the
            // Zy call.
            Zx = GetZ(results.Zx, ref mNeededZ);
            Zy = GetZ(results.Zy, ref mNeededZ);

            CenterFillet = 0;
            EdgeFillet = 0;
            // The Units attribute on Thickness marks it as a positive value, so this starting 0
            // lies outside that range until the caller sets it.
            mThickness = 0;
            
            // FlangeWidth starts at -1 and the fillets at 0. All four detail values appear in
            // mUnknowns.
            FlangeWidth = -1;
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

                // Runs inside the try, so if it throws, the failure is reported through error and
                // mRealShape keeps its previous value.
                CheckZs();

                // For example, a thickness of 0.1 and a center fillet of 0.2 give a center web
                // depth of 0.3.
                double centerWebDepth = Thickness + CenterFillet;

                // No width is passed. Width is instead read back from the built DB_Zee, and the
                // positional arguments must match that constructor's order.
                mRealShape = new DB.DB_Zee(shapeName, true, database, category, DefaultMaterial,
                    Area,
                    Ix,
                    Iy,
                    j,
                    ShearArea1,
                    ShearArea2,
                    I2,
                    Depth,
                    cw,
                    PrincipalAngle,
                    Zx,
                    Zy,
                    Thickness,
                    centerWebDepth,
                    FlangeWidth,
                    CenterFillet,
                    EdgeFillet);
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
                // For example, with both J and Cw null, the list holds six names before UnknownZ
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

        public double CenterFillet { get; set; }

        public double EdgeFillet { get; set; }

        /// <summary>
        /// Reads mThickness directly without CheckShape, so this value is available before
        /// ConstructRealShape.
        /// </summary>
        [Browsable(false)]
        public double FlangeThickness { get { return mThickness; } }

        [Browsable(false)]
        public double WebThickness { get { return mThickness; } }

        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Thickness of the web and flange, length units.")]
        [Category("Dimensions")]
        [DisplayName("Thickness")]
        public double Thickness { get { return mThickness; } set { mThickness = value; } }

        public double FlangeWidth { get; set; }

        public double Area { get; set; }
        public double Ix { get; set; }
        public double Iy { get; set; }

        public double? J { get; set; }

        public double ShearArea1 { get; set; }

        public double ShearArea2 { get; set; }
        public double I2 { get; set; }
        public double Depth { get; set; }

        public double? Cw { get; set; }
        public double PrincipalAngle { get; set; }
        public double Zx { get; set; }
        public double Zy { get; set; }

        private void CheckShape()
        {
            // Guards the pass-through getters below, which all read mRealShape.
            Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        [Browsable(false)]
        public double Kdes { get { CheckShape(); return mRealShape.Kdes; } }
        /// <summary>
        /// Width is computed by DB_Zee, so it reflects the inputs at the last successful build, not
        /// later edits.
        /// </summary>
        [Browsable(false)]
        public double Width { get { CheckShape(); return mRealShape.Width; } }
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
        public double CentroidY { get { CheckShape(); return mRealShape.CentroidY; } }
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
        public IPoint3D PrincipalShearCenter { get { CheckShape(); return mRealShape.PrincipalShearCenter; } }

        /// <summary>
        /// Runs once before first use and lists the four detail dimensions that are always reported
        /// as unknown.
        /// </summary>
        static ZeeBuilder()
        {
            mUnknowns = new string[] { "CenterFillet", "EdgeFillet", "Thickness", "FlangeWidth" };
        }
    }
}
