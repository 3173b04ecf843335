/*
 * Holds a section known only by given values: its principal properties are stored and returned as
 * passed, not worked out. J is stored as a plain number, and Cw is always null. The constructor
 * arguments go, in the same order, into the base's value array, which DBShapeFactory and the
 * builder pair with the constructor's parameter names. The base builds the geometry lazily from
 * the stored outline and hole lists, and a blob with no outlines falls back to a square for
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A shape known by its principal section values and, when exported from a model, the
    /// outlines and holes it was drawn with (kept where they were drawn).
    /// </summary>
    public class DB_AnalysisBlob : DB_Base, IAnalysisBlob
    {
        /// <summary>
        /// The protected constructor has more parameters but is not public, so Type.GetConstructors
        /// leaves it out and this one is the record constructor.
        /// </summary>
        public DB_AnalysisBlob(string name, bool isSectionLibrary, string database, string category, string material,
            double area, double I1, double I2, double J, double S1Plus, double S1Minus, double S2Plus, double S2Minus,
            double ShearArea1, double ShearArea2, double angle, List<Arc2D[]> polygonOutlines, List<Arc2D[]> polygonHoles)
            : this(name, isSectionLibrary, database, category, material, area, I1, I2, J, S1Plus, S1Minus, S2Plus, S2Minus,
                  ShearArea1, ShearArea2, angle, polygonOutlines, polygonHoles, new object[0])
        {
        }

        /// <summary>
        /// For the records built on a blob: their own values follow the blob's.
        /// </summary>
        protected DB_AnalysisBlob(string name, bool isSectionLibrary, string database, string category, string material,
            double area, double I1, double I2, double J, double S1Plus, double S1Minus, double S2Plus, double S2Minus,
            double ShearArea1, double ShearArea2, double angle, List<Arc2D[]> polygonOutlines, List<Arc2D[]> polygonHoles,
            object[] moreValues)
            : base(name, isSectionLibrary, database, category, material, new object[] { area, I1, I2, J, S1Plus, S1Minus,
                  S2Plus, S2Minus, ShearArea1, ShearArea2, angle, polygonOutlines ?? new List<Arc2D[]>(), polygonHoles ?? new List<Arc2D[]>() }
                  .Concat(moreValues).ToArray())
        {
            mArea = area;
            mI1 = I1;
            mI2 = I2;
            mJ = J;
            mS1Plus = S1Plus;
            mS1Minus = S1Minus;
            mS2Plus = S2Plus;
            mS2Minus = S2Minus;
            mShearArea1 = ShearArea1;
            mShearArea2 = ShearArea2;
            mAngle = angle;
            // A null list becomes an empty one both here and in the base values, so saved JSON
            // holds an empty array and the geometry counts zero loops.
            mOutlines = polygonOutlines ?? new List<Arc2D[]>();
            mHoles = polygonHoles ?? new List<Arc2D[]>();
        }

        private readonly double mArea, mI1, mI2, mJ, mS1Plus, mS1Minus, mS2Plus, mS2Minus, mShearArea1, mShearArea2, mAngle;
        private readonly List<Arc2D[]> mOutlines, mHoles;

        public override double Area => mArea;
        public override double I1 => mI1;
        public override double I2 => mI2;
        /// <summary>
        /// J is kept as a plain double, so a blob always reports a value, never null.
        /// </summary>
        public override double? J => mJ;
        public override double? Cw => null;
        public override double S1Plus => mS1Plus;
        public override double S1Minus => mS1Minus;
        public override double S2Plus => mS2Plus;
        public override double S2Minus => mS2Minus;
        public override double ShearArea1 => mShearArea1;
        public override double ShearArea2 => mShearArea2;
        public override double PrincipalAngle => mAngle;

        public override string IsValid()
        {
            // Written as a negated conjunction so that a NaN area or moment, for which every
            // comparison is false, also fails here, before the base checks the name, the numbers
            // and the geometry. Example: area 0 fails; area 2 with I1 1 and I2 1 passes on to the
            // base.
            if (!(mArea > 0.0 && mI1 > 0.0 && mI2 > 0.0))
            {
                return $"{Name}: the area and the principal moments of inertia must be positive.";
            }
            return base.IsValid();
        }

        /// <summary>
        /// A blob without outlines is drawn as a square of its area at the origin.
        /// </summary>
        public override IShapeGeometry DrawingGeometry => Outlines > 0 ? this : RectangleShape.TryConstruct(Math.Sqrt(mArea), Math.Sqrt(mArea)).Item;

        /// <summary>
        /// Never gives an error: the stored lists are wrapped as they are, shared with this record,
        /// not copied.
        /// </summary>
        protected override Return<IShapeGeometry> BuildGeometry() => new Return<IShapeGeometry>(new LoopGeometry(mOutlines, mHoles));

        /// <summary>
        /// Outlines and holes held as closed chains of arcs.
        /// </summary>
        private sealed class LoopGeometry : IShapeGeometry
        {
            public LoopGeometry(List<Arc2D[]> outlines, List<Arc2D[]> holes)
            {
                mLoopOutlines = outlines;
                mLoopHoles = holes;
            }

            private readonly List<Arc2D[]> mLoopOutlines, mLoopHoles;

            public int Outlines => mLoopOutlines.Count;

            public int Holes => mLoopHoles.Count;

            public IEnumerable<IArc2D> Outline(int partNumber) => Loop(mLoopOutlines, partNumber);

            public IEnumerable<IArc2D> Hole(int partNumber) => Loop(mLoopHoles, partNumber);

            public IPolygon3D OutlinePolygon(int partNumber) => Polygon(mLoopOutlines, partNumber);

            public IPolygon3D HolePolygon(int partNumber) => Polygon(mLoopHoles, partNumber);

            /// <summary>
            /// An out-of-range part number gives null, not an exception, just as the base does when
            /// there is no geometry.
            /// </summary>
            private static IEnumerable<IArc2D> Loop(List<Arc2D[]> loops, int partNumber)
            {
                return partNumber >= 0 && partNumber < loops.Count ? loops[partNumber] : null;
            }

            private static IPolygon3D Polygon(List<Arc2D[]> loops, int partNumber)
            {
                if (partNumber < 0 || partNumber >= loops.Count)
                {
                    return null;
                }
                var polygon = new Polygon3D();
                // Each arc gives its start point as a corner. Example: sides (0,0)-(2,0),
                // (2,0)-(2,1), (2,1)-(0,1) and (0,1)-(0,0) give the corners (0,0), (2,0), (2,1)
                // and (0,1).
                foreach (Arc2D arc in loops[partNumber])
                {
                    polygon.AddCorner(new Point3D(arc.StartPoint), false);
                }
                return polygon;
            }
        }
    }
}
