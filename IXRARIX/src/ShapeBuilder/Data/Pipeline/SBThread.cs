/*
 * Base class for ShapeBuilder pipeline stages. Subclasses implement DoIt. The inherited Work
 * checks its arguments, runs DoIt on the input copy, and throws if cancellation was requested
 * meanwhile, so a late result is discarded.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline {
    using System.Threading;
    using Core.Pipeline;
    using Core.Utility;

    public abstract class SBThread<TInput, TResult> : BaseThread<TInput, TResult> where TResult : class, IPipelineResult {
        protected abstract TResult DoIt(TInput input, EventTaskProgress progress, CancellationToken cancel);

        protected override void FixReferences(TResult result, TInput data) {

        }

        protected override TResult Work(TInput copy, EventTaskProgress progress, CancellationToken cancel) {
            var name = GetType().Name;

            Debugging.AssertObject(copy, $"copy sent to {name}.Work");
            Debugging.AssertObject(progress, $"progress sent to {name}.Work");
            Debugging.AssertObject(cancel, $"cancelToken sent to {name}.Work");
            var result = DoIt(copy, progress, cancel);
            cancel.ThrowIfCancellationRequested();
            return result;
        }
    }
}
