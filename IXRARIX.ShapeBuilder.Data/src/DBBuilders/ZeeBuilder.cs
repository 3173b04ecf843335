/*
 * Holds zee section properties that were computed or entered and turns them into a database zee
 * shape. The constructor copies the computed section results and the supplied J and Cw, and leaves
 * the dimension inputs at placeholder values for the user to fill in. UnknownProperties tells
 * callers which inputs still need values. ConstructRealShape packs every input into a DB_Zee and
 * keeps it, and the hidden derived properties read from that stored shape. ConstructRealShape must
 * therefore succeed before any derived property is read, and derived values stay those of the last
 * successful build until it runs again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    /// <summary>
    /// A ZeeBuilder is an IXRARIX.Data.Shapes.IZee built from computed section properties.  It is not all that much different than 
    /// a Zee (its still a series of Property interfaces), but is designed to let the user 
    /// define a zee with essentially arbitrary numbers.
    /// </summary>
    public class ZeeBuilder : BaseBuilder, IRolledZee
    {
        /// <summary>
        /// J and Cw arrive separately as nullable values so that a missing one can be listed in
        /// UnknownProperties. Zx and Zy pass through the base class's GetZ, which receives mNeededZ
        /// by reference in both calls, so the flag left after the second call is the one UnknownZ
        /// later reads.
        /// </summary>
        public ZeeBuilder(Core.ShapeCalculator.SimpleProperties results, string defaultMaterial, double? j, double? cw)
            : base(defaultMaterial)
        {
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            J = j;
            I2 = results.I2;
            Depth = results.Depth;
            Cw = cw;
            PrincipalAngle = results.PrincipalAngle;
            Zx = GetZ(results.Zx, ref mNeededZ);
            Zy = GetZ(results.Zy, ref mNeededZ);
            // The dimension inputs start at zero and FlangeWidth starts at -1; none of them comes
            // from the results, and their names stay in mUnknowns whatever is later assigned.
            CenterFillet = 0;
            EdgeFillet = 0;
            mThickness = 0;
            FlangeWidth = -1;
            ShearArea1 = 0;
            ShearArea2 = 0;
        }

        /// <summary>
        /// Converts J and Cw with the base helpers, checks the Z values, and builds a DB_Zee from
        /// the current property values in the argument order DB_Zee expects. Any exception is
        /// caught and its message goes into error instead of propagating. In that case mRealShape
        /// is not replaced, so the return is null if no build has succeeded yet, or else the shape
        /// from the last successful build.
        /// </summary>
        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                double j = JToDouble(J);
                double cw = CwToDouble(Cw);
                // The value passed after Thickness is the thickness plus the center fillet; for
                // example, Thickness 0.25 and CenterFillet 0.125 give 0.375.
                double ftthick = Thickness + CenterFillet;
                CheckZs();
                mRealShape = new DB_Zee(
                    shapeName, true, database, category, DefaultMaterial, 
                    Area, Ix, Iy, j, ShearArea1, ShearArea2, I2, Depth, cw,
                    PrincipalAngle, Zx, Zy, Thickness, ftthick, FlangeWidth,
                    CenterFillet, EdgeFillet
                    );
            }
            catch (Exception e)
            {
                error = e.Message;
            }

            return mRealShape;
        }

        #region properties
        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // ToList copies the static mUnknowns array, so adding J, Cw or Z names here never
                // changes the array shared by other instances.
                var unknowns = mUnknowns.ToList();
                if (!J.HasValue)
                    unknowns.Add("J");
                if (!Cw.HasValue)
                    unknowns.Add("Cw");

                // The same list goes to UnknownZ together with the flag that GetZ left in mNeededZ
                // during construction.
                UnknownZ(unknowns, mNeededZ);

                return unknowns;
            }
        }

        

        public double CenterFillet { get; set; }

        public double EdgeFillet { get; set; }

        /// <summary>
        /// Flange and web share the single mThickness field, so FlangeThickness and WebThickness
        /// always equal Thickness. Both are hidden from property grids by Browsable(false), which
        /// leaves only Thickness editable there.
        /// </summary>
        [Browsable(false)]
        public double FlangeThickness { get { return mThickness; } }

        [Browsable(false)]
        public double WebThickness { get { return mThickness; } }

        [Description("Thickness of the web and flange, length units.")]
        [Core.Utility.Reflection.Units(Core.Units.ETUnit.Dimension)]
        [DisplayName("Thickness")]
        [Category("Dimensions")]
        public double Thickness
        {
            get { return mThickness; }
            set { mThickness = value; }
        }

        /// <summary>
        /// FlangeWidth starts at -1 from the constructor; Width below is instead read back from the
        /// built shape.
        /// </summary>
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
        #endregion
        #region derived
        /// <summary>
        /// Every derived getter below calls this first, because mRealShape stays null until
        /// ConstructRealShape has completed at least once.
        /// </summary>
        private void CheckShape()
        {
            Core.Utility.Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        /// <summary>
        /// Like the other derived properties, Kdes forwards to the stored DB_Zee. Changing
        /// Thickness, Depth or any other input afterwards has no effect here until
        /// ConstructRealShape is called again.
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
        public double Width
        {
            get
            {
                CheckShape();
                return mRealShape.Width;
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
        public double CentroidX
        {
            get
            {
                CheckShape();
                return mRealShape.CentroidX;
            }
        }

        [Browsable(false)]
        public double CentroidY
        {
            get
            {
                CheckShape();
                return mRealShape.CentroidY;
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

        /// <summary>
        /// Defines the principal shear center.
        /// </summary>
        [Browsable(false)]
        public Core.Interfaces.IPoint3D PrincipalShearCenter
        {
            get
            {
                CheckShape();
                return mRealShape.PrincipalShearCenter;
            }
        }
        #endregion

        /// <summary>
        /// Set only through the ref arguments to GetZ in the constructor, and read by
        /// UnknownProperties.
        /// </summary>
        private readonly bool mNeededZ;
        private DB_Zee mRealShape = null;
        private double mThickness;

        /// <summary>
        /// Static and shared across instances. UnknownProperties always reports these four
        /// dimension names as unknown, even after values are assigned.
        /// </summary>
        private static string[] mUnknowns = new string[] {"CenterFillet", "EdgeFillet", "Thickness", "FlangeWidth"};
    }

}
