/*
 * Captures the section properties and outline geometry of an arbitrary analysed shape and turns
 * them into a DB_AnalysisBlob database shape. The constructor copies the scalar results, shifts
 * every outline and hole arc by the negated centroid, and keeps the optional torsion constant J.
 * ConstructRealShape later passes all stored values to the DB_AnalysisBlob constructor.
 * UnknownProperties reports J while it is null, so it can be supplied before export.
 */
using System;
using System.Collections.Generic;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    using System.ComponentModel;
    using IXRARIX.Core.Geometry;
    using IXRARIX.Core.ShapeCalculator;
    using IXRARIX.Core.Utility;
    using IXRARIX.Data.Shapes;
    using IXRARIX.Data.Shapes.Database;

    public class BlobBuilder : BaseBuilder, IAnalysisBlob
    {
        /// <summary>
        /// Holds the result of the last successful ConstructRealShape call and stays null until
        /// then.
        /// </summary>
        DB_AnalysisBlob mRealShape;

        public BlobBuilder(
            SimpleProperties results, string defaultMaterial,
            double?j, List<Arc2D[]> outlines, List<Arc2D[]> holes
            ) : base(defaultMaterial)
        {
            this.mRealShape = null;

            this.Area = results.Area;
            this.I1 = results.I1;
            this.I2 = results.I2;
            this.S1Plus = results.S1Plus;
            this.S1Minus = results.S1Minus;
            this.S2Plus = results.S2Plus;
            this.S2Minus = results.S2Minus;
            this.PrincipalAngle = results.PrincipalAngle;

            // Outlines must be non-null and hold at least one arc array; holes may be null, which
            // the shift below checks for.
            Debugging.AssertObject(outlines, "Outlines sent to BlobBuilder");
            Debugging.AssertCondition(outlines.Count > 0, "should have some outlines in BlobBuilder");

            {
                var centroidX = -results.CentroidX; //Keep dialog relationship, but reverse relationship between analysis and solid model (dialog is what the user wants to enter)
                var centroidY = -results.CentroidY;
                // MoveBy receives (-CentroidX, -CentroidY) for every arc of every outline and
                // hole, so a centroid at (2, 3) gives each arc a move of (-2, -3).
                foreach (var outline in outlines)
                {
                    foreach (var a2d in outline)
                        a2d.MoveBy(centroidX, centroidY);
                }
                if (holes != null)
                {
                    foreach (var hole in holes)
                    {
                        foreach (var a2d in hole)
                            a2d.MoveBy(centroidX, centroidY);
                    }
                }
            }

            // The lists passed in are kept by reference, not copied.
            this.Outlines = outlines;
            this.Holes = holes;
            // J may be null; it stays optional here and is reported by UnknownProperties until it
            // is set.
            this.J = j;
            // Shear areas start at 0.0 and change only through their setters.
            this.ShearArea1 = 0.0;
            this.ShearArea2 = 0.0;
        }

        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                // Any exception from converting J or from the DB_AnalysisBlob constructor is
                // caught below and returned through error.
                var j = JToDouble(this.J); //DB_ analysis blob requires a value, no room for optional unknown
                this.mRealShape = new DB_AnalysisBlob
                (
                    shapeName, bCanEdit: true,
                    database, category, this.DefaultMaterial,
                    Area,
                    I1, I2, j,
                    S1Plus, S1Minus, S2Plus, S2Minus,
                    ShearArea1, ShearArea2, PrincipalAngle,
                    Outlines, Holes
                );
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // On failure the field is not reassigned, so this is null on a first failed call but
            // is the earlier shape if a previous call succeeded.
            return this.mRealShape;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                var result = new List<string>();

                if (this.J == null)
                    result.Add("J");

                return result;
            }
        }

        [Browsable(false)]
        public List<Arc2D[]> Outlines
        {
            get;
            private set;
        }

        [Browsable(false)]
        public List<Arc2D[]> Holes
        {
            get;
            private set;
        }

        public double Area { get; set; }

        public double I1 { get; set; }

        public double I2 { get; set; }

        public double? J { get; set; }

        public double S1Plus { get; set; }

        public double S1Minus { get; set; }

        public double S2Plus { get; set; }

        public double S2Minus { get; set; }

        public double ShearArea1 { get; set; }

        public double ShearArea2 { get; set; }

        public double PrincipalAngle { get; set; }

        #region Unsupported or un-recoverable properties

        /// <summary>
        /// Always null; no warping constant is kept for this shape.
        /// </summary>
        [Browsable(false)]
        public double? Cw
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
