using System;
using System.Collections.Generic;

using IXRARIX.Core.Interfaces;

namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// Integrals over a four-node quadrilateral of a field interpolated bilinearly from its node
    /// values (2x2 Gauss points, exact for these integrands on parallelograms).
    /// </summary>
    public static class QuadIntegration
    {
        public static double Integrate(double[] values, IReadOnlyList<IPoint3D> nodes)
        {
            return Sum(values, nodes, (x, y) => 1.0);
        }

        /// <summary>
        /// The integral of x times the field.
        /// </summary>
        public static double IntegrateX(double[] values, IReadOnlyList<IPoint3D> nodes)
        {
            return Sum(values, nodes, (x, y) => x);
        }

        /// <summary>
        /// The integral of y times the field.
        /// </summary>
        public static double IntegrateY(double[] values, IReadOnlyList<IPoint3D> nodes)
        {
            return Sum(values, nodes, (x, y) => y);
        }

        private static double Sum(double[] values, IReadOnlyList<IPoint3D> nodes, Func<double, double, double> weight)
        {
            double[] sx = { -1, 1, 1, -1 }, sy = { -1, -1, 1, 1 };
            double g = 1.0 / Math.Sqrt(3.0), sum = 0.0;
            for (int p = 0; p < 4; p++)
            {
                double xi = sx[p] * g, eta = sy[p] * g;
                double x = 0, y = 0, f = 0, j11 = 0, j12 = 0, j21 = 0, j22 = 0;
                for (int i = 0; i < 4; i++)
                {
                    double n = 0.25 * (1 + sx[i] * xi) * (1 + sy[i] * eta);
                    double dxi = 0.25 * sx[i] * (1 + sy[i] * eta), deta = 0.25 * sy[i] * (1 + sx[i] * xi);
                    x += n * nodes[i].X;
                    y += n * nodes[i].Y;
                    f += n * values[i];
                    j11 += dxi * nodes[i].X;
                    j12 += dxi * nodes[i].Y;
                    j21 += deta * nodes[i].X;
                    j22 += deta * nodes[i].Y;
                }
                sum += f * weight(x, y) * (j11 * j22 - j12 * j21);
            }
            return sum;
        }
    }
}
