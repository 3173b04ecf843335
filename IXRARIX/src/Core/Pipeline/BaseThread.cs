using System;
using System.Diagnostics;
using System.Threading;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// One stage of a pipeline. Run does the stage's work on an input copied for it; a failure,
	/// whether returned through Fail or thrown, becomes a faulted result, while a cancel is thrown
	/// on to the pipeline.
	/// </summary>
	public abstract class BaseThread<TInput, TResult>
		where TResult : class, IPipelineResult
	{
		public TResult Run(string title, TInput input, EventTaskProgress progress, CancellationToken cancel)
		{
			Stopwatch watch = Stopwatch.StartNew();
			TResult result;
			try
			{
				cancel.ThrowIfCancellationRequested();
				result = Work(input, progress, cancel);
				Debugging.AssertObject(result, "result of " + title);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception x)
			{
				Log.Error($"{title} failed: {x}");
				result = MakeFaultedTask(new PipelineError($"{title} failed: {x.Message}"));
			}
			FixReferences(result, input);
			return (TResult)result.WithLog(new PipelineLog(title, watch.Elapsed));
		}

		protected TResult Fail(string message)
		{
			return MakeFaultedTask(new PipelineError(message));
		}

		protected abstract TResult Work(TInput copy, EventTaskProgress progress, CancellationToken cancel);

		protected abstract TResult MakeFaultedTask(PipelineError error);

		/// <summary>
		/// Lets a stage point its result at the objects of its input once the work is done.
		/// </summary>
		protected abstract void FixReferences(TResult result, TInput data);
	}
}
