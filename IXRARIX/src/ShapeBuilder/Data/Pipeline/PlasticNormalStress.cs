/*
 * Finds the strain plane that lets a cross-section, with yield-limited materials, carry a given
 * axial load and two centroidal moments, then reports nodal stresses over the mesh. CalcStress
 * builds an instance holding the input and cancellation token and calls Work, which asks
 * FindStrainField for an axial strain and two curvatures. The solver calls Integrate many times,
 * and Integrate sums stress over every element in parallel. Stress turns each node's strain into a
 * stress within the material's limits. A solution is used only if the solver reports success and
 * ValidateSolution finds that the integrated forces match the targets within tolerance.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline {
    using System;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.Engineering;
    using Core.Engineering.MeshResults;
    using Core.Mesher;
    using Core.Utility;
    using IXRARIX.Data.Materials;
    using FEA.ShapeAnalysis;

    class PlasticNormalStress {
        readonly CancellationToken mCancel;
        readonly NormalStressInput mInput;

        public static MeshResult CalcStress(EngineShapeLoad load, NormalStressInput input, CancellationToken cancel) {
            var me = new PlasticNormalStress(input, cancel);
            return me.Work(load);
        }
        PlasticNormalStress(NormalStressInput input, CancellationToken cancel) {
            mInput = input;
            mCancel = cancel;
        }
        MeshResult Work(EngineShapeLoad load) {
            // Null when the solver fails or its answer misses the loads; no result is returned then.
            var field = FindStrainField(load.P, load.CentroidalMx, load.CentroidalMy);
            if (field == null)
                return null;
            var (ea, kx, ky) = field.Value;
            // Each element gets a QuadResult filled for corners 0 to 3, so every element is
            // treated as a four-node quad, and all elements share the same ea, kx and ky.
            return new MeshResult(mInput.Mesh,
                                  Enumerable.Range(0, mInput.Mesh.ElementCount)
                                            .Select(plate => CalcPlateResult(plate)).ToImmutableList());

            QuadResult CalcPlateResult(int iPlate) 
                => Enumerable.Range(0, 4)
                             .Aggregate(QuadResult.Zero,
                                        (result, inode)
                                            => result.With(inode, Stress(ea, kx, ky, iPlate, inode)));
        }

        (double ea, double kx, double ky)? FindStrainField(double pTarget, double mxTarget, double myTarget) {
            // Axial strain is kept within ±0.01 and each curvature within ±0.1, ten times the
            // strain limit. The search starts from zero strain and uses 1e-6 as the numerical
            // differentiation step.
            var eaLimit = 0.01;
            var diff = 10 * eaLimit;
            alglib.minlmcreatev(3, 3, new double[] {0, 0, 0}, 1e-6, out var controls);
            alglib.minlmsetbc(controls, new double[] {-eaLimit, -diff, -diff}, new double[] {eaLimit, diff, diff});
            // Stops when the step falls below 1e-12. A zero iteration count sets no iteration
            // limit.
            alglib.minlmsetcond(controls, 1e-12, 0);
            // Scales match the sizes of the bounds, so strain and curvatures are weighted alike
            // during the search.
            alglib.minlmsetscale(controls, new double[] {.01, .1, .1});
            alglib.minlmoptimize(controls,
                                 (double[] vars, double[] fi, object obj) => {
                                     var ea = vars[0];
                                     var kx = vars[1];
                                     var ky = vars[2];
                                     (var integratedP, var integratedMx, var integratedMy) = Integrate(ea, kx, ky);
                                     // The three residuals are the integrated forces minus their
                                     // targets, and the solver drives all three toward zero.
                                     fi[0] = integratedP - pTarget;
                                     fi[1] = integratedMx - mxTarget;
                                     fi[2] = integratedMy - myTarget;
                                 },
                                 null,
                                 this);

            alglib.minlmresults(controls, out var solution, out var report);
            // A positive termination code means the solver converged. Convergence only means a
            // least-squares minimum, which can miss the loads when the stress limits stop the
            // section from carrying them, so the answer is checked again.
            if (report.terminationtype > 0) {
                var ea = solution[0];
                var kx = solution[1];
                var ky = solution[2];
                if (ValidateSolution(ea, kx, ky, pTarget, mxTarget, myTarget)) {
                    return (ea, kx, ky);
                }
            }

            return null;
        }

        bool ValidateSolution(double ea, double kx, double ky, double pTarget, double mxTarget, double myTarget) {
            (var actualP, var actualMx, var actualMy) = Integrate(ea, kx, ky);
            return Equal(actualP, pTarget) && EqualMoment(actualMx, mxTarget) && EqualMoment(actualMy, myTarget);
        }

        (double p, double mx, double my) Integrate(double ea, double kx, double ky) {
            var p = 0.0;
            var mx = 0.0;
            var my = 0.0;
            var lockObj = new object();
            // Each worker keeps its own running totals, and the lock merges them once per worker,
            // so the shared sums never race.
            Parallel.For(0, 
                         mInput.Mesh.ElementCount,
                         () => (p: 0.0, mx: 0.0, my: 0.0),
                         (i, loopState, localTotals) => {
                             var stress = 
                                 new[] { Stress(ea, kx, ky, i, 0), Stress(ea, kx, ky, i, 1), Stress(ea, kx, ky, i, 2), Stress(ea, kx, ky, i, 3) };
                             var nodes = mInput.Mesh.Elements[i].CornerPoints.ToList();

                             localTotals.p +=   QuadIntegration.Integrate(stress, nodes);
                             // IntegrateX feeds my and IntegrateY feeds mx, pairing each with the
                             // curvature Stress applies to that coordinate: ky with x, kx with y.
                             localTotals.my +=  QuadIntegration.IntegrateX(stress, nodes);
                             localTotals.mx +=  QuadIntegration.IntegrateY(stress, nodes);
                             return localTotals;
                         },
                         localTotals => {
                             lock (lockObj) {
                                 p += localTotals.p;
                                 mx += localTotals.mx;
                                 my += localTotals.my;
                             }
                         });
            // The returned my is negated, so the solver and the validator compare -my against
            // myTarget.
            return (p, mx, -my);
        }

        double Stress(double ea, double kx, double ky, int iElement, int iNode) {
            // Cancellation is checked on every nodal stress, so a long solver run stops promptly
            // with an exception from Integrate or Work.
            mCancel.ThrowIfCancellationRequested();
            var node = mInput.Mesh.Elements[iElement].Node(iNode);
            // Coordinates are measured from the centroid, so ea is the strain at the centroid.
            var x = node.X - mInput.Properties.CentroidX;
            var y = node.Y - mInput.Properties.CentroidY;
            var strain = ea + ky * x + kx * y;
            var material = mInput.ElementInfo[iElement].Material;
            // Example: with E = 29000 and strain 0.002, noBounds is 58. An IYield material with
            // FyMin 50 passes 58 to Bound with the range -50 to 50, and an Aluminum passes the
            // range -Fcy to Fty.
            var noBounds = material.E * strain;
            if (material is Aluminum aluminum) {
                var stress = noBounds.Bound(-aluminum.Fcy, aluminum.Fty);
                return stress;
            } else if (material is IYield yield) {
                var stress = noBounds.Bound(-yield.FyMin, yield.FyMin);
                return stress;
            } else {
                return noBounds;
            }
        }

        static bool Equal(double actual, double target) => Equal(actual, target, 1);
        static bool EqualMoment(double actual, double target) => Equal(actual, target, 12);
        /// <summary>
        /// Tolerance is 1% of the target but never below absTol. A target P of 500 allows ±5, and a
        /// target P of 50 allows ±1. Moments use a floor of 12.
        /// </summary>
        static bool Equal(double actual, double target, double absTol) {
            var relTol = Math.Max(Math.Abs(target) * .01, absTol);
            return Math.Abs(actual - target) <= relTol;
        }
    }
}
