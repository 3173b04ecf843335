/*
 * Collects the section properties of a rolled I-shape and builds a DB_IShape from them. The
 * constructor copies area, inertias, width and depth from a SimpleProperties result, takes J and
 * Cw from the caller, runs the result's Zx and Zy through GetZ, and fills the flange, fillet and
 * web dimensions with placeholders. UnknownProperties and OptionalProperties tell the caller which
 * names still need values and which may stay blank. ConstructRealShape combines the current values
 * into a DB_IShape. The derived getters read from the last shape built, so they only work after a
 * successful call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class IShapeBuilder : BaseBuilder,
        IRolledIShape
    {
        #region Interface: IRolledIShape

        /// <summary>
        /// Thickness of the flange at the web. Together with FlangeEdgeThickness it gives the
        /// average flange thickness passed as wfAverage, and together with CenterFillet it gives
        /// the wfTransition value.
        /// </summary>
        public double FlangeCenterThickness { get; set; }
        public double FlangeEdgeThickness { get; set; }
        public double CenterFillet { get; set; }
        public double EdgeFillet { get; set; }
        public double WebThickness { get; set; }
        /// <summary>
        /// Wno and SwMax stay null from the constructor and are listed in OptionalProperties, so a
        /// shape can be built without them.
        /// </summary>
        public double? Wno { get; set; }
        public double? SwMax { get; set; }

        #endregion

        #region Interface: IBeamProperties

        /// <summary>
        /// These are settable inputs copied from the SimpleProperties result. ConstructRealShape
        /// passes them straight into DB_IShape, unlike the derived section below, which reads
        /// values back from it.
        /// </summary>
        public double Area { get; set; }
        public double Ix { get; set; }
        public double Iy { get; set; }
        /// <summary>
        /// A null J or Cw is listed in UnknownProperties and goes through JToDouble or CwToDouble
        /// before construction.
        /// </summary>
        public double? J { get; set; }
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public double? Cw { get; set; }
        public double Zx { get; set; }
        public double Zy { get; set; }

        #endregion

        /// <summary>
        /// Set by the two GetZ calls in the constructor and fixed afterwards, because the field is
        /// readonly. UnknownProperties passes it to UnknownZ to decide whether Zx and Zy are
        /// reported.
        /// </summary>
        private readonly bool mNeededZ;
        /// <summary>
        /// Null until ConstructRealShape succeeds. After that it holds the last successfully built
        /// shape, which every derived getter reads.
        /// </summary>
        private DB_IShape mRealShape;

        public IShapeBuilder(
            SimpleProperties results,
            string defaultMaterial,
            double? j,
            double? cw) : base(defaultMaterial)
        {
            mRealShape = null;
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            J = j;
            Width = results.Width;
            Depth = results.Depth;
            Cw = cw;
            // Both calls pass the same flag by ref, so the Zy call receives whatever the Zx call
            // left in it.
            Zx = GetZ(results.Zx, ref mNeededZ);
            Zy = GetZ(results.Zy, ref mNeededZ);
            // The thicknesses start at -1.0 and the fillets at 0.0. All five names are reported by
            // UnknownProperties whatever values they hold.
            FlangeCenterThickness = -1.0;
            FlangeEdgeThickness = -1.0;
            CenterFillet = 0.0; // default to square
            EdgeFillet = 0.0;  // default to square
            WebThickness = -1.0;
            ShearArea1 = 0.0;
            ShearArea2 = 0.0;
            Wno = null;
            SwMax = null;
        }

        /// <summary>
        /// Builds the DB_IShape from the current property values. An exception from the
        /// conversions, from CheckZs or from the DB_IShape constructor is caught, and its message
        /// is returned through error instead of propagating.
        /// </summary>
        public override DB_Base ConstructRealShape(
            string shapeName,
            string category,
            string database,
            out string error)
        {
            error = null;
            try
            {
                double j = JToDouble(J);
                double cw = CwToDouble(Cw);
                // Example: a FlangeCenterThickness of 0.6 and a CenterFillet of 0.2 give wf = 0.8,
                // which is passed as wfTransition.
                double wf = FlangeCenterThickness + CenterFillet;
                // Example: a center thickness of 0.6 and an edge thickness of 0.4 give tf = (0.6 +
                // 0.4) / 2 = 0.5, passed as wfAverage. If both are left at -1.0 and CenterFillet
                // at 0.0, both tf and wf come out as -1.0.
                double tf = (FlangeCenterThickness + FlangeEdgeThickness) / 2.0;
                // These three steps run before the constructor call, so a failure in any of them
                // leaves mRealShape untouched.
                CheckZs();
                mRealShape = new DB_IShape(
                    shapeName,
                    isBuilderShape: true,
                    database: database,
                    category: category,
                    material: base.DefaultMaterial,
                    area: Area,
                    ix: Ix,
                    iy: Iy,
                    j: j,
                    shearArea1: ShearArea1,
                    shearArea2: ShearArea2,
                    width: Width,
                    depth: Depth,
                    cw: cw,
                    wfAverage: tf,
                    tw: WebThickness,
                    zx: Zx,
                    zy: Zy,
                    wfTransition: wf,
                    wno: Wno,
                    swMax: SwMax,
                    tfCenter: FlangeCenterThickness,
                    tfEdge: FlangeEdgeThickness,
                    centerFillet: CenterFillet,
                    edgeFillet: EdgeFillet);
            }
            catch (Exception ex)
            {
                // mRealShape keeps its earlier value. The return below gives null if no shape was
                // ever built, or the previously built shape if an earlier call succeeded.
                error = ex.Message;
            }
            return mRealShape;
        }

        /// <summary>
        /// Static and shared by all instances. UnknownProperties always copies all five names from
        /// it.
        /// </summary>
        private static string[] mUnknowns = new string[5]
        {
            "FlangeCenterThickness",
            "FlangeEdgeThickness",
            "CenterFillet",
            "EdgeFillet",
            "WebThickness",
        };

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // Copies the array into a new list on each call, so adding J, Cw and the Z names
                // never changes the shared static array.
                List<string> ret = mUnknowns.ToList();
                if (!J.HasValue)
                {
                    ret.Add("J");
                }
                if (!Cw.HasValue)
                {
                    ret.Add("Cw");
                }
                // Zx, Zy are only required if
                // the shape has a non-valid plastic modulus
                UnknownZ(ret, mNeededZ);
                return ret;
            }
        }

        /// <summary>
        /// These are appended after whatever the base class lists as optional.
        /// </summary>
        private static string[] mOptionalProperties = new string[2]
        {
            "Wno",
            "SwMax",
        };

        [Browsable(false)]
        public override IEnumerable<string> OptionalProperties
        {
            get
            {
                List<string> ret = base.OptionalProperties.ToList();
                ret.AddRange(mOptionalProperties);
                return ret;
            }
        }

        #region Derived Properties

        /// <summary>
        /// Every derived getter calls this first. It asserts that ConstructRealShape has produced a
        /// shape.
        /// </summary>
        private void CheckShape()
        {
            Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        /// <summary>
        /// The derived getters are hidden from property browsing. They return values computed by
        /// the built DB_IShape, so they reflect the inputs of the last successful build, not any
        /// setter changes made since.
        /// </summary>
        [Browsable(false)]
        public double FlangeThickness
        {
            get { CheckShape(); return mRealShape.FlangeThickness; }
        }

        [Browsable(false)]
        public double Kdes
        {
            get { CheckShape(); return mRealShape.Kdes; }
        }

        [Browsable(false)]
        public double Ixy 
        { 
            get { CheckShape(); return mRealShape.Ixy; }
        }
        [Browsable(false)]
        public double Ip 
        { 
            get { CheckShape(); return mRealShape.Ip; }
        }
        [Browsable(false)]
        public double SxPlus 	
        { 
            get { CheckShape(); return mRealShape.SxPlus; }
        }
        [Browsable(false)]
        public double SxMinus 	
        { 
            get { CheckShape(); return mRealShape.SxMinus; }
        }
        [Browsable(false)]
        public double SyPlus 	
        { 
            get { CheckShape(); return mRealShape.SyPlus; }
        }
        [Browsable(false)]
        public double SyMinus 
        { 
            get { CheckShape(); return mRealShape.SyMinus; }
        }
        /// <summary>
        /// The nullable values here, and Ro and H below, are passed through exactly as DB_IShape
        /// gives them.
        /// </summary>
        [Browsable(false)] 
        public double? ShearCenterX 
        { 
            get { CheckShape(); return mRealShape.ShearCenterX; }
        }
        [Browsable(false)]  
        public double? ShearCenterY 
        { 
            get { CheckShape(); return mRealShape.ShearCenterY; }
        }
        [Browsable(false)]
        public double R1 
        { 
            get { CheckShape(); return mRealShape.R1; }
        }
        [Browsable(false)]
        public double R2 
        { 
            get { CheckShape(); return mRealShape.R2; }
        }
        [Browsable(false)]
        public double Rx 
        { 
            get { CheckShape(); return mRealShape.Rx; }
        }
        [Browsable(false)]
        public double Ry 
        { 
            get { CheckShape(); return mRealShape.Ry; }
        }
        [Browsable(false)]
        public double? Ro 
        { 
            get { CheckShape(); return mRealShape.Ro; }
        }
        [Browsable(false)]
        public double? H 
        { 
            get { CheckShape(); return mRealShape.H; }
        }
        [Browsable(false)]
        public double CentroidX 
        { 
            get { CheckShape(); return mRealShape.CentroidX; }
        }
        [Browsable(false)]
        public double CentroidY 
        { 
            get { CheckShape(); return mRealShape.CentroidY; }
        }
        [Browsable(false)]
        public double I1 
        { 
            get { CheckShape(); return mRealShape.I1; }
        }
        [Browsable(false)]
        public double I2 
        { 
            get { CheckShape(); return mRealShape.I2; }
        }
        [Browsable(false)]
        public double S1Plus 
        { 
            get { CheckShape(); return mRealShape.S1Plus; }
        }
        [Browsable(false)]
        public double S1Minus 
        { 
            get { CheckShape(); return mRealShape.S1Minus; }
        }
        [Browsable(false)]
        public double S2Plus 
        { 
            get { CheckShape(); return mRealShape.S2Plus; }
        }
        [Browsable(false)]
        public double S2Minus 
        { 
            get { CheckShape(); return mRealShape.S2Minus; }
        }
        [Browsable(false)]
        public double PrincipalAngle 
        { 
            get { CheckShape(); return mRealShape.PrincipalAngle; }
        }
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter 
        { 
            get { CheckShape(); return mRealShape.PrincipalShearCenter; }
        }

        #endregion
    }
}
