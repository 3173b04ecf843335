namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// The result of a pipeline stage. Results are immutable, so adding the log makes a copy.
	/// </summary>
	public interface IPipelineResult
	{
		TaskInfo TaskInfo { get; }

		IPipelineResult WithLog(PipelineLog log);
	}
}
