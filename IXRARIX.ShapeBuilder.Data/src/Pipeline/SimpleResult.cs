/*
 * Wraps the SimpleProperties computed by a pipeline step, or an error with null Results, together
 * with its TaskInfo.
 */
using System.Collections.Immutable;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Materials;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	public class SimpleResult : IPipelineResult
	{
		public SimpleProperties Results { get; }
		public TaskInfo TaskInfo { get; }

		public SimpleResult(PipelineError error)
		{
			Debugging.AssertObject(error, $"error sent to {nameof(SimpleResult)}");
			Results = null;
			TaskInfo = new TaskInfo(error);
		}

		public SimpleResult(SimpleProperties results)
		{
			Debugging.AssertObject(results, $"results sent to {nameof(SimpleResult)}");
			Results = results;
			// A successful result starts from TaskInfo.Default.
			TaskInfo = TaskInfo.Default;
		}

		private SimpleResult(SimpleResult toCopy, PipelineLog log)
		{
			Results = toCopy.Results;
			TaskInfo = toCopy.TaskInfo.WithLog(log);
		}

		/// <summary>
		/// Returns a copy with the log attached to TaskInfo, sharing the same properties.
		/// </summary>
		IPipelineResult IPipelineResult.WithLog(PipelineLog log)
		{
			return new SimpleResult(this, log);
		}
	}
}
