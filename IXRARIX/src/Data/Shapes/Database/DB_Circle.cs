/*
 * Derives every section value of a solid round bar from its diameter and keeps only the two shear
 * areas as given. The protected constructor lets derived records append their own values after the
 * three the circle lists.
 */
using System;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A solid round bar; every section value follows from the diameter.
    /// </summary>
    public class DB_Circle : DB_Section, ICircle
    {
        /// <summary>
        /// Records with no extra values pass an empty array, so the value list holds just the shear
        /// areas and the diameter.
        /// </summary>
        public DB_Circle(string name, bool isBuilderShape, string database, string category, string material,
            double shearArea1, double shearArea2, double diameter)
            : this(name, isBuilderShape, database, category, material, shearArea1, shearArea2, diameter, new object[0])
        {
        }

        /// <summary>
        /// For the records built on a circle: their own values follow the circle's.
        /// </summary>
        protected DB_Circle(string name, bool isBuilderShape, string database, string category, string material,
            double shearArea1, double shearArea2, double diameter, object[] moreValues)
            : base(name, isBuilderShape, database, category, material, new object[] { shearArea1, shearArea2, diameter }.Concat(moreValues).ToArray())
        {
            mShearArea1 = shearArea1;
            mShearArea2 = shearArea2;
            Diameter = diameter;
            // These are closed-form solid circle values. For d = 2 they give area = π ≈ 3.1416, Ix
            // = Iy = π·16/64 ≈ 0.7854, J = 2·Ix ≈ 1.5708 and Zx = Zy = 8/6 ≈ 1.333.
            mArea = Math.PI / 4.0 * diameter * diameter;
            Ix = Iy = Math.PI / 64.0 * Math.Pow(diameter, 4);
            mJ = 2.0 * Ix;
            // A solid circle does not warp, so Cw is set to zero rather than left null.
            mCw = 0.0;
            Zx = Zy = Math.Pow(diameter, 3) / 6.0;
            Width = Depth = diameter;
            CentroidX = CentroidY = diameter / 2.0;
        }

        public double Diameter { get; }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(CircleShape.TryConstruct(Diameter));
        }
    }
}
