/*
 * Holds the shear flow results for each part and each cut line, or an error with no results.
 * ShearFlowPart carries a first moment of area in each direction and the matching shear flow.
 * ShearFlowLine derives its displayed name from a label and a coordinate.
 */
using System.Collections.Immutable;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Materials;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Units;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	public class ShearFlowResult : IPipelineResult
	{
		public ImmutableList<ShearFlowPart> Results { get; }
		public TaskInfo TaskInfo { get; }

		public ShearFlowResult(PipelineError error)
		{
			Debugging.AssertObject(error, $"error sent to {nameof(ShearFlowResult)}");
			// Results is null on this path, and only TaskInfo carries the error.
			Results = null;
			TaskInfo = new TaskInfo(error);
		}

		public ShearFlowResult(ImmutableList<ShearFlowPart> results)
		{
			Debugging.AssertObject(results, $"results sent to {nameof(ShearFlowResult)}");
			Results = results;
			TaskInfo = TaskInfo.Default;
		}

		private ShearFlowResult(ShearFlowResult toCopy, PipelineLog log)
		{
			Results = toCopy.Results;
			TaskInfo = toCopy.TaskInfo.WithLog(log);
		}

		/// <summary>
		/// Returns a new result sharing the same Results list and leaves this one unchanged.
		/// </summary>
		IPipelineResult IPipelineResult.WithLog(PipelineLog log)
		{
			return new ShearFlowResult(this, log);
		}
	}

	public class ShearFlowPart
	{
		public virtual string Name { get; }
		public double Qx { get; }
		public double Qy { get; }
		public double Fvx { get; }
		public double Fvy { get; }

		public ShearFlowPart(string name, double qx, double qy, double fvx, double fvy)
		{
			Debugging.AssertString(name, $"{nameof(name)} sent to {nameof(ShearFlowPart)}");
			// Both first moments must be non-negative. For cut lines, Q in ShearFlowThread returns
			// an absolute value.
			Debugging.AssertCondition(qx >= 0, $"{nameof(qx)} sent to {nameof(ShearFlowPart)}");
			Debugging.AssertCondition(qy >= 0, $"{nameof(qy)} sent to {nameof(ShearFlowPart)}");
			Name = name;
			Qx = qx;
			Qy = qy;
			Fvx = fvx;
			Fvy = fvy;
		}
	}

	public class ShearFlowLine : ShearFlowPart
	{
		private readonly string mLabel;
		private readonly double mCoordinate;


		public ShearFlowLine(
			string label,
			double coordinate,
			double qx, double qy,
			double fvx, double fvy) : base("name", qx, qy, fvx, fvy)
		{
			Debugging.AssertString(label, $"{nameof(label)} sent to {nameof(ShearFlowLine)}");
			mLabel = label;
			mCoordinate = coordinate;
		}

		/// <summary>
		/// Shows as the label, " = ", then the coordinate in display distance units.
		/// </summary>
		public override string Name => $"{mLabel} = {Show(mCoordinate)}";

		private static string Show(double v) =>
			Unit.show(ETUnit.ExposedDistance, v, ETUnitFormat.Normal, -1, ETShowUnit.Show);
	}
}
