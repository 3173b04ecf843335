/*
 * Finds the stress a meshed section carries under an axial load and two centroidal moments, with
 * material yield limits applied. Work asks FindStrainField for a strain plane (an axial strain
 * plus two curvatures) whose integrated stresses match the load. It then evaluates Stress at the
 * four nodes of every element and collects them into a MeshResult. The solver calls Integrate
 * repeatedly, and every stress, whether during solving or afterwards, comes from Stress.
 */
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using IXRARIX.FEA.ShapeAnalysis;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using IXRARIX.Core.Engineering;
using System.Threading.Tasks;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	internal class PlasticNormalStress
	{
		/// <summary>
		/// Checked inside Stress, so cancellation can interrupt the solver mid-iteration as well as
		/// the final pass.
		/// </summary>
		private readonly CancellationToken mCancel;
		private readonly NormalStressInput mInput;

		public static MeshResult CalcStress(
			EngineShapeLoad load,
			NormalStressInput input,
			CancellationToken cancel)
		{
			var calculator = new PlasticNormalStress(input, cancel);
			return calculator.Work(load);
		}

		private PlasticNormalStress(NormalStressInput input, CancellationToken cancel)
		{
			mInput = input;
			mCancel = cancel;
		}

		private MeshResult Work(EngineShapeLoad load)
		{
			// A null field means no strain plane balances the load, and no result is returned.
			var field = FindStrainField(load.P, load.CentroidalMx, load.CentroidalMy);
			if (!field.HasValue)
				return null;
			var (ea, kx, ky) = field.Value;
			QuadResult calcPlate(int plate)
			{
				QuadResult kernel(QuadResult result, int inode)
				{
					var stress = Stress(ea, kx, ky, plate, inode);

					return result.With(inode, stress);
				}
				// Each plate's QuadResult is folded from QuadResult.Zero by setting one node's
				// stress at a time, nodes 0 to 3. The list keeps mesh element order.
				return Enumerable.Range(0, 4).Aggregate(QuadResult.Zero, kernel);
			}

			var result = new MeshResult(
				mInput.Mesh,
				Enumerable.Range(0, mInput.Mesh.ElementCount).Select(calcPlate).ToImmutableList()
			);
			return result;
		}

		private (double ea, double kx, double ky)? FindStrainField(
			double pTarget, double mxTarget, double myTarget)
		{
			var top = 0.01;
			var side = 10 * top;

			var initialGuess = new[] { 0.0, 0.0, 0.0 };
			// Levenberg-Marquardt with three unknowns and three residuals, starting from zero
			// strain. The Jacobian comes from finite differences with step 1e-6.
			alglib.minlmcreatev(3, 3, initialGuess, 1e-6, out var state);
			// Axial strain is held within ±0.01 and both curvatures within ±0.1. The scales below
			// match these widths.
			alglib.minlmsetbc(
				state,
				new[] { -top, -side, -side },
				new[] { top, side, side });
			alglib.minlmsetcond(state, 1e-12, 0);
			alglib.minlmsetscale(state, new [] { 0.01, 0.1, 0.1 } );

			alglib.minlmoptimize(
				state,
				(vars, fi, obj) =>
				{
					var (ea, kx, ky) = (vars[0], vars[1], vars[2]);
					var actual = Integrate(ea, kx, ky);
					var (p, mx, my) = actual;

					fi[0] = p - pTarget;
					fi[1] = mx - mxTarget;
					fi[2] = my - myTarget;
				},
				null,
				this);

			alglib.minlmresults(state, out double[] result, out alglib.minlmreport report);
			if(report.terminationtype > 0)
			{
				var (ea, kx, ky) = (result[0], result[1], result[2]);

				if (ValidateSolution(ea, kx, ky, pTarget, mxTarget, myTarget))
					return (ea, kx, ky);
			}

			return null;
		}

		private bool ValidateSolution(
			double ea, double kx, double ky,
			double pTarget, double mxTarget, double myTarget)
		{
			bool IsFAcceptable(double actual, double target) =>
				IsAcceptable(actual, target, 1.0);

			bool IsMAcceptable(double actual, double target) =>
				IsAcceptable(actual, target, 12);

			// Tolerance is 1% of the target but never below absTol. A force target of 500 allows
			// 5, one of 50 allows 1.0, and a moment target of 100 allows 12 rather than 1.
			bool IsAcceptable(double actual, double target, double absTol)
			{
				var relTol = 0.01;
				var difference = Math.Abs(target) * relTol;
				var tolerance = Math.Max(difference, absTol);
				return Math.Abs(actual - target) <= tolerance;
			}

			var (p, mx, my) = Integrate(ea, kx, ky);

			return
				IsFAcceptable(p, pTarget) &&
				IsMAcceptable(mx, mxTarget) &&
				IsMAcceptable(my, myTarget);
		}

		private (double p, double mx, double my) Integrate(double ea, double kx, double ky)
		{
			double totalP = 0;
			double totalMx = 0;
			double totalMy = 0;
			// Each worker sums into its own tuple, and only the final merge takes the lock.
			// Summation order varies between runs, so totals can differ in the last bits.
			var _lockObj = new object();
			Parallel.For(
				0,
				mInput.Mesh.ElementCount,
				() => (p: 0.0, mx: 0.0, my: 0.0),
				(i, loopState, localTotals) =>
				{
					var (a, b, c, d) =
					(
						Stress(ea, kx, ky, iElement: i, iNode: 0),
						Stress(ea, kx, ky, iElement: i, iNode: 1),
						Stress(ea, kx, ky, iElement: i, iNode: 2),
						Stress(ea, kx, ky, iElement: i, iNode: 3)
					);

					var stresses = new[] { a, b, c, d };
					var nodes = mInput.Mesh.Elements[i].CornerPoints.ToList();

					var p = QuadIntegration.Integrate(stresses, nodes);
					var my = QuadIntegration.IntegrateX(stresses, nodes);
					var mx = QuadIntegration.IntegrateY(stresses, nodes);
					localTotals.p += p;
					localTotals.mx += mx;
					localTotals.my += my;
					return localTotals;
				},
				(localTotals) =>
				{
					lock (_lockObj)
					{
						totalP += localTotals.p;
						totalMx += localTotals.mx;
						totalMy += localTotals.my;
					}
				}
			);
			// The X-weighted integral went into my and the Y-weighted one into mx. The solver's
			// targets are compared against this negated my.
			return (totalP, totalMx, -totalMy);
		}

		private double Stress(double ea, double kx, double ky, int iElement, int iNode)
		{
			mCancel.ThrowIfCancellationRequested();

			var n = mInput.Mesh.Elements[iElement].Node(iNode);
			var (x, y) = (n.X - mInput.Properties.CentroidX, n.Y - mInput.Properties.CentroidY);
			// Strain is linear in the offsets from the section centroid: ky multiplies x and kx
			// multiplies y.
			var strain = ea + ky * x + kx * y;
			var material = mInput.ElementInfo[iElement].Material;
			var stress = material.E * strain;
			// Aluminum is bounded to -Fcy and Fty, other IYield materials to ±FyMin, and any other
			// material stays linear. For example, E 10000 and strain 0.002 give 20, which an Fty
			// of 15 bounds to 15.
			if (material is Aluminum aluminum)
			{
				stress = DoubleUtility.Bound(
					stress,
					-aluminum.Fcy, aluminum.Fty
				);
			}
			else if (material is IYield yield)
			{
				stress = DoubleUtility.Bound(
					stress,
					-yield.FyMin, yield.FyMin
				);
			}
			return stress;
		}
	}
}
