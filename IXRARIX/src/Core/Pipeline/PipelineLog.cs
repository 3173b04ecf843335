using System;

namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// What a finished stage records about its run: the stage title and how long its work took.
	/// </summary>
	public sealed class PipelineLog
	{
		public PipelineLog(string title, TimeSpan elapsed)
		{
			Title = title;
			Elapsed = elapsed;
		}

		public string Title { get; }

		public TimeSpan Elapsed { get; }

		public override string ToString() => $"{Title}: {Elapsed.TotalSeconds:0.###} s";
	}
}
