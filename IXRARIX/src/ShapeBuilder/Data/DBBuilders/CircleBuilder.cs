/*
 * Builds a circular database shape from calculated results, where only the diameter and two shear
 * areas are held as inputs. The constructor takes the diameter from the results width and zeroes
 * both shear areas; ConstructRealShape passes those three values to DB_Circle and keeps the result
 * in mRealCircle. Every other section property, including area, inertias, moduli and principal
 * values, is read from that DB_Circle, so those getters need a successful ConstructRealShape
 * first. UnknownProperties is always empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    using System.ComponentModel;
    using IXRARIX.Core.ShapeCalculator;
    using IXRARIX.Core.Utility;
    using IXRARIX.Data.Shapes;
    using IXRARIX.Data.Shapes.Database;

    public class CircleBuilder : BaseBuilder, ICircle
    {
        /// <summary>
        /// Protected so derived builders can reach it; set only by a successful ConstructRealShape
        /// and null before that.
        /// </summary>
        protected DB_Circle mRealCircle;

        public double Diameter { get; set; }

        public double ShearArea1 { get; set; }

        public double ShearArea2 { get; set; }

        public CircleBuilder(SimpleProperties results, string defaultMaterial) : base(defaultMaterial)
        {
            this.mRealCircle = null;
            // The results width is taken as the diameter; no other value from results is kept, so
            // area and inertias come from DB_Circle instead.
            this.Diameter = results.Width;
            // Shear areas start at 0.0 and can be changed through their setters before
            // ConstructRealShape.
            this.ShearArea1 = 0.0;
            this.ShearArea2 = 0.0;
        }

        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                // Any exception from the DB_Circle constructor is caught below and its message
                // returned through error.
                this.mRealCircle = new DB_Circle(shapeName, bCanEdit: true,
                                                database, category, this.DefaultMaterial,
                                                ShearArea1, ShearArea2, Diameter
                                                );
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // After a failed call this is null if no earlier call succeeded, or the circle from
            // the last successful call.
            return this.mRealCircle;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // Empty for every circle; all inputs have values from the constructor.
                var result = Enumerable.Empty<string>();

                return result;
            }
        }
        /// <summary>
        /// Asserts that ConstructRealShape has set mRealCircle; every derived getter below calls it
        /// before reading through the field.
        /// </summary>
        void CheckShape()
        {
            Debugging.AssertCondition(this.mRealCircle != null,
                "Must call ConstructRealShape before accessing derived properties");
        }

        #region Unsupported or un-recoverable properties

        /// <summary>
        /// Depth and Width are read from DB_Circle, not from Diameter, so a change to Diameter
        /// shows here only after ConstructRealShape is called again.
        /// </summary>
        [Browsable(false)]
        public double Depth { get { CheckShape(); return this.mRealCircle.Depth; } }

        [Browsable(false)]
        public double Width { get { CheckShape(); return this.mRealCircle.Width; } }

        [Browsable(false)]
        public double Ixy { get { CheckShape(); return this.mRealCircle.Ixy; } }

        [Browsable(false)]
        public double Ix { get { CheckShape(); return this.mRealCircle.Ix; } }

        [Browsable(false)]
        public double Iy { get { CheckShape(); return this.mRealCircle.Iy; } }

        [Browsable(false)]
        public double Ip { get { CheckShape(); return this.mRealCircle.Ip; } }

        [Browsable(false)]
        public double SxPlus { get { CheckShape(); return this.mRealCircle.SxPlus; } }

        [Browsable(false)]
        public double SxMinus { get { CheckShape(); return this.mRealCircle.SxMinus; } }

        [Browsable(false)]
        public double SyPlus { get { CheckShape(); return this.mRealCircle.SyPlus; } }

        [Browsable(false)]
        public double SyMinus { get { CheckShape(); return this.mRealCircle.SyMinus; } }

        [Browsable(false)]
        public double Zx { get { CheckShape(); return this.mRealCircle.Zx; } }

        [Browsable(false)]
        public double Zy { get { CheckShape(); return this.mRealCircle.Zy; } }

        /// <summary>
        /// Cw and the shear-centre values are nullable and pass through whatever DB_Circle returns.
        /// </summary>
        [Browsable(false)]
        public double? Cw { get { CheckShape(); return this.mRealCircle.Cw; } }

        [Browsable(false)]
        public double? ShearCenterX { get { CheckShape(); return this.mRealCircle.ShearCenterX; } }

        [Browsable(false)]
        public double? ShearCenterY { get { CheckShape(); return this.mRealCircle.ShearCenterY; } }

        [Browsable(false)]
        public double R1 { get { CheckShape(); return this.mRealCircle.R1; } }
        [Browsable(false)]
        public double R2 { get { CheckShape(); return this.mRealCircle.R2; } }
        [Browsable(false)]
        public double Rx { get { CheckShape(); return this.mRealCircle.Rx; } }
        [Browsable(false)]
        public double Ry { get { CheckShape(); return this.mRealCircle.Ry; } }
        [Browsable(false)]
        public double? Ro { get { CheckShape(); return this.mRealCircle.Ro; } }
        [Browsable(false)]
        public double? H { get { CheckShape(); return this.mRealCircle.H; } }
        #endregion

        #region IAnalysisBlob members

        /// <summary>
        /// Even Area and the centroid come from the built DB_Circle, since this builder stores no
        /// copy of them.
        /// </summary>
        [Browsable(false)]
        public double CentroidX { get { CheckShape(); return this.mRealCircle.CentroidX; } }
        [Browsable(false)]
        public double CentroidY { get { CheckShape(); return this.mRealCircle.CentroidY; } }
        [Browsable(false)]
        public double Area { get { CheckShape(); return this.mRealCircle.Area; } }
        [Browsable(false)]
        public double I1 { get { CheckShape(); return this.mRealCircle.I1; } }
        [Browsable(false)]
        public double I2 { get { CheckShape(); return this.mRealCircle.I2; } }
        /// <summary>
        /// J is nullable here and is returned as DB_Circle holds it, unlike the blob and channel
        /// builders, which take J as an input.
        /// </summary>
        [Browsable(false)]
        public double? J { get { CheckShape(); return this.mRealCircle.J; } }
        [Browsable(false)]
        public double S1Plus { get { CheckShape(); return this.mRealCircle.S1Plus; } }
        [Browsable(false)]
        public double S1Minus { get { CheckShape(); return this.mRealCircle.S1Minus; } }
        [Browsable(false)]
        public double S2Plus { get { CheckShape(); return this.mRealCircle.S2Plus; } }
        [Browsable(false)]
        public double S2Minus { get { CheckShape(); return this.mRealCircle.S2Minus; } }
        [Browsable(false)]
        public double PrincipalAngle { get { CheckShape(); return this.mRealCircle.PrincipalAngle; } }
        [Browsable(false)]
        public IPoint3D PrincipalShearCenter { get { CheckShape(); return this.mRealCircle.PrincipalShearCenter; } }

        #endregion
    }
}
