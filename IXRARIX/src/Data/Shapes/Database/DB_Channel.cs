/*
 * Holds a rolled channel record. The six common section values go to the DB_Section constructor,
 * which also gets the whole record in its own order, while this constructor stores the dimensions,
 * plastic moduli and flange data. The shear center is offset only along X, because ShearCenterY
 * keeps its 0.0 default. Ro and H in DB_Section therefore come from that single offset.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A rolled channel (C, MC) with its web at the left: the centroid and the shear center lie
    /// on the axis of symmetry, shearCenterX relative to the centroid (negative: left of it).
    /// </summary>
    public class DB_Channel : DB_Section, IRolledChannel
    {
        public DB_Channel(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double shearCenterX,
            double width, double depth, double centroidX, double cw, double zx, double zy, double flangeThickness,
            double webThickness, double kdes, double? wno, double? swMax, double tfCenter, double tfEdge,
            double centerFillet, double edgeFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, shearCenterX,
                  width, depth, centroidX, cw, zx, zy, flangeThickness, webThickness, kdes, wno, swMax, tfCenter, tfEdge,
                  centerFillet, edgeFillet)
        {
            // The offset is measured from the centroid, so a negative shearCenterX puts the shear
            // center toward the web.
            ShearCenterX = shearCenterX;
            Width = width;
            Depth = depth;
            CentroidX = centroidX;
            // The channel is symmetric about its horizontal axis, so the centroid sits at
            // mid-depth. SxPlus and SxMinus then both divide Ix by depth / 2, e.g. 6.0 for a depth
            // of 12.
            CentroidY = depth / 2.0;
            mCw = cw;
            Zx = zx;
            Zy = zy;
            FlangeThickness = flangeThickness;
            WebThickness = webThickness;
            Kdes = kdes;
            Wno = wno;
            SwMax = swMax;
            FlangeCenterThickness = tfCenter;
            FlangeEdgeThickness = tfEdge;
            CenterFillet = centerFillet;
            EdgeFillet = edgeFillet;
        }

        public double FlangeThickness { get; }
        public double WebThickness { get; }
        public double Kdes { get; }
        public double? Wno { get; }
        public double? SwMax { get; }
        public double FlangeCenterThickness { get; }
        public double FlangeEdgeThickness { get; }
        public double CenterFillet { get; }
        public double EdgeFillet { get; }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            // The outline uses only these seven dimensions; Kdes, Wno and SwMax play no part in
            // it.
            return Geometry(RolledChannelShape.TryConstruct(Depth, Width, WebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet));
        }
    }
}
