/*
 * Builds a DB_Pipe from an outer diameter, taken from a SimpleProperties result, and a wall
 * thickness the user supplies. Only Thickness, OuterDiameter and the two shear areas are settable
 * inputs. Area, inertias, moduli and every other section value are read back from the built
 * DB_Pipe, through getters that first assert ConstructRealShape has run. UnknownProperties reports
 * Thickness alone whether or not it has been set, and no optional names are added beyond the base
 * class's.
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
    public class PipeBuilder : BaseBuilder,
        IPipe
    {
        #region Interface: IPipe

        /// <summary>
        /// Starts at -1.0 in the constructor. It is the only name in mUnknowns.
        /// </summary>
        public double Thickness { get; set; }
        /// <summary>
        /// Taken from results.Width. The Depth and Width getters below read from the built pipe,
        /// not from this property directly.
        /// </summary>
        public double OuterDiameter { get; set; }
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }

        #endregion

        /// <summary>
        /// Static and shared by all PipeBuilder instances. UnknownProperties returns this array
        /// itself, not a copy.
        /// </summary>
        private static string[] mUnknowns = new string[1] { "Thickness" };
        /// <summary>
        /// Null until ConstructRealShape succeeds. After that it holds the last pipe built, for the
        /// derived getters.
        /// </summary>
        private DB_Pipe mRealShape;

        public PipeBuilder(
            SimpleProperties results,
            string defaultMaterial) : base(defaultMaterial)
        {
            mRealShape = null;
            Thickness = -1.0;
            // Only results.Width is used. No other value from the SimpleProperties result reaches
            // the pipe.
            OuterDiameter = results.Width;
            ShearArea1 = 0.0;
            ShearArea2 = 0.0;
        }

        /// <summary>
        /// Passes only the four settable inputs to DB_Pipe. Everything else the getters expose
        /// comes from that object. Exceptions are caught, and their message is returned through
        /// error.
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
                mRealShape = new DB_Pipe(
                    shapeName,
                    isBuilderShape: true,
                    database: database,
                    category: category,
                    material: base.DefaultMaterial,
                    shearArea1: ShearArea1,
                    shearArea2: ShearArea2,
                    thickness: Thickness,
                    outerDiameter: OuterDiameter);
            }
            catch (Exception ex)
            {
                // mRealShape keeps its previous value. The method returns null if nothing has been
                // built yet, or the last pipe built.
                error = ex.Message;
            }
            return mRealShape;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // The list never changes: Thickness is reported even after a value has been set.
                return mUnknowns;
            }
        }

        #region Derived Properties

        /// <summary>
        /// Each derived getter calls this before reading mRealShape.
        /// </summary>
        private void CheckShape()
        {
            Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        /// <summary>
        /// In IShapeBuilder, Area is a settable input; here it is read from the built DB_Pipe.
        /// Changing Thickness or OuterDiameter does not affect these getters until
        /// ConstructRealShape runs again.
        /// </summary>
        [Browsable(false)] 
        public double Area 
        { 
            get { CheckShape(); return mRealShape.Area; }
        }
        [Browsable(false)] 
        public double Ix 
        { 
            get { CheckShape(); return mRealShape.Ix; }
        }
        [Browsable(false)] 
        public double Iy 
        { 
            get { CheckShape(); return mRealShape.Iy; }
        }
        /// <summary>
        /// J and Cw are read-only here. Their nullable values come straight from the built pipe.
        /// </summary>
        [Browsable(false)] 
        public double? J 
        { 
            get { CheckShape(); return mRealShape.J; }
        }
        /// <summary>
        /// The builder holds no inner diameter of its own, only OuterDiameter and Thickness, so
        /// this value exists only once a pipe is built.
        /// </summary>
        [Browsable(false)] 
        public double InnerDiameter 
        { 
            get { CheckShape(); return mRealShape.InnerDiameter; }
        }
        [Browsable(false)] 
        public double C 
        { 
            get { CheckShape(); return mRealShape.C; }
        }
        [Browsable(false)] 
        public double D_t 
        { 
            get { CheckShape(); return mRealShape.D_t; }
        }
        /// <summary>
        /// Depth and Width come back from the built pipe rather than from OuterDiameter, so they
        /// can only be read after ConstructRealShape has run.
        /// </summary>
        [Browsable(false)] 
        public double Depth 
        { 
            get { CheckShape(); return mRealShape.Depth; }
        }
        [Browsable(false)] 
        public double Width 
        { 
            get { CheckShape(); return mRealShape.Width; }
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
        /// Zx and Zy have no setters here, so UnknownProperties has no Z names to report for a
        /// pipe.
        /// </summary>
        [Browsable(false)] 
        public double Zx 
        { 
            get { CheckShape(); return mRealShape.Zx; }
        }
        [Browsable(false)] 
        public double Zy 
        { 
            get { CheckShape(); return mRealShape.Zy; }
        }
        [Browsable(false)] 
        public double? Cw 
        { 
            get { CheckShape(); return mRealShape.Cw; }
        }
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
