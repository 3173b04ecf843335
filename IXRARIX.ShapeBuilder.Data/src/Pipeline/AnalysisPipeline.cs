/*
 * Runs the shape analysis stages without a UI in a fixed order: flatten, simple analysis, meshing,
 * advanced analysis, normal stresses, shear flow. Each stage goes through its singleton thread,
 * with input and completion callbacks from the project. mLevel records the current stage. It sets
 * the progress offset and decides, when the model, mesh or loads change, whether running work has
 * already passed that point and must be canceled. Three entry points start at the beginning, at
 * meshing, or at the load-dependent stages. A stage returning false stops the chain, except
 * advanced analysis, whose outcome is ignored.
 */
using IXRARIX.Core.Pipeline;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    /// <summary>
    /// Headless version of <see cref="StatusBar"/>.
    /// </summary>
    public class AnalysisPipeline : BasePipeline
    {
        /// <summary>
        /// Current stage; Offset casts it to int, so its enum value doubles as the progress offset.
        /// </summary>
        private State mLevel;
        private ShapeProject mProject;

        public AnalysisPipeline(ShapeProject project)
        {
            // Starting at the first stage makes IntoMeshWork and IntoLoadWork false before any
            // run.
            mLevel = State.Flatten;
            mProject = project;
        }

        /// <summary>
        /// Stop the async work when the flatten changed.
        /// </summary>
        public override void OnAllLevelChange()
        {
            // Flattening is the first stage, so a model change invalidates any run and no level
            // check is needed.
            Cancel();
            SetFlattenLevel("Canceled");
        }

        /// <summary>
        /// Stop the async work when the mesh was changed.
        /// </summary>
        public void OnMeshChange()
        {
            // Cancels only if work has reached meshing or a later stage; a run still flattening or
            // in simple analysis is left going.
            if (IntoMeshWork)
            {
                Cancel();
                SetMeshLevel("Canceled");
            }
        }

        /// <summary>
        /// Handle when the loads are changed.  Keeps things in sync.
        /// </summary>
        public override void OnLoadLevelChange()
        {
            // Cancels only if work has reached advanced analysis or later, since earlier stages do
            // not use the loads.
            if (IntoLoadWork)
            {
                Cancel();
                SetLoadLevel("Canceled");
            }
        }

        /// <summary>
        /// Just mark as done because there's no way to set the status otherwise.
        /// </summary>
        public void AssumeAnalysisDone()
        {
            // Cancels any run, then marks the pipeline Done with full progress offset.
            Cancel();
            SetDoneLevel();
        }

        /// <summary>
        /// Start the async work.
        /// </summary>
        public override void StartAtBegining()
        {
            // The lambda resets the level to Flatten with a "Starting" status; DoAllAsyncWork is
            // the work that runs.
            CancelThenStart(DoAllAsyncWork, () =>
            {
                SetFlattenLevel("Starting");
            });

        }

        // also just cancel and start over b/c the flattened area might have already been made.
        public override void StartAtMesh()
        {
            // Restarts only when idle or when the run has already reached meshing; a run still
            // before meshing will go on into meshing itself.
            if (!Running || IntoMeshWork)
            {
                CancelThenStart(DoMeshAsyncWork, () =>
                {
                    SetMeshLevel("Starting");
                });
            }
        }

        public override void StartAtLoads()
        {
            // Same rule for loads: a run that has not reached advanced analysis will get there on
            // its own.
            if (!Running || IntoLoadWork)
            {
                CancelThenStart(DoLoadAsyncWork, () =>
                {
                    SetLoadLevel("Starting");
                });
            }
        }


        /// <summary>
        /// Example: Mesh gives 2, Flow gives 5, Done gives 6.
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

        // By design, they all are equal...
        private bool IntoMeshWork
        {
            get
            {
                // Equivalent to mLevel being Mesh or any later state in the enum order.
                return mLevel == State.Mesh || mLevel == State.Advanced || mLevel == State.Normal || mLevel == State.Flow || mLevel == State.Done;
            }
        }

        // By design, Normal and Flow are equal...
        private bool IntoLoadWork
        {
            get
            {
                // Equivalent to mLevel being Advanced or any later state.
                return mLevel == State.Advanced || mLevel == State.Normal || mLevel == State.Flow || mLevel == State.Done;
            }
        }

        /// <summary>
        /// Do all the stuff based on the current mLevel.
        /// </summary>
        async Task DoAllAsyncWork(CancellationTokenSource source)
        {
            try
            {
                // Stops before any stage if cancellation was already requested.
                source.Token.ThrowIfCancellationRequested();


                // mLevel is set before each await so the change handlers and Offset see which
                // stage is running.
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
                            // The result is not checked, so normal stresses and shear flow run
                            // even when advanced analysis fails.
                            await Advanced(source);

                            source.Token.ThrowIfCancellationRequested();
                            mLevel = State.Normal;
                            if (await Normal(source))
                            {
                                source.Token.ThrowIfCancellationRequested();

                                mLevel = State.Flow;
                                if (await Flow(source))
                                {
                                    // Done is reached only when every checked stage returned true.
                                    SetDoneLevel();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                // The shared progress is reset whether the chain finishes, stops early or throws.
                mProgress.Reset();
            }
        }
        async Task DoMeshAsyncWork(CancellationTokenSource source)
        {
            try
            {
                source.Token.ThrowIfCancellationRequested();


                // A mesh restart needs successful flatten and simple results on the project;
                // otherwise it returns without changing mLevel.
                if (!ReadyToMesh())
                {
                    return;
                }
                else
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
                            {
                                SetDoneLevel();
                            }
                        }

                    }
                }
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                mProgress.Reset();
            }
        }


        async Task DoLoadAsyncWork(CancellationTokenSource source)
        {
            try
            {
                source.Token.ThrowIfCancellationRequested();
                // Also needs a successful mesh result before running the load-dependent stages.
                if (!ReadyForAdv())
                {
                    return;
                }
                else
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
                        {
                            SetDoneLevel();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                mProgress.Reset();
            }
        }

        private bool ReadyToMesh()
        {
            return Has(mProject.FlattenInfo) && Has(mProject.SimplePropsInfo);
        }

        private bool ReadyForAdv()
        {
            return ReadyToMesh() && Has(mProject.MeshInfo);
        }

        private static bool Has(TaskInfo? info)
        {
            // Null means the stage has produced no result; a result with an error counts as
            // missing too.
            return info != null && info.HasError == false;
        }

        private Task<bool> Flatten(CancellationTokenSource source)
        {
            // Each stage wrapper pairs a singleton thread with a title and the project's input
            // getter and done callback.
            return Run(FlatteningThread.Instance, "Flattening", mProject.GetFlatteningInput, mProject.FlatteningDone, source);
        }

        private Task<bool> Simple(CancellationTokenSource source)
        {
            return Run(SimpleThread.Instance, "Simple Analysis", mProject.GetSimpleInput, mProject.SimpleDone, source);
        }

        private Task<bool> Mesh(CancellationTokenSource source)
        {
            return Run(MeshingThread.Instance, "Meshing", mProject.GetMeshingInput, mProject.MeshingDone, source);
        }

        private Task<bool> Advanced(CancellationTokenSource source)
        {
            return Run(AdvancedThread.Instance, "Advanced Analysis", mProject.GetAdvancedInput, mProject.AdvancedDone, source);
        }

        private Task<bool> Normal(CancellationTokenSource source)
        {
            return Run(NormalStressThread.Instance, "Normal Stresses", mProject.GetNormalInput, mProject.NormalDone, source);
        }

        private Task<bool> Flow(CancellationTokenSource source)
        {
            return Run(ShearFlowThread.Instance, "Shear Flow", mProject.GetShearFlowInput, mProject.ShearFlowDone, source);
        }

        private Task<bool> Run<TInput, TResult>(BaseThread<TInput, TResult> thread, string title, Func<TInput> input, Action<TResult> done, CancellationTokenSource source) where TInput : class where TResult : class, IPipelineResult
        {
            // The base Run receives a factory taking a flag: true calls input() for input from the
            // project, false yields null.
            return base.Run(thread, title, copy => copy ? input() : null, done, source);
        }


        /// <summary>
        /// The order is meaningful: values serve as progress offsets, and IntoMeshWork and
        /// IntoLoadWork rely on which states follow Mesh and Advanced.
        /// </summary>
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
    }
}
