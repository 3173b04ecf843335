// Stand-in for the ALGLIB numerical library: only the Levenberg-Marquardt members the plastic
// normal stress solver calls, handing the work on to MathNet.Numerics' bounded
// Levenberg-Marquardt minimizer (numerical Jacobian).
#pragma warning disable CS8981 // the library's own lower-case type names
using System;
using System.Linq;

using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

public static class alglib
{
	/// <summary>
	/// Fills fi with the residuals at arg.
	/// </summary>
	public delegate void ndimensional_fvec(double[] arg, double[] fi, object obj);

	public delegate void ndimensional_rep(double[] arg, double func, object obj);

	public class minlmstate
	{
		internal int M;
		internal double[] X;
		internal double[] Lower;
		internal double[] Upper;
		internal double[] Scale;
		internal double EpsX;
		internal int MaxIts;
		internal double[] Result;
		internal int Termination;
	}

	public class minlmreport
	{
		/// <summary>
		/// Positive when the search converged: 2 for a small step, 4 for a small gradient, 5 when
		/// the iteration limit was reached; 7 when no progress could be made, -8 for values that
		/// are not finite.
		/// </summary>
		public int terminationtype;
	}

	/// <summary>
	/// The variables start at x (n of them), m residuals; MathNet picks its own difference step, not diffstep.
	/// </summary>
	public static void minlmcreatev(int n, int m, double[] x, double diffstep, out minlmstate state)
	{
		state = new minlmstate { M = m, X = (double[])x.Clone(), EpsX = 1e-12 };
	}

	public static void minlmsetbc(minlmstate state, double[] bndl, double[] bndu)
	{
		state.Lower = (double[])bndl.Clone();
		state.Upper = (double[])bndu.Clone();
	}

	/// <summary>
	/// Stops when the scaled step is below epsx; maxits 0 means no iteration limit of the caller's.
	/// </summary>
	public static void minlmsetcond(minlmstate state, double epsx, int maxits)
	{
		state.EpsX = epsx > 0.0 ? epsx : 1e-12;
		state.MaxIts = maxits;
	}

	public static void minlmsetscale(minlmstate state, double[] s)
	{
		state.Scale = (double[])s.Clone();
	}

	public static void minlmoptimize(minlmstate state, ndimensional_fvec fvec, ndimensional_rep rep, object obj)
	{
		var build = Vector<double>.Build;
		var fi = new double[state.M];
		bool finite = true;
		Vector<double> Model(Vector<double> p, Vector<double> ignored)
		{
			fvec(p.ToArray(), fi, obj);
			finite &= fi.All(double.IsFinite);
			return build.DenseOfArray((double[])fi.Clone());
		}
		IObjectiveModel model = ObjectiveFunction.NonlinearModel(Model, build.Dense(state.M, i => i), build.Dense(state.M, 0.0), accuracyOrder: 2);
		var minimizer = new LevenbergMarquardtMinimizer(1e-3, 1e-15, state.EpsX, 1e-30, state.MaxIts > 0 ? state.MaxIts : 10000);
		try
		{
			NonlinearMinimizationResult result = minimizer.FindMinimum(model, build.DenseOfArray(state.X),
				state.Lower == null ? null : build.DenseOfArray(state.Lower),
				state.Upper == null ? null : build.DenseOfArray(state.Upper),
				state.Scale == null ? null : build.DenseOfArray(state.Scale));
			state.Result = result.MinimizingPoint.ToArray();
			state.Termination = !finite ? -8 : result.ReasonForExit switch
			{
				ExitCondition.ExceedIterations => 5,
				ExitCondition.RelativeGradient or ExitCondition.AbsoluteGradient => 4,
				ExitCondition.LackOfProgress or ExitCondition.InvalidValues => 7,
				ExitCondition.RelativePoints => 1,
				_ => 2,
			};
		}
		catch (MaximumIterationsException)
		{
			state.Result = (double[])state.X.Clone();
			state.Termination = 5;
		}
	}

	public static void minlmresults(minlmstate state, out double[] x, out minlmreport rep)
	{
		x = (double[])(state.Result ?? state.X).Clone();
		rep = new minlmreport { terminationtype = state.Result == null ? -8 : state.Termination };
	}
}
