/*
 * Builds a DB_Rectangle from a width and depth taken from a SimpleProperties result, plus nullable
 * J and Cw supplied by the caller. Width, Depth, J, Cw and the shear areas are the settable
 * inputs. ConstructRealShape converts J and Cw with JToDouble and CwToDouble and passes everything
 * to DB_Rectangle. Every other section property, including Area, Ix, Iy, Zx and Zy, is read back
 * from the built rectangle after an asserting check that it exists. UnknownProperties lists only J
 * and Cw, and only while they are null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class RectangleBuilder : BaseBuilder,
        IRectangle
    {
        #region Interface: IRectangle

        /// <summary>
        /// Compares with DoubleUtility.Equals instead of ==, using the current Width and Depth. The
        /// result therefore changes as soon as either setter runs, without waiting for
        /// ConstructRealShape.
        /// </summary>
        public bool IsSquare 
        {
            get
            {
                return DoubleUtility.Equals(Width, Depth);
            }
        }
        public double Width { get; set; }
        public double Depth { get; set; }
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }

        #endregion

        #region Interface: IBeamProperties

        /// <summary>
        /// A null J or Cw puts the name in UnknownProperties. The value goes through JToDouble or
        /// CwToDouble before construction.
        /// </summary>
        public double? J { get; set; }
        public double? Cw { get; set; }

        #endregion

        /// <summary>
        /// Protected, so a derived builder can assign it. It is null until ConstructRealShape
        /// succeeds, then holds the last rectangle built.
        /// </summary>
        protected DB_Rectangle mRealRectangle;

        public RectangleBuilder(
            SimpleProperties results,
            string defaultMaterial,
            double? j,
            double? cw) : base(defaultMaterial)
        {
            mRealRectangle = null;
            // Only Width and Depth are taken from results. Area, Ix and the other section values
            // come from DB_Rectangle, not from the SimpleProperties result.
            Width = results.Width;
            Depth = results.Depth;
            J = j;
            Cw = cw;
            // The shear areas start at 0.0 and are passed to DB_Rectangle as they stand.
            ShearArea1 = 0.0;
            ShearArea2 = 0.0;
        }

        /// <summary>
        /// The J and Cw conversions run inside the try, so a failure there is reported through
        /// error, just like a failure in DB_Rectangle.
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
                mRealRectangle = new DB_Rectangle(
                    shapeName,
                    isBuilderShape: true,
                    database: database,
                    category: category,
                    material: base.DefaultMaterial,
                    width: Width,
                    depth: Depth,
                    j: j,
                    cw: cw,
                    shearArea1: ShearArea1,
                    shearArea2: ShearArea2);
            }
            catch(Exception ex)
            {
                // mRealRectangle keeps its earlier value. Callers get null before any success, or
                // the last rectangle built, so error is what tells them whether this call worked.
                error = ex.Message;
            }
            return mRealRectangle;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // Builds a new list on each call. It is empty when both J and Cw are given, and
                // holds J then Cw, in that order, when both are null.
                List<string> ret = new List<string>();
                if (!J.HasValue)
                {
                    ret.Add("J");
                }
                if (!Cw.HasValue)
                {
                    ret.Add("Cw");
                }
                return ret;
            }
        }

        #region Derived Properties

        /// <summary>
        /// Asserts that a built rectangle exists. Every derived getter below calls it before
        /// reading mRealRectangle.
        /// </summary>
        private void CheckShape()
        {
            Debugging.AssertCondition(mRealRectangle != null, "Must call ConstructRealShape before accessing derived properties");
        }

        [Browsable(false)]
        public double Ixy 
        { 
            get { CheckShape(); return mRealRectangle.Ixy; }
        }
        /// <summary>
        /// Ix and Iy, like Area, Zx and Zy, have no setters here. Their values are whatever
        /// DB_Rectangle computed from the inputs at the last successful build.
        /// </summary>
        [Browsable(false)]
        public double Ix 
        { 
            get { CheckShape(); return mRealRectangle.Ix; } 
        }
        [Browsable(false)]
        public double Iy 
        { 
            get { CheckShape(); return mRealRectangle.Iy; }
        }
        [Browsable(false)]
        public double Ip 
        { 
            get { CheckShape(); return mRealRectangle.Ip; }
        }
        [Browsable(false)]
        public double SxPlus 
        { 
            get { CheckShape(); return mRealRectangle.SxPlus; }
        }
        [Browsable(false)]
        public double SxMinus 
        { 
            get { CheckShape(); return mRealRectangle.SxMinus; }
        }
        [Browsable(false)]
        public double SyPlus 
        {
            get { CheckShape(); return mRealRectangle.SyPlus; }
        }
        [Browsable(false)]
        public double SyMinus 
        { 
            get { CheckShape(); return mRealRectangle.SyMinus; }
        }
        [Browsable(false)]
        public double Zx 
        { 
            get { CheckShape(); return mRealRectangle.Zx; }
        }
        [Browsable(false)]
        public double Zy 
        { 
            get { CheckShape(); return mRealRectangle.Zy; }
        } 
        /// <summary>
        /// ShearCenterX, ShearCenterY, Ro and H are nullable, and a null passes through from
        /// DB_Rectangle unchanged.
        /// </summary>
        [Browsable(false)]
        public double? ShearCenterX 
        {
            get { CheckShape(); return mRealRectangle.ShearCenterX; }
        }
        [Browsable(false)]
        public double? ShearCenterY 
        { 
            get { CheckShape(); return mRealRectangle.ShearCenterY; } 
        }
        [Browsable(false)]
        public double R1 
        { 
            get{ CheckShape(); return mRealRectangle.R1; } 
        }
        [Browsable(false)]
        public double R2 
        {
            get { CheckShape(); return mRealRectangle.R2; }
        }
        [Browsable(false)]
        public double Rx 
        {
            get { CheckShape(); return mRealRectangle.Rx; }
        }
        [Browsable(false)]
        public double Ry 
        { 
            get { CheckShape(); return mRealRectangle.Ry; }
        }
        [Browsable(false)]
        public double? Ro 
        { 
            get { CheckShape(); return mRealRectangle.Ro; } 
        }
        [Browsable(false)]
        public double? H 
        { 
            get { CheckShape(); return mRealRectangle.H; } 
        }
        [Browsable(false)]
        public double CentroidX 
        { 
            get { CheckShape(); return mRealRectangle.CentroidX; } 
        }
        [Browsable(false)]
        public double CentroidY 
        { 
            get{ CheckShape(); return mRealRectangle.CentroidY; } }
        /// <summary>
        /// Area is read from the built rectangle, so it follows Width and Depth only after
        /// ConstructRealShape has run again.
        /// </summary>
        [Browsable(false)]
        public double Area 
        { 
            get { CheckShape(); return mRealRectangle.Area; }
        }
        [Browsable(false)]
        public double I1 
        { 
            get { CheckShape(); return mRealRectangle.I1; }
        }
        [Browsable(false)]
        public double I2 
        { 
            get { CheckShape(); return mRealRectangle.I2; }
        }
        [Browsable(false)]
        public double S1Plus 
        { 
            get { CheckShape(); return mRealRectangle.S1Plus; }
        }
        [Browsable(false)]
        public double S1Minus 
        { 
            get { CheckShape(); return mRealRectangle.S1Minus; }
        }
        [Browsable(false)]
        public double S2Plus 
        { 
            get { CheckShape(); return mRealRectangle.S2Plus; }
        }
        [Browsable(false)]
        public double S2Minus 
        { 
            get { CheckShape(); return mRealRectangle.S2Minus; }
        }
        /// <summary>
        /// PrincipalAngle and PrincipalShearCenter, like the other principal-axis values, are
        /// returned exactly as the built rectangle exposes them.
        /// </summary>
        [Browsable(false)]
        public double PrincipalAngle 
        { 
            get { CheckShape(); return mRealRectangle.PrincipalAngle; }
        }
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter 
        { 
            get { CheckShape(); return mRealRectangle.PrincipalShearCenter; }
        }

        #endregion

   }
}
