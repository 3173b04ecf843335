using System;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Pipeline
{
	/// <summary>
	/// Progress that tells its listeners each time a stage reports. Stages run in the background,
	/// so Changed is raised on the stage's thread.
	/// </summary>
	public class EventTaskProgress : TaskProgress
	{
		public event EventHandler Changed;

		protected override void OnChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}
}
