using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// Why a pipeline stage produced no result; the heading is the message shown to the user.
	/// </summary>
	public sealed class PipelineError
	{
		public PipelineError(string heading)
		{
			Debugging.AssertString(heading, "heading sent to PipelineError");
			Heading = heading;
		}

		public string Heading { get; }

		public override string ToString() => Heading;
	}
}
