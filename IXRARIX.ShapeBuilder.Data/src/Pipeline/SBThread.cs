/*
 * Base for pipeline steps. Work asserts its arguments, runs the subclass's DoIt and checks
 * cancellation once more before returning.
 */
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using System.Threading;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	public abstract class SBThread<TInput, TResult> : BaseThread<TInput, TResult>
		where TResult : class, IPipelineResult
	{
		/// <summary>
		/// Left empty, so results keep their references as produced.
		/// </summary>
		protected override void FixReferences(TResult result, TInput data)
		{
		}

		protected override TResult Work(
			TInput copy,
			EventTaskProgress progress,
			CancellationToken cancel)
		{
			var name = GetType().Name;
			Debugging.AssertObject(copy, $"copy sent to {name}.Work");
			Debugging.AssertObject(progress, $"progress sent to {name}.Work");
			Debugging.AssertObject(cancel, $"cancelToken sent to {name}.Work");
			var result = DoIt(copy, progress, cancel);
			// A cancellation that arrives while DoIt is finishing throws here instead of passing
			// its result on.
			cancel.ThrowIfCancellationRequested();
			return result;
		}

		protected abstract TResult DoIt(
			TInput input,
			EventTaskProgress progress,
			CancellationToken cancel);
	}
}
