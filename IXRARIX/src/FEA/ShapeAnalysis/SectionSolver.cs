/*
 * Works out the section constants and stress fields of a quadrilateral mesh. Solve runs first: it
 * integrates area and centroid, shifts the node coordinates to the centroid, and computes moments
 * of inertia. It then assembles one Laplacian stiffness matrix shared by three load vectors and
 * solves for the warping function mOmega and the shear functions mPsi and mPhi by preconditioned
 * conjugate gradients. From these it derives J, the shear centre, the shear-centre warping
 * function and Cw. NodalFields and IntegrateRotated read that state, so they are only meaningful
 * after Solve has returned null.
 */
using System;
using System.Collections.Generic;

using MathNet.Numerics.LinearAlgebra.Double;

namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// Finite-element solution of the St. Venant torsion and flexural shear problems on a mesh of
    /// four-node quadrilaterals (bilinear, 2x2 Gauss points). The centroid is found first and the
    /// coordinates moved to it. The shear functions follow the elastic formulation with Poisson's
    /// ratio.
    /// </summary>
    internal class SectionSolver
    {
        /// <summary>
        /// The 2x2 Gauss abscissa, about 0.577; each Gauss weight is 1, so a point's weight is just
        /// its Jacobian determinant.
        /// </summary>
        private static readonly double smGaussPoint = 1.0 / Math.Sqrt(3.0);
        /// <summary>
        /// Corner signs of nodes 0 to 3 in natural coordinates, counterclockwise from (-1,-1). They
        /// serve as shape-function signs, as Gauss point signs, and in NodalFields as the node
        /// positions themselves.
        /// </summary>
        private static readonly double[] smXi = { -1.0, 1.0, 1.0, -1.0 };
        private static readonly double[] smEta = { -1.0, -1.0, 1.0, 1.0 };

        /// <summary>
        /// Held by reference and shifted in place by Solve, so the caller's arrays end up
        /// centroidal too.
        /// </summary>
        private readonly double[] mX;
        private readonly double[] mY;
        private readonly int[][] mQuads;
        private readonly double mNu;
        private readonly Action mCheckCancel;

        public SectionSolver(double[] x, double[] y, int[][] quads, double nu, Action checkCancel)
        {
            mX = x;
            mY = y;
            mQuads = quads;
            mNu = nu;
            // A no-op default lets every step call it without a null check.
            mCheckCancel = checkCancel ?? (() => { });
        }

        /// <summary>
        /// All set by Solve. XCentroid and YCentroid are in the input coordinates; the inertia
        /// values, J, Cw and the shear offsets are about the centroid.
        /// </summary>
        public double Area { get; private set; }
        public double XCentroid { get; private set; }
        public double YCentroid { get; private set; }
        /// <summary>Integral of y squared.</summary>
        public double Ixx { get; private set; }
        /// <summary>Integral of x squared.</summary>
        public double Iyy { get; private set; }
        public double Ixy { get; private set; }
        public double J { get; private set; }
        public double Cw { get; private set; }
        /// <summary>Shear centre relative to the centroid.</summary>
        public double XShear { get; private set; }
        public double YShear { get; private set; }

        /// <summary>Warping function about the shear centre with zero mean, at the nodes.</summary>
        public double[] Warping { get; private set; }

        /// <summary>
        /// Nodal solutions: mOmega is warping about the centroid from the torsion load, while mPsi
        /// and mPhi are the shear functions NodalFields scales by vx and vy.
        /// </summary>
        private double[] mOmega;
        private double[] mPsi;
        private double[] mPhi;

        /// <summary>
        /// Shape functions and their global derivatives at (xi, eta) of quad e; returns the Jacobian
        /// determinant.
        /// </summary>
        private double Shape(int e, double xi, double eta, double[] n, double[] dx, double[] dy)
        {
            // Inverting the Jacobian gives dN/dx = (j22 dN/dxi - j12 dN/deta) / det. For a 2 by 2
            // axis-aligned square, j11 = j22 = 1 and j12 = j21 = 0, so det = 1 and the natural
            // derivatives pass through unchanged.
            int[] q = mQuads[e];
            double[] dxi = new double[4], deta = new double[4];
            for (int i = 0; i < 4; i++)
            {
                n[i] = 0.25 * (1 + smXi[i] * xi) * (1 + smEta[i] * eta);
                dxi[i] = 0.25 * smXi[i] * (1 + smEta[i] * eta);
                deta[i] = 0.25 * smEta[i] * (1 + smXi[i] * xi);
            }
            double j11 = 0, j12 = 0, j21 = 0, j22 = 0;
            for (int i = 0; i < 4; i++)
            {
                j11 += dxi[i] * mX[q[i]];
                j12 += dxi[i] * mY[q[i]];
                j21 += deta[i] * mX[q[i]];
                j22 += deta[i] * mY[q[i]];
            }
            double det = j11 * j22 - j12 * j21;
            for (int i = 0; i < 4; i++)
            {
                dx[i] = (j22 * dxi[i] - j12 * deta[i]) / det;
                dy[i] = (-j21 * dxi[i] + j11 * deta[i]) / det;
            }
            return det;
        }

        private IEnumerable<(int E, double[] N, double[] Dx, double[] Dy, double W, double X, double Y)> GaussPoints()
        {
            // Enumerated lazily, so coordinates are read anew on every pass; passes after the
            // shift in Solve yield centroidal X and Y. Fresh arrays per point keep yielded tuples
            // independent.
            for (int e = 0; e < mQuads.Length; e++)
            {
                for (int g = 0; g < 4; g++)
                {
                    double[] n = new double[4], dx = new double[4], dy = new double[4];
                    double w = Shape(e, smXi[g] * smGaussPoint, smEta[g] * smGaussPoint, n, dx, dy);
                    double x = 0, y = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        x += n[i] * mX[mQuads[e][i]];
                        y += n[i] * mY[mQuads[e][i]];
                    }
                    yield return (e, n, dx, dy, w, x, y);
                }
            }
        }

        /// <summary>
        /// Returns null on success or a message. The coordinates are moved to the centroid first.
        /// </summary>
        public string Solve()
        {
            double a = 0, qx = 0, qy = 0;
            foreach (var p in GaussPoints())
            {
                // Clockwise node order or a collapsed quad gives a non-positive determinant, which
                // would make area and weights wrong.
                if (p.W <= 0.0)
                {
                    return "The mesh has an inverted element.";
                }
                // Square from (0,0) to (2,2): four points of weight 1 give area 4, and qx = qy =
                // 4, so the centroid is (1,1).
                a += p.W;
                qx += p.W * p.X;
                qy += p.W * p.Y;
            }
            Area = a;
            XCentroid = qx / a;
            YCentroid = qy / a;
            // Moving to the centroid makes the first moments of x and y zero, which the inertia
            // sums, the loads and the later mean removal rely on.
            for (int i = 0; i < mX.Length; i++)
            {
                mX[i] -= XCentroid;
                mY[i] -= YCentroid;
            }
            double ixx = 0, iyy = 0, ixy = 0;
            foreach (var p in GaussPoints())
            {
                ixx += p.W * p.Y * p.Y;
                iyy += p.W * p.X * p.X;
                ixy += p.W * p.X * p.Y;
            }
            (Ixx, Iyy, Ixy) = (ixx, iyy, ixy);

            int n = mX.Length;
            // Keyed by row times n plus column as a long so the product cannot overflow int.
            // Summing here leaves one entry per (i, j) for OfIndexed.
            var stiffness = new Dictionary<long, double>();
            double[] fw = new double[n], fpsi = new double[n], fphi = new double[n];
            foreach (var p in GaussPoints())
            {
                int[] q = mQuads[p.E];
                // With r = x² - y² and s = 2xy, d1, d2, h1 and h2 are the Poisson terms of the two
                // shear problems; NodalFields rebuilds the same terms to subtract them from the
                // gradients.
                double r = p.X * p.X - p.Y * p.Y, s = 2.0 * p.X * p.Y;
                double d1 = ixx * r - ixy * s, d2 = ixy * r + ixx * s;
                double h1 = -ixy * r + iyy * s, h2 = -iyy * r - ixy * s;
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        long key = (long)q[i] * n + q[j];
                        stiffness.TryGetValue(key, out double k);
                        stiffness[key] = k + p.W * (p.Dx[i] * p.Dx[j] + p.Dy[i] * p.Dy[j]);
                    }
                    // Weak form of the torsion load, the integral of y dN/dx - x dN/dy.
                    fw[q[i]] += p.W * (p.Y * p.Dx[i] - p.X * p.Dy[i]);
                    fpsi[q[i]] += p.W * (mNu / 2.0 * (p.Dx[i] * d1 + p.Dy[i] * d2) + 2.0 * (1.0 + mNu) * p.N[i] * (ixx * p.X - ixy * p.Y));
                    fphi[q[i]] += p.W * (mNu / 2.0 * (p.Dx[i] * h1 + p.Dy[i] * h2) + 2.0 * (1.0 + mNu) * p.N[i] * (iyy * p.Y - ixy * p.X));
                }
            }
            mCheckCancel();

            // The problems are pure Neumann problems: node 0 is held at zero and the mean is
            // removed afterwards.
            var entries = new List<Tuple<int, int, double>>(stiffness.Count);
            foreach (var (key, value) in stiffness)
            {
                // Row and column 0 are dropped and a unit diagonal added below, so node 0 is
                // decoupled. SolveSystem also zeroes its load, which keeps its value at exactly 0.
                int i = (int)(key / n), j = (int)(key % n);
                if (i == 0 || j == 0)
                {
                    continue;
                }
                entries.Add(Tuple.Create(i, j, value));
            }
            entries.Add(Tuple.Create(0, 0, 1.0));
            var matrix = SparseMatrix.OfIndexed(n, n, entries);

            // All three systems share the same matrix; a null from any of them is reported once
            // after all three have run.
            mOmega = SolveSystem(matrix, fw);
            mCheckCancel();
            mPsi = SolveSystem(matrix, fpsi);
            mCheckCancel();
            mPhi = SolveSystem(matrix, fphi);
            if (mOmega == null || mPsi == null || mPhi == null)
            {
                return "The torsion and shear equations did not converge.";
            }
            // Subtracting a constant leaves the gradients, and so J and the stresses, unchanged
            // while fixing the arbitrary level set by node 0.
            RemoveMean(mOmega);
            RemoveMean(mPsi);
            RemoveMean(mPhi);

            double jt = 0, iwx = 0, iwy = 0;
            foreach (var p in GaussPoints())
            {
                int[] q = mQuads[p.E];
                double w = 0, wx = 0, wy = 0;
                for (int i = 0; i < 4; i++)
                {
                    w += p.N[i] * mOmega[q[i]];
                    wx += p.Dx[i] * mOmega[q[i]];
                    wy += p.Dy[i] * mOmega[q[i]];
                }
                // J is the integral of x² + y² + x dω/dy - y dω/dx.
                jt += p.W * (p.X * p.X + p.Y * p.Y + p.X * wy - p.Y * wx);
                iwx += p.W * w * p.X;
                iwy += p.W * w * p.Y;
            }
            J = jt;
            // The pole about which the warping function is orthogonal to x and y.
            double det = ixx * iyy - ixy * ixy;
            // Solves the 2 by 2 system Ixy·XShear - Iyy·YShear = -iwx and Ixx·XShear - Ixy·YShear
            // = -iwy, whose determinant is det; these make ω - YShear·x + XShear·y orthogonal to x
            // and y.
            XShear = (ixy * iwx - iyy * iwy) / det;
            YShear = (ixx * iwx - ixy * iwy) / det;

            Warping = new double[n];
            for (int i = 0; i < n; i++)
            {
                Warping[i] = mOmega[i] - YShear * mX[i] + XShear * mY[i];
            }
            // Since x and y integrate to zero about the centroid, subtracting the mean keeps that
            // orthogonality.
            RemoveMean(Warping);
            double cw = 0;
            foreach (var p in GaussPoints())
            {
                double w = 0;
                for (int i = 0; i < 4; i++)
                {
                    w += p.N[i] * Warping[mQuads[p.E][i]];
                }
                // Cw is the integral of the squared shear-centre warping function.
                cw += p.W * w * w;
            }
            Cw = cw;
            return null;
        }

        private void RemoveMean(double[] field)
        {
            double sum = 0;
            foreach (var p in GaussPoints())
            {
                for (int i = 0; i < 4; i++)
                {
                    sum += p.W * p.N[i] * field[mQuads[p.E][i]];
                }
            }
            // Bilinear shape functions sum to 1, so subtracting the constant mean from every node
            // makes the field's integral zero.
            double mean = sum / Area;
            for (int i = 0; i < field.Length; i++)
            {
                field[i] -= mean;
            }
        }

        /// <summary>
        /// Conjugate gradients with a diagonal preconditioner on the symmetric positive definite
        /// matrix; null when it does not converge.
        /// </summary>
        private static double[] SolveSystem(SparseMatrix matrix, double[] load)
        {
            int n = load.Length;
            // A MathNet SparseMatrix keeps compressed-row storage, so its row pointers, columns
            // and values are read directly.
            var storage = (MathNet.Numerics.LinearAlgebra.Storage.SparseCompressedRowMatrixStorage<double>)matrix.Storage;
            int[] rows = storage.RowPointers, cols = storage.ColumnIndices;
            double[] values = storage.Values;
            double[] diagonal = new double[n];
            for (int i = 0; i < n; i++)
            {
                for (int k = rows[i]; k < rows[i + 1]; k++)
                {
                    if (cols[k] == i)
                    {
                        diagonal[i] = values[k];
                    }
                }
            }
            void Multiply(double[] v, double[] result)
            {
                for (int i = 0; i < n; i++)
                {
                    double sum = 0;
                    for (int k = rows[i]; k < rows[i + 1]; k++)
                    {
                        sum += values[k] * v[cols[k]];
                    }
                    result[i] = sum;
                }
            }
            double Dot(double[] a, double[] b)
            {
                double sum = 0;
                for (int i = 0; i < n; i++)
                {
                    sum += a[i] * b[i];
                }
                return sum;
            }

            double[] x = new double[n], r = (double[])load.Clone(), z = new double[n], p = new double[n], ap = new double[n];
            // Zeroing the residual at node 0 keeps z, p and the product at that node zero, since
            // its row holds only the unit diagonal, so x[0] stays 0.
            r[0] = 0.0;
            double norm = Math.Sqrt(Dot(r, r));
            // A zero load returns the zero field at once, which also avoids dividing by zero
            // below.
            if (norm == 0.0)
            {
                return x;
            }
            for (int i = 0; i < n; i++)
            {
                z[i] = r[i] / diagonal[i];
                p[i] = z[i];
            }
            double rz = Dot(r, z);
            // At most 10n + 100 iterations, so 500 nodes allow 5100. Convergence means the
            // residual norm falls to 1e-12 of its starting value.
            for (int iteration = 0; iteration < 10 * n + 100; iteration++)
            {
                Multiply(p, ap);
                double alpha = rz / Dot(p, ap);
                for (int i = 0; i < n; i++)
                {
                    x[i] += alpha * p[i];
                    r[i] -= alpha * ap[i];
                }
                if (Math.Sqrt(Dot(r, r)) <= 1e-12 * norm)
                {
                    return x;
                }
                for (int i = 0; i < n; i++)
                {
                    z[i] = r[i] / diagonal[i];
                }
                double next = Dot(r, z);
                for (int i = 0; i < n; i++)
                {
                    // next / rz is the conjugate-gradient update factor for the new search
                    // direction.
                    p[i] = z[i] + next / rz * p[i];
                }
                rz = next;
            }
            return null;
        }

        /// <summary>
        /// Field values at the four nodes of every element: St. Venant shear stresses for a torque,
        /// the warping function, and the flexural shear stresses for shears vx and vy.
        /// </summary>
        public (double[][] TauXZ, double[][] TauYZ, double[][] Warp, double[][] FlexXZ, double[][] FlexYZ) NodalFields(double torque, double vx, double vy)
        {
            int count = mQuads.Length;
            double[][] txz = new double[count][], tyz = new double[count][], warp = new double[count][], fxz = new double[count][], fyz = new double[count][];
            // Shared denominator 2(1 + ν)(Ixx·Iyy - Ixy²) of both flexural terms.
            double delta = 2.0 * (1.0 + mNu) * (Ixx * Iyy - Ixy * Ixy);
            double[] n = new double[4], dx = new double[4], dy = new double[4];
            for (int e = 0; e < count; e++)
            {
                int[] q = mQuads[e];
                txz[e] = new double[4]; tyz[e] = new double[4]; warp[e] = new double[4]; fxz[e] = new double[4]; fyz[e] = new double[4];
                for (int k = 0; k < 4; k++)
                {
                    // Evaluates at the corner itself, so derivatives are taken inside element e; a
                    // node shared by several elements can get a different stress from each. Shape
                    // overwrites all of n, dx and dy each call, so the arrays are reused.
                    Shape(e, smXi[k], smEta[k], n, dx, dy);
                    double x = mX[q[k]], y = mY[q[k]];
                    double wx = 0, wy = 0, px = 0, py = 0, hx = 0, hy = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        wx += dx[i] * mOmega[q[i]]; wy += dy[i] * mOmega[q[i]];
                        px += dx[i] * mPsi[q[i]]; py += dy[i] * mPsi[q[i]];
                        hx += dx[i] * mPhi[q[i]]; hy += dy[i] * mPhi[q[i]];
                    }
                    double r = x * x - y * y, s = 2.0 * x * y;
                    double d1 = Ixx * r - Ixy * s, d2 = Ixy * r + Ixx * s;
                    double h1 = -Ixy * r + Iyy * s, h2 = -Iyy * r - Ixy * s;
                    // τxz = T/J (dω/dx - y) and τyz = T/J (dω/dy + x).
                    txz[e][k] = torque / J * (wx - y);
                    tyz[e][k] = torque / J * (wy + x);
                    warp[e][k] = Warping[q[k]];
                    // Each flexural stress adds the vx and vy parts, each a shear-function
                    // gradient less its Poisson term, over delta.
                    fxz[e][k] = vx / delta * (px - mNu / 2.0 * d1) + vy / delta * (hx - mNu / 2.0 * h1);
                    fyz[e][k] = vx / delta * (py - mNu / 2.0 * d2) + vy / delta * (hy - mNu / 2.0 * h2);
                }
            }
            return (txz, tyz, warp, fxz, fyz);
        }

        /// <summary>
        /// Integral over the section of f(u, v) where (u, v) are the centroidal coordinates rotated
        /// by the angle.
        /// </summary>
        public double IntegrateRotated(double angle, Func<double, double, double> f)
        {
            // Rotates axes by the angle: u = x cos + y sin, v = -x sin + y cos. At π/2, u = y and
            // v = -x.
            double c = Math.Cos(angle), s = Math.Sin(angle), sum = 0;
            foreach (var p in GaussPoints())
            {
                sum += p.W * f(p.X * c + p.Y * s, -p.X * s + p.Y * c);
            }
            return sum;
        }
    }
}
