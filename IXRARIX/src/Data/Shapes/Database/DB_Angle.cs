using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A rolled angle with its heel at the bottom left, the vertical leg the depth and the
    /// horizontal leg the width. The shear center is where the leg centre lines meet.
    /// </summary>
    public class DB_Angle : DB_Section, IRolledAngle
    {
        public DB_Angle(string name, bool isBuilderShape, string database, string category, string material,
            double area, double ix, double iy, double j, double shearArea1, double shearArea2, double i2, double width,
            double depth, double centroidX, double centroidY, double cw, double principalAngle, double zx, double zy,
            double thickness, double kdes, double centerFillet, double edgeFillet)
            : base(name, isBuilderShape, database, category, material, area, ix, iy, j, shearArea1, shearArea2, i2, width,
                  depth, centroidX, centroidY, cw, principalAngle, zx, zy, thickness, kdes, centerFillet, edgeFillet)
        {
            Width = width;
            Depth = depth;
            CentroidX = centroidX;
            CentroidY = centroidY;
            mCw = cw;
            Zx = zx;
            Zy = zy;
            Thickness = thickness;
            Kdes = kdes;
            CenterFillet = centerFillet;
            EdgeFillet = edgeFillet;
            ShearCenterX = thickness / 2.0 - centroidX;
            ShearCenterY = thickness / 2.0 - centroidY;
            SetPrincipal(i2, principalAngle);
        }

        public double Thickness { get; }
        public double Kdes { get; }
        public double CenterFillet { get; }
        public double EdgeFillet { get; }

        /// <summary>
        /// βw = ∫ z (w² + z²) dA / I1 − 2 z0 over the outline, w along the major and z along the
        /// minor principal axis from the centroid, z0 the shear center's z.
        /// </summary>
        public double Beta1
        {
            get
            {
                double a = PrincipalAngle, integral = 0.0;
                for (int i = 0; i < Outlines; i++)
                {
                    List<IPoint3D> points = OutlinePolygon(i).CornerPoints.ToList();
                    integral += Integrate(points, (x, y) =>
                    {
                        double w = x * Math.Cos(a) + y * Math.Sin(a), z = -x * Math.Sin(a) + y * Math.Cos(a);
                        return z * (w * w + z * z);
                    });
                }
                return integral / I1 - 2.0 * PrincipalShearCenter.Y;
            }
        }

        /// <summary>
        /// ∫ f dA over a simple polygon of either orientation: a fan of triangles from the first
        /// corner, each by the four-point rule that is exact for cubics.
        /// </summary>
        private static double Integrate(List<IPoint3D> points, Func<double, double, double> f)
        {
            double sum = 0.0, area = 0.0;
            IPoint3D p0 = points[0];
            for (int k = 1; k + 1 < points.Count; k++)
            {
                IPoint3D p1 = points[k], p2 = points[k + 1];
                double signedArea = ((p1.X - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (p1.Y - p0.Y)) / 2.0;
                double At(double u0, double u1, double u2) => f(u0 * p0.X + u1 * p1.X + u2 * p2.X, u0 * p0.Y + u1 * p1.Y + u2 * p2.Y);
                sum += signedArea * (-27.0 / 48.0 * At(1.0 / 3.0, 1.0 / 3.0, 1.0 / 3.0) +
                    25.0 / 48.0 * (At(0.6, 0.2, 0.2) + At(0.2, 0.6, 0.2) + At(0.2, 0.2, 0.6)));
                area += signedArea;
            }
            return area < 0.0 ? -sum : sum;
        }

        protected override Return<IShapeGeometry> BuildGeometry()
        {
            return Geometry(RolledAngleShape.TryConstruct(Depth, Width, Thickness, CenterFillet, EdgeFillet));
        }
    }
}
