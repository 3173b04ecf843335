using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace ShapeBuilder.Tests
{
	// Needs the native library occlink (OCCLink/native/build.sh); without it these fail with DllNotFoundException.
	// The reader's buffers are the program's, shared by every OCCLink.
	[Collection(ControllerTests.ProgramState)]
	public class OccTests
	{
		private static string DataFile(string name, [CallerFilePath] string source = null) => Path.Combine(Path.GetDirectoryName(source), "Data", name);

		// The STEP file is in metres: a 0.1 x 0.05 face with a round hole of radius 0.01 at (0.03, 0.025), and a
		// corner 0.002 mm before the end of the bottom edge, on its line.
		[Fact]
		public void ReadsOutlineAndHoleInMillimetresAsTheImportDoes()
		{
			var link = new OCCLink();
			Assert.Null(link.ReadSTEPFile(DataFile("OccFaceWithHole.step"), 10));
			Assert.Equal(1, link.ShapeCount());

			// The corner on the bottom edge ends a tiny segment without a turn: the import's simplification drops it.
			int corners = link.ShapeBoundaryCount(0);
			Assert.Equal(4, corners);
			double[] x = new double[corners], y = new double[corners];
			link.ShapeBoundaryCoordinates(0, x, y);
			Assert.Contains(Enumerable.Range(0, corners), i => Math.Abs(x[i] - 100) < 1e-9 && Math.Abs(y[i] - 50) < 1e-9);

			Assert.Equal(1, link.ShapeHoleCount(0));
			int slots = link.ShapeHoleBoundaryCount(0, 0);
			Assert.True(slots >= 16, $"{slots} corners on the hole");
			double[] hx = new double[slots], hy = new double[slots];
			link.ShapeHoleCoordinates(0, 0, hx, hy);
			Assert.All(Enumerable.Range(0, slots), i => Assert.Equal(10.0, Math.Sqrt(Math.Pow(hx[i] - 30, 2) + Math.Pow(hy[i] - 25, 2)), 6));

			// CSFDB is refused, and the failed read leaves no shape behind.
			Assert.NotNull(link.ReadCsfdb(DataFile("OccFaceWithHole.step"), 10));
			Assert.Equal(0, link.ShapeCount());
		}
	}
}
