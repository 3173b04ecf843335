/*
 * Derives a pipe's section values from its outside diameter and wall thickness and keeps only the
 * two shear areas as given. InnerDiameter is computed from those two, so they must be set before
 * it is read.
 */
using System;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A pipe or round HSS; every section value follows from the outside diameter and the design
    /// wall thickness.
    /// </summary>
    public class DB_Pipe : DB_Section, IPipe
    {
        public DB_Pipe(string name, bool isBuilderShape, string database, string category, string material,
            double shearArea1, double shearArea2, double thickness, double outerDiameter)
            : base(name, isBuilderShape, database, category, material, shearArea1, shearArea2, thickness, outerDiameter)
        {
            mShearArea1 = shearArea1;
            mShearArea2 = shearArea2;
            Thickness = thickness;
            OuterDiameter = outerDiameter;
            // InnerDiameter reads Thickness and OuterDiameter, which is why they are assigned just
            // above. For D = 4 and t = 0.25 it gives d = 3.5.
            double d = InnerDiameter;
            mArea = Math.PI / 4.0 * (outerDiameter * outerDiameter - d * d);
            Ix = Iy = Math.PI / 64.0 * (Math.Pow(outerDiameter, 4) - Math.Pow(d, 4));
            mJ = 2.0 * Ix;
            mCw = 0.0;
            // The plastic modulus of a hollow circle is (D³ − d³) / 6. For D = 4 and d = 3.5 that
            // is (64 − 42.875) / 6 ≈ 3.52.
            Zx = Zy = (Math.Pow(outerDiameter, 3) - Math.Pow(d, 3)) / 6.0;
            Width = Depth = outerDiameter;
            CentroidX = CentroidY = outerDiameter / 2.0;
        }

        public double Thickness { get; }
        public double OuterDiameter { get; }
        public double InnerDiameter => OuterDiameter - 2.0 * Thickness;

        /// <summary>
        /// HSS torsional constant: J over the outer radius.
        /// </summary>
        public double C => 2.0 * J.Value / OuterDiameter;

        /// <summary>
        /// The ratio of outside diameter to wall thickness. A zero thickness makes it infinite.
        /// </summary>
        public double D_t => OuterDiameter / Thickness;

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(PipeShape.TryConstruct(OuterDiameter, InnerDiameter));
        }
    }
}
