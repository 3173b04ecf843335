using System;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A solid rectangle; area, inertias and plastic moduli follow from width and depth, while
    /// the torsion and warping constants are given.
    /// </summary>
    public class DB_Rectangle : DB_Section, IRectangle
    {
        public DB_Rectangle(string name, bool isBuilderShape, string database, string category, string material,
            double width, double depth, double j, double cw, double shearArea1, double shearArea2)
            : this(name, isBuilderShape, database, category, material, width, depth, j, cw, shearArea1, shearArea2,
                  new object[] { width, depth, j, cw, shearArea1, shearArea2 })
        {
        }

        /// <summary>
        /// For the records built on a rectangle, which list their values in their own order.
        /// </summary>
        protected DB_Rectangle(string name, bool isBuilderShape, string database, string category, string material,
            double width, double depth, double j, double cw, double shearArea1, double shearArea2, object[] values)
            : base(name, isBuilderShape, database, category, material, values)
        {
            Width = width;
            Depth = depth;
            mJ = j;
            mCw = cw;
            mShearArea1 = shearArea1;
            mShearArea2 = shearArea2;
            mArea = width * depth;
            Ix = width * Math.Pow(depth, 3) / 12.0;
            Iy = depth * Math.Pow(width, 3) / 12.0;
            Zx = width * depth * depth / 4.0;
            Zy = depth * width * width / 4.0;
            CentroidX = width / 2.0;
            CentroidY = depth / 2.0;
        }

        /// <summary>
        /// A 1 x 1 steel square (J = 0.1406 b⁴) for a part before its shape is read.
        /// </summary>
        public static DB_Rectangle Default { get; } = new DB_Rectangle("1 x 1", false, "", "", Steel.DEFAULT_PATH, 1.0, 1.0, 0.1406, 0.0, 0.0, 0.0);

        public bool IsSquare => DoubleUtility.Equals(Width, Depth);

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(RectangleShape.TryConstruct(Depth, Width));
        }
    }
}
