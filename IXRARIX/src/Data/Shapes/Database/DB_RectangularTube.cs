/*
 * Holds a rectangular or square HSS record. The common values go to DB_Section, and this
 * constructor stores the published Cw, plastic moduli, C and width-to-thickness ratios. Because
 * the section is doubly symmetric, the centroid is set at mid-width and mid-depth and the shear
 * center stays at 0.0.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A rectangular or square HSS with its design wall thickness and published values.
    /// </summary>
    public class DB_RectangularTube : DB_Section, IRolledRectangularTube
    {
        public DB_RectangularTube(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double width, double depth,
            double cw, double zx, double zy, double thickness, double c, double b_t, double ht_t, double insideFillet,
            double outsideFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, width, depth,
                  cw, zx, zy, thickness, c, b_t, ht_t, insideFillet, outsideFillet)
        {
            Width = width;
            Depth = depth;
            CentroidX = width / 2.0;
            CentroidY = depth / 2.0;
            mCw = cw;
            Zx = zx;
            Zy = zy;
            Thickness = thickness;
            // C, B_t and Ht_t are kept as published. Unlike DB_Pipe's C, they are not derived from
            // J or from the dimensions.
            C = c;
            B_t = b_t;
            Ht_t = ht_t;
            InsideFillet = insideFillet;
            OutsideFillet = outsideFillet;
        }

        public double Thickness { get; }
        public double C { get; }
        public double B_t { get; }
        public double Ht_t { get; }
        public double InsideFillet { get; }
        public double OutsideFillet { get; }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            // The outline takes depth, width, wall thickness and both fillets; C and the ratios do
            // not affect it.
            return Geometry(RolledTubeShape.TryConstruct(Depth, Width, Thickness, InsideFillet, OutsideFillet));
        }
    }
}
