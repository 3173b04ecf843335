/*
 * Holds the catalogue values of a rolled zee of one thickness and builds its outline. The
 * constructor passes everything to DB_Section and stores the zee's dimensions. It derives the
 * overall width, puts the centroid at the middle and hands the principal inertia and angle on.
 * BuildGeometry sends depth, width, the thicknesses and the fillets to
 * RolledZeeShape.TryConstruct.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A rolled zee of one thickness: two flanges of flangeWidth (web included) pointing opposite
    /// ways. It is point-symmetric, so its centroid and shear center are at the middle.
    /// </summary>
    public class DB_Zee : DB_Section, IRolledZee
    {
        public DB_Zee(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double i2, double depth,
            double cw, double principalAngle, double zx, double zy, double thickness, double kdes, double flangeWidth,
            double centerFillet, double edgeFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, i2, depth,
                  cw, principalAngle, zx, zy, thickness, kdes, flangeWidth, centerFillet, edgeFillet)
        {
            Depth = depth;
            // Each flange width includes the web, which the two flanges share, so the web counts
            // once: flanges of 3.5 with thickness 0.25 give 2 × 3.5 − 0.25 = 6.75.
            Width = 2.0 * flangeWidth - thickness;
            CentroidX = Width / 2.0;
            CentroidY = depth / 2.0;
            mCw = cw;
            Zx = zx;
            Zy = zy;
            // Web and flanges share the one thickness, so both properties hold the same value.
            WebThickness = thickness;
            FlangeThickness = thickness;
            Kdes = kdes;
            FlangeWidth = flangeWidth;
            CenterFillet = centerFillet;
            EdgeFillet = edgeFillet;
            // A zee's principal axes are turned away from x and y, so the second principal inertia
            // and its angle go to SetPrincipal separately from ix and iy.
            SetPrincipal(i2, principalAngle);
        }

        public double WebThickness { get; }
        public double FlangeThickness { get; }
        public double Kdes { get; }
        public double FlangeWidth { get; }
        public double CenterFillet { get; }
        public double EdgeFillet { get; }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(RolledZeeShape.TryConstruct(Depth, Width, FlangeThickness, WebThickness, EdgeFillet, CenterFillet));
        }
    }
}
