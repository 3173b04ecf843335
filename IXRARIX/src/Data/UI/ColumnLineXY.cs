using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.UI
{
	/// <summary>
	/// A column grid line in plan, from Start to End, with its bubble of diameter BubbleSize beyond Start.
	/// </summary>
	public class ColumnLineXY
	{
		public ColumnLineXY(IPoint3D start, IPoint3D end, double bubbleSize)
		{
			Start = start;
			End = end;
			BubbleSize = bubbleSize;
		}

		public IPoint3D Start { get; }

		public IPoint3D End { get; }

		public double BubbleSize { get; }
	}
}
