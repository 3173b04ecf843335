/*
 * Holds the catalogue values of a rolled tee and turns its dimensions into a drawable outline. The
 * constructor hands every value to DB_Section and also stores the tee's own dimensions. From them
 * it derives the horizontal centroid, the mean web thickness and the shear center height.
 * BuildGeometry then passes depth, width, both web thicknesses, both flange thicknesses and the
 * three fillets to RolledTeeShape.TryConstruct.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A rolled tee (WT, MT, ST) with its flange at the top; centroidY is measured from the tip
    /// of the stem. The shear center is where the flange and stem centre lines meet.
    /// </summary>
    public class DB_Tee : DB_Section, IRolledTee
    {
        public DB_Tee(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double width, double depth,
            double centroidY, double cw, double zx, double zy, double kdes, double flangeThickness, double tfCenter,
            double tfEdge, double topWebThickness, double bottomWebThickness, double centerFillet, double flangeFillet,
            double webFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, width, depth,
                  centroidY, cw, zx, zy, kdes, flangeThickness, tfCenter, tfEdge, topWebThickness, bottomWebThickness,
                  centerFillet, flangeFillet, webFillet)
        {
            Width = width;
            Depth = depth;
            // The tee is symmetric about its stem, so the centroid sits at half the width: a width
            // of 8 gives 4.
            CentroidX = width / 2.0;
            CentroidY = centroidY;
            mCw = cw;
            Zx = zx;
            Zy = zy;
            Kdes = kdes;
            FlangeThickness = flangeThickness;
            FlangeCenterThickness = tfCenter;
            FlangeEdgeThickness = tfEdge;
            TopWebThickness = topWebThickness;
            BottomWebThickness = bottomWebThickness;
            CenterFillet = centerFillet;
            FlangeFillet = flangeFillet;
            WebFillet = webFillet;
            // Depth minus half the flange thickness is the height of the flange centre line above
            // the stem tip; subtracting centroidY turns that into an offset from the centroid.
            // Example: depth 10, flange 1 and centroidY 2 give 10 − 0.5 − 2 = 7.5.
            ShearCenterY = depth - flangeThickness / 2.0 - centroidY;
        }

        public double Kdes { get; }
        public double FlangeThickness { get; }
        public double FlangeCenterThickness { get; }
        public double FlangeEdgeThickness { get; }
        public double TopWebThickness { get; }
        public double BottomWebThickness { get; }
        /// <summary>
        /// The stem's thickness differs at its two ends, so the single web thickness is their mean:
        /// 0.5 and 0.4 give 0.45.
        /// </summary>
        public double WebThickness => (TopWebThickness + BottomWebThickness) / 2.0;
        public double CenterFillet { get; }
        public double FlangeFillet { get; }
        public double WebFillet { get; }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(RolledTeeShape.TryConstruct(Depth, Width, TopWebThickness, BottomWebThickness, FlangeCenterThickness,
                FlangeEdgeThickness, CenterFillet, FlangeFillet, WebFillet));
        }
    }
}
