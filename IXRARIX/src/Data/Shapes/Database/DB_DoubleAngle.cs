/*
 * Holds two rolled angles placed back to back. The common values go to DB_Section, and this
 * constructor stores the published ro, the dimensions and the fillets. The pair is symmetric about
 * its vertical axis, so the centroid sits at mid-width and the shear center is offset only
 * vertically.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// Two rolled angles back to back with their horizontal legs at the bottom; width is the
    /// overall width including the spacing, ro the published polar radius of gyration.
    /// </summary>
    public class DB_DoubleAngle : DB_Section, IRolledDoubleAngle
    {
        public DB_DoubleAngle(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double width, double depth,
            double centroidY, double cw, double ro, double zx, double zy, double thickness, double spacing,
            double centerFillet, double edgeFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, width, depth,
                  centroidY, cw, ro, zx, zy, thickness, spacing, centerFillet, edgeFillet)
        {
            Width = width;
            Depth = depth;
            CentroidX = width / 2.0;
            CentroidY = centroidY;
            mCw = cw;
            // Setting ro makes DB_Section's Ro return it instead of deriving a value from the
            // shear center offset and Ip.
            mRo = ro;
            Zx = zx;
            Zy = zy;
            Thickness = thickness;
            Spacing = spacing;
            CenterFillet = centerFillet;
            EdgeFillet = edgeFillet;
            // The shear center lies at half the leg thickness above the bottom edge, measured from
            // the centroid. With thickness 0.5 and centroidY 1.2 this gives 0.25 − 1.2 = −0.95,
            // below the centroid.
            ShearCenterY = thickness / 2.0 - centroidY;
        }

        public double Thickness { get; }
        public double Spacing { get; }
        public double CenterFillet { get; }
        public double EdgeFillet { get; }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(RolledDoubleAngleShape.TryConstruct(Depth, Width, Thickness, CenterFillet, EdgeFillet, Spacing));
        }
    }
}
