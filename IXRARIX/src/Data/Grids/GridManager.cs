using System.Collections.Generic;

namespace IXRARIX.Data.Grids
{
	/// <summary>
	/// A drawing grid: lines at the given X and Y values.
	/// </summary>
	public class Grid
	{
		public bool IsVisible { get; set; }

		public List<double> XLines { get; } = new List<double>();

		public List<double> YLines { get; } = new List<double>();
	}

	/// <summary>
	/// The drawing grids of the program.
	/// </summary>
	public class GridManager
	{
		public static GridManager Manager { get; } = new GridManager();

		public List<Grid> Grids { get; } = new List<Grid>();
	}
}
