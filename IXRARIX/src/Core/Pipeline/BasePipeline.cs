using System;
using System.Threading;
using System.Threading.Tasks;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// Runs a chain of stages in the background, one run at a time. A restart cancels the run in
	/// progress and starts the new one once the old one has stopped; a stage's result is handed on
	/// only if its run was not cancelled.
	/// </summary>
	public abstract class BasePipeline
	{
		protected readonly EventTaskProgress mProgress = new EventTaskProgress();
		private CancellationTokenSource mSource;
		private Task mWork = Task.CompletedTask;

		protected BasePipeline()
		{
			// The overall level is the stage offset plus the fraction the stage has reported.
			mProgress.Changed += (sender, e) => ProgressLevel = Offset + (mProgress.Cycle ? 0.0 : mProgress.ProgressFraction);
		}

		/// <summary>
		/// Progress of the stage running now.
		/// </summary>
		public EventTaskProgress ProgressReporter => mProgress;

		/// <summary>
		/// Overall progress: the offset of the current stage plus its fraction done.
		/// </summary>
		public double ProgressLevel { get; protected set; }

		public string Status { get; protected set; }

		public bool Running => !mWork.IsCompleted;

		/// <summary>
		/// The progress offset of the current stage.
		/// </summary>
		protected abstract double Offset { get; }

		public abstract void OnAllLevelChange();

		public abstract void OnLoadLevelChange();

		public abstract void StartAtBegining();

		public abstract void StartAtMesh();

		public abstract void StartAtLoads();

		public void Cancel()
		{
			mSource?.Cancel();
		}

		/// <summary>
		/// Cancels the run in progress, calls starting, and runs work once the cancelled run has
		/// ended.
		/// </summary>
		protected void CancelThenStart(Func<CancellationTokenSource, Task> work, Action starting)
		{
			Cancel();
			var source = new CancellationTokenSource();
			mSource = source;
			starting?.Invoke();
			mWork = RunAfter(mWork, work, source);
		}

		/// <summary>
		/// Runs one stage: takes a copy of its input here, does the work in the background and hands
		/// the result to done unless the run was cancelled meanwhile. True when the stage succeeded.
		/// </summary>
		protected async Task<bool> Run<TInput, TResult>(BaseThread<TInput, TResult> thread, string title, Func<bool, TInput> input, Action<TResult> done, CancellationTokenSource source)
			where TResult : class, IPipelineResult
		{
			CancellationToken token = source.Token;
			token.ThrowIfCancellationRequested();
			Status = title;
			mProgress.Reset();
			mProgress.ProgressMessage = title;
			TInput copy = input(true);
			TResult result = await Task.Run(() => thread.Run(title, copy, mProgress, token), token);
			token.ThrowIfCancellationRequested();
			done(result);
			bool succeeded = !result.TaskInfo.HasError;
			Status = succeeded ? title + " finished" : result.TaskInfo.Error.Heading;
			return succeeded;
		}

		private async Task RunAfter(Task previous, Func<CancellationTokenSource, Task> work, CancellationTokenSource source)
		{
			// RunAfter never faults, so previous only needs to end.
			await previous;
			if (source.IsCancellationRequested)
			{
				return;
			}
			try
			{
				await work(source);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception x)
			{
				Log.Error("Analysis failed: " + x);
				Status = "Failed: " + x.Message;
			}
		}
	}
}
