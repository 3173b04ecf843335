/*
 * Drives shape analysis as a chain of six background stages (flattening, simple analysis, meshing,
 * advanced analysis, normal stresses and shear flow), each on its own shared thread, with input
 * taken from the project and results handed back to it. mLevel records the current stage, and its
 * enum index doubles as the progress offset. Start methods begin at the first stage, at meshing or
 * at the advanced stage. Change handlers cancel a run and roll the level back when an edit
 * invalidates work already reached.
 */
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class AnalysisPipeline : BasePipeline
    {

        /// <summary>
        /// Starts at Flatten and reaches Done only after a pass through shear flow or a call to
        /// AssumeAnalysisDone.
        /// </summary>
        private State mLevel;
        private ShapeProject mProject;

        public AnalysisPipeline(ShapeProject project)
        {
            mLevel = State.Flatten;

            mProject = project;
        }

        /// <summary>
        /// An edit that touches everything cancels unconditionally and rolls back to the first
        /// stage.
        /// </summary>
        public override void OnAllLevelChange()
        {
            Cancel();
            SetFlattenLevel("Canceled");
        }

        /// <summary>
        /// Acts only once the level has reached meshing or beyond. At Flatten or Simple no mesh
        /// exists yet, so the run is left alone.
        /// </summary>
        public void OnMeshChange()
        {
            if (IntoMeshWork)
            {
                Cancel();
                SetMeshLevel("Canceled");
            }
        }

        /// <summary>
        /// Loads are first read by the advanced stage, so only a level at Advanced or later is
        /// cancelled and set back.
        /// </summary>
        public override void OnLoadLevelChange()
        {
            if (IntoLoadWork)
            {
                Cancel();
                SetLoadLevel("Canceled");
            }
        }

        /// <summary>
        /// Marks everything complete without running any stage, cancelling a run in progress first.
        /// </summary>
        public void AssumeAnalysisDone()
        {
            Cancel();
            SetDoneLevel();
        }

        public override void StartAtBegining()
        {
            CancelThenStart(DoAllAsyncWork, () => SetFlattenLevel("Starting"));
        }

        /// <summary>
        /// While a run is still at Flatten or Simple, nothing restarts, because that pass will
        /// reach meshing on its own. Otherwise the current run is cancelled and work restarts from
        /// meshing.
        /// </summary>
        public override void StartAtMesh()
        {
            if (!Running || IntoMeshWork)
                CancelThenStart(DoMeshAsyncWork, () => SetMeshLevel("Starting"));
        }

        public override void StartAtLoads()
        {
            if (!Running || IntoLoadWork)
                CancelThenStart(DoLoadAsyncWork, () => SetLoadLevel("Starting"));
        }

        /// <summary>
        /// Stage index as progress offset: Flatten 0, Simple 1, Mesh 2, Advanced 3, Normal 4, Flow
        /// 5, Done 6. For example, SetLoadLevel puts progress at 3.
        /// </summary>
        protected override double Offset => (int)mLevel;

        private void SetFlattenLevel(string status)
        {
            mLevel = State.Flatten;
            ProgressLevel = Offset;
            Status = status;
        }

        private void SetMeshLevel(string status)
        {
            mLevel = State.Mesh;
            ProgressLevel = Offset;
            Status = status;
        }

        /// <summary>
        /// Load changes restart at the Advanced stage, the first stage that reads loads.
        /// </summary>
        private void SetLoadLevel(string status)
        {
            mLevel = State.Advanced;
            ProgressLevel = Offset;
            Status = status;
        }

        private void SetDoneLevel()
        {
            mLevel = State.Done;
            ProgressLevel = Offset;
            Status = "Done";
        }

        /// <summary>
        /// True for any level from Mesh through Done.
        /// </summary>
        private bool IntoMeshWork => mLevel == State.Mesh || mLevel == State.Advanced || mLevel == State.Normal || mLevel == State.Flow || mLevel == State.Done;

        private bool IntoLoadWork => mLevel == State.Advanced || mLevel == State.Normal || mLevel == State.Flow || mLevel == State.Done;

        /// <summary>
        /// Each stage is awaited in order, and the next one runs only if the previous returned
        /// true. A cancellation check between stages stops a cancelled source before the next stage
        /// starts. mLevel is set before each stage so the change handlers can tell how far the run
        /// got.
        /// </summary>
        private async Task DoAllAsyncWork(CancellationTokenSource source)
        {
            try
            {
                source.Token.ThrowIfCancellationRequested();

                mLevel = State.Flatten;
                if (await Flatten(source))
                {
                    source.Token.ThrowIfCancellationRequested();

                    mLevel = State.Simple;
                    if (await Simple(source))
                    {
                        source.Token.ThrowIfCancellationRequested();

                        mLevel = State.Mesh;
                        if (await Mesh(source))
                        {
                            source.Token.ThrowIfCancellationRequested();

                            mLevel = State.Advanced;
                            // The returned flag is not checked, so normal stresses and shear flow
                            // still run when the advanced stage returns a failed result, for
                            // example for a cross-section with several materials.
                            await Advanced(source);

                            source.Token.ThrowIfCancellationRequested();

                            mLevel = State.Normal;
                            if (await Normal(source))
                            {
                                source.Token.ThrowIfCancellationRequested();

                                mLevel = State.Flow;
                                if (await Flow(source))
                                    SetDoneLevel();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the progress object is
                // cleared before the next run.
                mProgress.Reset();
            }
        }

        private async Task DoMeshAsyncWork(CancellationTokenSource source)
        {
            try
            {
                source.Token.ThrowIfCancellationRequested();

                // Skips all work when flattening or simple analysis has no usable result, leaving
                // the level unchanged.
                if (ReadyToMesh())
                {
                    mLevel = State.Mesh;
                    if (await Mesh(source))
                    {
                        source.Token.ThrowIfCancellationRequested();

                        mLevel = State.Advanced;
                        await Advanced(source);

                        source.Token.ThrowIfCancellationRequested();

                        mLevel = State.Normal;
                        if (await Normal(source))
                        {
                            source.Token.ThrowIfCancellationRequested();

                            mLevel = State.Flow;
                            if (await Flow(source))
                                SetDoneLevel();
                        }
                    }
                }
            }
            finally
            {
                mProgress.Reset();
            }
        }

        private async Task DoLoadAsyncWork(CancellationTokenSource source)
        {
            try
            {
                source.Token.ThrowIfCancellationRequested();

                // Needs flatten, simple and mesh results that are all present and error-free.
                if (ReadyForAdv())
                {
                    mLevel = State.Advanced;
                    await Advanced(source);

                    source.Token.ThrowIfCancellationRequested();

                    mLevel = State.Normal;
                    if (await Normal(source))
                    {
                        source.Token.ThrowIfCancellationRequested();

                        mLevel = State.Flow;
                        if (await Flow(source))
                            SetDoneLevel();
                    }
                }
            }
            finally
            {
                mProgress.Reset();
            }
        }

        private bool ReadyToMesh()
            => Has(mProject.FlattenInfo) && Has(mProject.SimplePropsInfo);

        private bool ReadyForAdv()
            => ReadyToMesh() && Has(mProject.MeshInfo);

        /// <summary>
        /// A stage counts as available only if it has run (non-null TaskInfo) and recorded no
        /// error.
        /// </summary>
        private static bool Has(TaskInfo info)
            => info != null && !info.HasError;

        private enum State
        {
            Flatten,
            Simple,
            Mesh,
            Advanced,
            Normal,
            Flow,
            Done
        }

        /// <summary>
        /// Each stage pairs its shared thread, a progress title, the project method that builds its
        /// input and the project method that receives its result.
        /// </summary>
        private Task<bool> Flatten(CancellationTokenSource source) => Run(FlatteningThread.Instance, "Flattening", mProject.GetFlatteningInput, mProject.FlatteningDone, source);
        private Task<bool> Simple(CancellationTokenSource source) => Run(SimpleThread.Instance, "Simple Analysis", mProject.GetSimpleInput, mProject.SimpleDone, source);
        private Task<bool> Mesh(CancellationTokenSource source) => Run(MeshingThread.Instance, "Meshing", mProject.GetMeshingInput, mProject.MeshingDone, source);
        private Task<bool> Advanced(CancellationTokenSource source) => Run(AdvancedThread.Instance, "Advanced Analysis", mProject.GetAdvancedInput, mProject.AdvancedDone, source);
        private Task<bool> Normal(CancellationTokenSource source) => Run(NormalStressThread.Instance, "Normal Stresses", mProject.GetNormalInput, mProject.NormalDone, source);
        private Task<bool> Flow(CancellationTokenSource source) => Run(ShearFlowThread.Instance, "Shear Flow", mProject.GetShearFlowInput, mProject.ShearFlowDone, source);

        private Task<bool> Run<TInput, TResult>(BaseThread<TInput, TResult> thread, string title,
            Func<TInput> input, Action<TResult> done,
            CancellationTokenSource source)
            where TInput : class
            where TResult : class, IPipelineResult
        {
            // Adapts the plain input factory to the other Run overload: input() is called only
            // when the boolean argument is true, and otherwise default (null for these class
            // types) is passed.
            return Run(thread, title, copy => copy ? input() : default, done, source);
        }

    }
}
