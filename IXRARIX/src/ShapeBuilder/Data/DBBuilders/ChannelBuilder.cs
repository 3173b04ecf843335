/*
 * Builds a rolled channel database shape from calculated section properties, holding values the
 * calculation cannot recover as placeholders that must be filled in. The constructor copies area,
 * inertias, width, depth and plastic moduli, stores the centroid relative to minPoint.X and the
 * shear centre relative to the raw centroid, and marks flange, web and fillet sizes as unknown.
 * ConstructRealShape validates J, Cw, ShearCenterX and the Z values, derives the shear-centre
 * offset and centroid Y from the flange inputs, and creates a DB_Channel kept in mRealShape. The
 * non-editable properties further down read from that DB_Channel, so they are valid only after a
 * successful ConstructRealShape.
 */
using IXRARIX.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    using System.ComponentModel;
    using IXRARIX.Core.ShapeCalculator;
    using IXRARIX.Core.Utility;
    using IXRARIX.Data.Shapes;
    using IXRARIX.Data.Shapes.Database;

    public class ChannelBuilder : BaseBuilder, IRolledChannel
    {
        /// <summary>
        /// Set only by a successful ConstructRealShape; every derived getter below reads through it
        /// after CheckShape.
        /// </summary>
        DB_Channel mRealShape;

        /// <summary>
        /// Passed by ref to GetZ for both Zx and Zy in the constructor, the only place a readonly
        /// field can be written, and later handed to UnknownZ when listing unknown properties.
        /// </summary>
        readonly bool mNeededZ;

        public ChannelBuilder(
            SimpleProperties results, string defaultMaterial,
            double? j, double? cw, double? scx, IPoint3D minPoint
            ) : base(defaultMaterial)
        {
            this.mRealShape = null;

            this.Area = results.Area;
            this.Ix = results.Ix;
            this.Iy = results.Iy;
            this.Width = results.Width;
            this.Depth = results.Depth;
            // Both GetZ calls share the same mNeededZ field, so its final value depends on how
            // GetZ treats Zx and then Zy.
            this.Zx = GetZ(results.Zx, ref mNeededZ);
            this.Zy = GetZ(results.Zy, ref mNeededZ);
            // The centroid is measured from the minimum x of the shape: a results centroid of 3.0
            // with minPoint.X of 1.0 gives CentroidX 2.0.
            this.CentroidX = results.CentroidX - minPoint.X; //We'll keep whatever centroid we were passed
            this.FlangeCenterThickness = -1.0; //Unknown -- this is the RIGHT edge of the flange, so we're using "edge" thickness
            this.FlangeEdgeThickness = -1.0; //Unknown
            // Fillets default to 0.0 rather than -1.0 but are still listed in mUnknowns.
            this.CenterFillet = 0.0;
            this.EdgeFillet = 0.0;
            this.WebThickness = -1.0; //Unknown -- this is the LEFT edge of the flange, so we're using "center" thickness

            // ShearCenterX stays null when no scx is given; otherwise it is scx minus the
            // unshifted results centroid, so scx 5.0 and centroid 3.0 give 2.0, unlike CentroidX,
            // which is taken from minPoint.X.
            double? scx2 = null;
            {
                if (scx != null) //Only bother computing if we have a value to compare it to
                {
                    scx2 = scx;
                    var centroidX = results.CentroidX;
                    scx2 = scx2 - centroidX;
                }
            }
            this.ShearCenterX = scx2;

            this.J = j;
            this.Cw = cw;
            this.ShearArea1 = 0.0; //Unknown
            this.ShearArea2 = 0.0; //Unknown

            // Wno and SwMax start null; OptionalProperties lists them so they may stay unset.
            this.Wno = null;
            this.SwMax = null;
        }

        /// <summary>
        /// These five names are always reported by UnknownProperties, even after their properties
        /// have been given values.
        /// </summary>
        static string[] mUnknowns = { "FlangeCenterThickness", "FlangeEdgeThickness", "CenterFillet", "EdgeFillet", "WebThickness" };

        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                var j = JToDouble(this.J); //DB_Channel requires a value
                var cw = CwToDouble(this.Cw); //DB_Channel requires a value

                // Checks run in the order J, Cw, ShearCenterX, then CheckZs; if one throws, its
                // message becomes error and no DB_Channel is made.
                if (ShearCenterX == null)
                    throw new IXRARIXException("ShearCenterX must be set before exporting");

                CheckZs();

                // The shear-centre y offset is the flange centre thickness plus the centre fillet,
                // and centroid Y is the mean of the two flange thicknesses: 0.5 and 0.3 with a 0.0
                // fillet give soy 0.5 and centroidY 0.4. With the -1.0 defaults left in place,
                // both come out as -1.0.
                double sox = (double)ShearCenterX;
                double soy = FlangeCenterThickness + CenterFillet;
                double centroidY = (FlangeCenterThickness + FlangeEdgeThickness) / 2;

                this.mRealShape = new DB_Channel
                (
                    shapeName, bCanEdit: true,
                    database, category, this.DefaultMaterial,
                    Area,
                    Ix, Iy, j, ShearArea1, ShearArea2,
                    sox, Width, Depth, CentroidX, cw,
                    Zx, Zy, centroidY, WebThickness, soy,
                    Wno, SwMax, FlangeCenterThickness, FlangeEdgeThickness,
                    CenterFillet, EdgeFillet
                );
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // A failed call leaves mRealShape as it was: null before any success, or the shape
            // from an earlier successful call.
            return this.mRealShape;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // Copied into a new list so the shared static array is not changed by the
                // additions below.
                var result = mUnknowns.ToList();

                if (this.J == null)
                    result.Add("J");

                if (this.Cw == null)
                    result.Add("Cw");

                if (this.ShearCenterX == null)
                    result.Add("ShearCenterX");

                // UnknownZ is given the result list and the flag recorded by GetZ in the
                // constructor.
                UnknownZ(result, mNeededZ);
                return result;

            }
        }

        [Browsable(false)]
        public override IEnumerable<string> OptionalProperties
        {
            get
            {
                // Extends the base list with Wno and SwMax, which ConstructRealShape passes
                // through even when null.
                var result = base.OptionalProperties.ToList();

                result.Add("Wno");
                result.Add("SwMax");

                return result;
            }
        }

        public double FlangeCenterThickness { get; set; }

        public double FlangeEdgeThickness { get; set; }

        public double CenterFillet { get; set; }

        public double EdgeFillet { get; set; }

        public double WebThickness { get; set; }

        public double? Wno { get; set; }

        public double? SwMax { get; set; }

        public double Area { get; set; }

        public double Ix { get; set; }

        public double Iy { get; set; }

        public double ShearArea1 { get; set; }

        public double ShearArea2 { get; set; }

        public double Width { get; set; }

        public double Depth { get; set; }

        public double CentroidX { get; set; }

        public double Zx { get; set; }

        public double Zy { get; set; }

        public double? J { get; set; }

        public double? Cw { get; set; }

        public double? ShearCenterX { get; set; }

        /// <summary>
        /// Asserts that ConstructRealShape has succeeded; each getter below calls it before
        /// dereferencing mRealShape.
        /// </summary>
        void CheckShape()
        {
            Debugging.AssertCondition(this.mRealShape != null,
                "Must call ConstructRealShape before accessing derived properties");
        }

        #region Unsupported or un-recoverable properties

        /// <summary>
        /// FlangeThickness comes from the built DB_Channel rather than from the
        /// FlangeCenterThickness or FlangeEdgeThickness set here.
        /// </summary>
        [Browsable(false)]
        public double FlangeThickness
        {
            get
            {
                CheckShape();
                return this.mRealShape.FlangeThickness;
            }
        }

        [Browsable(false)]
        public double Kdes
        {
            get
            {
                CheckShape();
                return this.mRealShape.Kdes;
            }
        }

        [Browsable(false)]
        public double Ixy
        {
            get
            {
                CheckShape();
                return this.mRealShape.Ixy;
            }
        }

        [Browsable(false)]
        public double Ip
        {
            get
            {
                CheckShape();
                return this.mRealShape.Ip;
            }
        }

        [Browsable(false)]
        public double SxPlus
        {
            get { CheckShape(); return this.mRealShape.SxPlus; }
        }

        [Browsable(false)]
        public double SxMinus
        {
            get { CheckShape(); return this.mRealShape.SxMinus; }
        }

        [Browsable(false)]
        public double SyPlus
        {
            get { CheckShape(); return this.mRealShape.SyPlus; }
        }

        [Browsable(false)]
        public double SyMinus
        {
            get { CheckShape(); return this.mRealShape.SyMinus; }
        }

        /// <summary>
        /// ShearCenterY is read from the DB_Channel, which was given soy computed from the flange
        /// centre thickness and the fillet.
        /// </summary>
        [Browsable(false)]
        public double? ShearCenterY
        {
            get
            {
                CheckShape();
                return this.mRealShape.ShearCenterY;
            }
        }

        [Browsable(false)]
        public double R1
        {
            get
            {
                CheckShape();
                return this.mRealShape.R1;
            }
        }

        [Browsable(false)]
        public double R2
        {
            get
            {
                CheckShape();
                return this.mRealShape.R2;
            }
        }

        [Browsable(false)]
        public double Rx
        {
            get
            {
                CheckShape();
                return this.mRealShape.Rx;
            }
        }

        [Browsable(false)]
        public double Ry
        {
            get
            {
                CheckShape();
                return this.mRealShape.Ry;
            }
        }

        [Browsable(false)]
        public double? Ro
        {
            get
            {
                CheckShape();
                return this.mRealShape.Ro;
            }
        }

        [Browsable(false)]
        public double? H
        {
            get
            {
                CheckShape();
                return this.mRealShape.H;
            }
        }

        #endregion

        #region IAnalysisBlob members

        /// <summary>
        /// These values are not taken from SimpleProperties here; each is whatever DB_Channel holds
        /// after construction.
        /// </summary>
        [Browsable(false)]
        public double CentroidY
        {
            get
            {
                CheckShape();
                return this.mRealShape.CentroidY;
            }
        }

        [Browsable(false)]
        public double I1
        {
            get
            {
                CheckShape();
                return this.mRealShape.I1;
            }
        }
        [Browsable(false)]
        public double I2
        {
            get
            {
                CheckShape();
                return this.mRealShape.I2;
            }
        }

        [Browsable(false)]
        public double S1Plus
        {
            get
            {
                CheckShape();
                return this.mRealShape.S1Plus;
            }
        }

        [Browsable(false)]
        public double S1Minus
        {
            get
            {
                CheckShape();
                return this.mRealShape.S1Minus;
            }
        }

        [Browsable(false)]
        public double S2Plus
        {
            get
            {
                CheckShape();
                return this.mRealShape.S2Plus;
            }
        }
        [Browsable(false)]
        public double S2Minus
        {
            get
            {
                CheckShape();
                return this.mRealShape.S2Minus;
            }
        }

        [Browsable(false)]
        public double PrincipalAngle
        {
            get
            {
                CheckShape();
                return this.mRealShape.PrincipalAngle;
            }
        }

        /// <summary>
        /// PrincipalShearCenter likewise comes from the built shape and needs ConstructRealShape
        /// first.
        /// </summary>
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter
        {
            get
            {
                CheckShape();
                return this.mRealShape.PrincipalShearCenter;
            }
        }
        #endregion
    }
}
