using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRARIX.Core.Pipeline;
using Xunit;

namespace ShapeBuilder.Tests
{
	public class PipelineTests
	{
		public PipelineTests()
		{
			// Stage results come back on the thread pool, as in the program run without a window.
			SynchronizationContext.SetSynchronizationContext(null);
		}

		private sealed class NumberResult : IPipelineResult
		{
			public NumberResult(int value, TaskInfo info)
			{
				Value = value;
				TaskInfo = info;
			}

			public int Value { get; }

			public TaskInfo TaskInfo { get; }

			IPipelineResult IPipelineResult.WithLog(PipelineLog log) => new NumberResult(Value, TaskInfo.WithLog(log));
		}

		private sealed class Stage : BaseThread<string, NumberResult>
		{
			private readonly Func<int, CancellationToken, int> mWork;
			public int Starts;

			public Stage(Func<int, CancellationToken, int> work)
			{
				mWork = work;
			}

			protected override NumberResult Work(string copy, EventTaskProgress progress, CancellationToken cancel)
			{
				int start = Interlocked.Increment(ref Starts);
				int value = mWork(start, cancel);
				return value < 0 ? Fail("negative " + copy) : new NumberResult(value, TaskInfo.Default);
			}

			protected override NumberResult MakeFaultedTask(PipelineError error) => new NumberResult(0, new TaskInfo(error));

			protected override void FixReferences(NumberResult result, string data)
			{
			}
		}

		/// <summary>
		/// Two stages: level 0 runs First then Second, level 1 runs Second only.
		/// </summary>
		private sealed class TwoStagePipeline : BasePipeline
		{
			public readonly Stage First;
			public readonly Stage Second;
			public readonly List<NumberResult> Done = new List<NumberResult>();
			public bool FirstSucceeded;
			private int mLevel;

			public TwoStagePipeline(Stage first, Stage second)
			{
				First = first;
				Second = second;
			}

			protected override double Offset => mLevel;

			public override void OnAllLevelChange() => Cancel();

			public override void OnLoadLevelChange() => Cancel();

			public override void StartAtBegining() => CancelThenStart(async source =>
			{
				mLevel = 0;
				FirstSucceeded = await Run(First, "First", copy => "first", Done.Add, source);
				if (FirstSucceeded)
				{
					mLevel = 1;
					await Run(Second, "Second", copy => "second", Done.Add, source);
				}
			}, null);

			public override void StartAtMesh() => StartAtBegining();

			public override void StartAtLoads() => CancelThenStart(async source =>
			{
				mLevel = 1;
				await Run(Second, "Second", copy => "second", Done.Add, source);
			}, null);

			public void WaitUntilIdle()
			{
				var until = DateTime.Now.AddSeconds(10);
				while (Running && DateTime.Now < until)
				{
					Thread.Sleep(5);
				}
				Assert.False(Running);
			}
		}

		[Fact]
		public void StagesRunInOrderToTheEnd()
		{
			var pipeline = new TwoStagePipeline(new Stage((n, c) => 2), new Stage((n, c) => 3));
			pipeline.StartAtBegining();
			pipeline.WaitUntilIdle();

			Assert.Equal(new[] { 2, 3 }, pipeline.Done.ConvertAll(r => r.Value));
			Assert.All(pipeline.Done, r => Assert.False(r.TaskInfo.HasError));
			Assert.Equal("Second", pipeline.Done[1].TaskInfo.Log.Title);
			Assert.Equal("Second finished", pipeline.Status);
		}

		[Fact]
		public void RestartCancelsTheRunAndStartsAtTheAskedLevel()
		{
			var secondStarted = new ManualResetEventSlim();
			// The first run of the second stage waits until it is cancelled; later runs finish.
			var second = new Stage((n, cancel) =>
			{
				if (n == 1)
				{
					secondStarted.Set();
					cancel.WaitHandle.WaitOne(TimeSpan.FromSeconds(10));
					cancel.ThrowIfCancellationRequested();
				}
				return 10 + n;
			});
			var pipeline = new TwoStagePipeline(new Stage((n, c) => 1), second);
			pipeline.StartAtBegining();
			Assert.True(secondStarted.Wait(TimeSpan.FromSeconds(10)));
			Assert.True(pipeline.Running);

			pipeline.StartAtLoads();
			pipeline.WaitUntilIdle();

			Assert.Equal(1, pipeline.First.Starts);
			Assert.Equal(2, second.Starts);
			// The cancelled run handed on nothing from the second stage.
			Assert.Equal(new[] { 1, 12 }, pipeline.Done.ConvertAll(r => r.Value));
		}

		[Fact]
		public void FaultedStageReportsItsErrorAndStopsTheChain()
		{
			var pipeline = new TwoStagePipeline(new Stage((n, c) => -1), new Stage((n, c) => 3));
			pipeline.StartAtBegining();
			pipeline.WaitUntilIdle();
			Assert.False(pipeline.FirstSucceeded);
			Assert.Equal("negative first", Assert.Single(pipeline.Done).TaskInfo.Error.Heading);
			Assert.Equal(0, pipeline.Second.Starts);

			// A thrown exception is a fault as well, not a crash of the pipeline.
			var throwing = new TwoStagePipeline(new Stage((n, c) => throw new InvalidOperationException("bad input")), new Stage((n, c) => 3));
			throwing.StartAtBegining();
			throwing.WaitUntilIdle();
			Assert.Contains("bad input", Assert.Single(throwing.Done).TaskInfo.Error.Heading);
		}
	}
}
