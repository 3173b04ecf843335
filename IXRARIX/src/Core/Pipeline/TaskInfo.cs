namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// The outcome of one pipeline stage: the error when it failed (null when it succeeded) and
	/// the log of its run.
	/// </summary>
	public sealed class TaskInfo
	{
		public static TaskInfo Default { get; } = new TaskInfo(null, null);

		public TaskInfo(PipelineError error) : this(error, null)
		{
		}

		private TaskInfo(PipelineError error, PipelineLog log)
		{
			Error = error;
			Log = log;
		}

		public PipelineError Error { get; }

		public PipelineLog Log { get; }

		public bool HasError => Error != null;

		public TaskInfo WithLog(PipelineLog log) => new TaskInfo(Error, log);
	}
}
