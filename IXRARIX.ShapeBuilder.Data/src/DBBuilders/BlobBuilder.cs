/*
 * Wraps analysis results for an arbitrary section as a builder for a DB_AnalysisBlob, which keeps
 * the section's outline and hole geometry alongside its principal-axis properties. The constructor
 * copies the computed values and shifts all outline and hole segments so the centroid lies at the
 * origin. ConstructRealShape then requires only J before creating the blob and reports failures
 * through its error output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class BlobBuilder : BaseBuilder, IAnalysisBlob
    {
        /// <summary>
        /// Outlines must be non-empty; holes may be null.
        /// </summary>
        public BlobBuilder(SimpleProperties results, string defaultMaterial, double? j, List<Arc2D[]> outlines, List<Arc2D[]> holes) : base (defaultMaterial)
        {
            // This is in the constructor doesn't need to be set later
            // Shouldn't change based on what the user does
            mRealShape = null;
            Area = results.Area;
            I1 = results.I1;
            I2 = results.I2;
            S1Plus = results.S1Plus;
            S1Minus = results.S1Minus;
            S2Plus = results.S2Plus;
            S2Minus = results.S2Minus;
            PrincipalAngle = results.PrincipalAngle;

            // Move the outlines and holes to the centroid
            Debugging.AssertObject(outlines, "Outlines sent to BlobBuilder");
            Debugging.AssertCondition(outlines.Count > 0, "should have some outlines in BlobBuilder");
            // Segments are shifted by the negated centroid. With a centroid at (3, 2), a vertex at
            // (3, 2) ends at (0, 0) and one at (5, 2) ends at (2, 0).
            double moveCentroidX = -results.CentroidX;
            double moveCentroidY = -results.CentroidY;

            foreach (Arc2D[] outline in outlines)
            {
                foreach (Arc2D arc in outline)
                {
                    arc.MoveBy(moveCentroidX, moveCentroidY);
                }
            }
            if (holes != null)
            {
                foreach (Arc2D[] hole in holes)
                {
                    foreach (Arc2D arc in hole)
                    {
                        arc.MoveBy(moveCentroidX, moveCentroidY);
                    }
                }
            }
            // The stored lists are the same list objects whose segments were just shifted.
            Outlines = outlines;
            Holes = holes;
            J = j;
            ShearArea1 = 0.0;
            ShearArea2 = 0.0;
        }

        /// <summary>
        /// Makes the database shape, reporting an error if it fails.
        /// </summary>
        /// <returns>The DB_Base, or null if it fails.</returns>
        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                // Only J is checked here; the blob has no Cw or plastic moduli to validate.
                double j = JToDouble(J);
                mRealShape = new DB_AnalysisBlob(shapeName, isSectionLibrary: true, database: database,
                                                 category: category, material: DefaultMaterial, area: Area, I1: I1, I2: I2, J: j,
                                                 S1Plus: S1Plus, S1Minus: S1Minus, S2Plus: S2Plus, S2Minus: S2Minus,
                                                 ShearArea1: ShearArea1, ShearArea2: ShearArea2, angle: PrincipalAngle,
                                                 polygonOutlines: Outlines, polygonHoles: Holes);
            }
            catch(Exception e)
            {
                error = e.Message;
            }
            // After a failure this is the shape from an earlier successful call, or null.
            return mRealShape;
        }

        // IAnalysisBlob
        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // J is the only property the user can be required to supply; the list is empty
                // once J has a value.
                var list = new List<string>();
                if (!J.HasValue) { list.Add(nameof(J)); }
                return list;
            }
        }
        [Browsable(false)]
        public List<Arc2D[]> Outlines { get; private set; }
        [Browsable(false)]
        public List<Arc2D[]> Holes { get; private set; }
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

        // Default value not on the blob.
        [Browsable(false)]
        public double? Cw { get { return null; } }

        /// <summary>
        /// Set only by ConstructRealShape.
        /// </summary>
        private DB_AnalysisBlob mRealShape;
    }
}
