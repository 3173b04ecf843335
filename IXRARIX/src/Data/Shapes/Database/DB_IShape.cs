/*
 * Holds a rolled I-shape record. The common values go to DB_Section with the rest of the record
 * appended in its order, and this constructor stores the dimensions, plastic moduli and flange
 * data. The section is doubly symmetric, so the centroid is at mid-width and mid-depth, and the
 * shear center keeps its 0.0 defaults in both directions.
 */
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A rolled I-shape (W, M, S, HP): published section values and the dimensions of its outline.
    /// </summary>
    public class DB_IShape : DB_Section, IRolledIShape
    {
        public DB_IShape(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double width, double depth,
            double cw, double wfAverage, double tw, double zx, double zy, double wfTransition, double? wno, double? swMax,
            double tfCenter, double tfEdge, double centerFillet, double edgeFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, width, depth,
                  cw, wfAverage, tw, zx, zy, wfTransition, wno, swMax, tfCenter, tfEdge, centerFillet, edgeFillet)
        {
            Width = width;
            Depth = depth;
            mCw = cw;
            // The average flange thickness becomes FlangeThickness and wfTransition becomes Kdes.
            // The outline uses the separate center and edge thicknesses instead.
            FlangeThickness = wfAverage;
            WebThickness = tw;
            Zx = zx;
            Zy = zy;
            Kdes = wfTransition;
            Wno = wno;
            SwMax = swMax;
            FlangeCenterThickness = tfCenter;
            FlangeEdgeThickness = tfEdge;
            CenterFillet = centerFillet;
            EdgeFillet = edgeFillet;
            // With the centroid at the middle, SxPlus equals SxMinus and SyPlus equals SyMinus.
            // For depth 10, both x moduli are Ix / 5.
            CentroidX = width / 2.0;
            CentroidY = depth / 2.0;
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
            // Only depth, width, web thickness, the two flange thicknesses and the two fillets
            // shape the outline.
            return Geometry(RolledIShape.TryConstruct(Depth, Width, WebThickness, FlangeCenterThickness, FlangeEdgeThickness, CenterFillet, EdgeFillet));
        }
    }
}
