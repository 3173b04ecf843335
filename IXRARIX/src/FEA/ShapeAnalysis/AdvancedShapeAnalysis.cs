using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;

namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// The advanced analysis of a meshed single-material section: torsion constant, warping
    /// constant, shear centre and mono-symmetry factor, with the torsion, warping and flexural
    /// shear fields for the load.
    /// </summary>
    public static class AdvancedShapeAnalysis
    {
        /// <summary>
        /// Returns null on success, otherwise the reason it failed (the outputs are then null).
        /// The angle (radians) and I1 are those of the major principal axis; (centroidX, centroidY)
        /// is the centroid the results are placed about.
        /// </summary>
        public static string Run(Mesh mesh, double principalAngle, double i1, double centroidX, double centroidY, IMeshArea area, IEngineLoadSource load,
            EventTaskProgress progress, Action checkCancel, out AdvancedShapeProperties properties, out ShapeMeshResults meshResults)
        {
            Debugging.AssertObject(mesh, nameof(mesh) + " sent to " + nameof(Run));
            Debugging.AssertObject(area, nameof(area) + " sent to " + nameof(Run));
            Debugging.AssertObject(load, nameof(load) + " sent to " + nameof(Run));
            properties = null;
            meshResults = null;
            if (mesh.ElementCount == 0)
            {
                return "There is no mesh to analyze.";
            }
            if (progress != null)
            {
                progress.ProgressMessage = "Calculating torsion and warping properties.";
                progress.Cycle = true;
            }

            double[] x = mesh.Nodes.Select(n => n.X - centroidX).ToArray();
            double[] y = mesh.Nodes.Select(n => n.Y - centroidY).ToArray();
            int[][] quads = mesh.Elements.Select(e => Enumerable.Range(0, 4).Select(i => e.Node(i).Index).ToArray()).ToArray();
            var solver = new SectionSolver(x, y, quads, area.Material?.Nu ?? 0.0, checkCancel);
            string error = solver.Solve();
            if (error != null)
            {
                return error;
            }

            double xs = solver.XCentroid + solver.XShear, ys = solver.YCentroid + solver.YShear;
            var section = new GruttmannSectionProperties(solver.Area, solver.XCentroid, solver.YCentroid, solver.Ixx, solver.Iyy, solver.Ixy, xs, ys, solver.Cw, solver.J);
            // Mono-symmetry factor: (1 / I1) ∫ v (u² + v²) dA - 2 v0, in principal axes through the
            // centroid, v0 being the shear centre's distance from the major axis.
            double v0 = -solver.XShear * Math.Sin(principalAngle) + solver.YShear * Math.Cos(principalAngle);
            double beta1 = i1 > 0.0 ? solver.IntegrateRotated(principalAngle, (u, v) => v * (u * u + v * v)) / i1 - 2.0 * v0 : 0.0;
            try
            {
                properties = new AdvancedShapeProperties(section, beta1, centroidX, centroidY);
            }
            catch (IXRARIXException e)
            {
                return e.Message;
            }

            checkCancel?.Invoke();
            EngineShapeLoad forces = load.GetTotalMoments(properties.ShearCenterX, properties.ShearCenterY, centroidX, centroidY, principalAngle);
            load.GlobalShears(principalAngle, out double vx, out double vy);
            var (tauXZ, tauYZ, warp, flexXZ, flexYZ) = solver.NodalFields(forces.T, vx, vy);
            double[][] totalXZ = Add(tauXZ, flexXZ), totalYZ = Add(tauYZ, flexYZ);
            double[][] resultant = totalXZ.Select((q, e) => q.Select((v, k) => Math.Sqrt(v * v + totalYZ[e][k] * totalYZ[e][k])).ToArray()).ToArray();

            MeshResult Field(double[][] values) => new MeshResult(mesh, values.Select(q => new QuadResult(q[0], q[1], q[2], q[3])).ToImmutableList());
            meshResults = new ShapeMeshResults(new Dictionary<AdvResult, MeshResult>
            {
                [AdvResult.StVenantTauXZ] = Field(tauXZ),
                [AdvResult.StVenantTauYZ] = Field(tauYZ),
                [AdvResult.WarpingFunction] = Field(warp),
                [AdvResult.FlexuralShearStressXZ] = Field(flexXZ),
                [AdvResult.FlexuralShearStressYZ] = Field(flexYZ),
                [AdvResult.TotalCombinedShearStressXZ] = Field(totalXZ),
                [AdvResult.TotalCombinedShearStressYZ] = Field(totalYZ),
                [AdvResult.ResultantShearStress] = Field(resultant),
            });
            return null;
        }

        private static double[][] Add(double[][] a, double[][] b)
        {
            return a.Select((q, e) => q.Select((v, k) => v + b[e][k]).ToArray()).ToArray();
        }
    }
}
