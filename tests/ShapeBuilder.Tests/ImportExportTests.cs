using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IXRARIX.Core.Units;
using IXRARIX.Data.Management;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Data.DBBuilders;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Validation;
using IXRARIX.UI.Validation;
using Xunit;
using CADFileType = IXRARIX.ShapeBuilder.Management.SBCreateShapes.CADFileType;

namespace ShapeBuilder.Tests
{
	/// <summary>
	/// Imports and exports as the window and the validation scripts run them, on the controller that ControllerTests starts.
	/// </summary>
	[Collection(ControllerTests.ProgramState)]
	public class ImportExportTests
	{
		static ImportExportTests() => RuntimeHelpers.RunClassConstructor(typeof(ControllerTests).TypeHandle);

		private static string DataFile(string name, [CallerFilePath] string source = null) => Path.Combine(Path.GetDirectoryName(source), "Data", name);

		// A plate of 100 x 50 mm with a hole of 20 mm: (5000 - 314) mm² = 7.26 in², with the window's arguments.
		[Fact]
		public void OpenCascadeFilesComeInAtTheirSize()
		{
			foreach (var (file, type) in new[] { ("step", CADFileType.STEP), ("igs", CADFileType.IGES), ("brep", CADFileType.BREP) })
			{
				ControllerTests.NewProject();
				Assert.Null(SBCreateShapes.FromOpenCascadeFile(DataFile("OccFaceWithHole." + file), type, MetricUtility.ToInches(1.0)));
				Assert.Equal(7.26, ControllerTests.Area(), 2);
			}
		}

		// Loose LINEs and an ARC drawing a 4 x 2 rectangle with a half circle of radius 1 at its end: 8 + 8 sin(pi / 16).
		[Fact]
		public async Task ValidationImportJoinsLinesAndArcs()
		{
			string folder = Directory.CreateTempSubdirectory("sb-import-").FullName;
			string Line(double x1, double y1, double x2, double y2) => $"0\nLINE\n8\n0\n10\n{x1}\n20\n{y1}\n11\n{x2}\n21\n{y2}\n";
			File.WriteAllText(Path.Combine(folder, "d.dxf"), "0\nSECTION\n2\nENTITIES\n" + Line(0, 0, 4, 0) + Line(4, 0, 4, 2) + Line(4, 2, 0, 2) +
				"0\nARC\n8\n0\n10\n0\n20\n1\n40\n1\n50\n90\n51\n270\n0\nENDSEC\n0\nEOF\n");
			string script = Path.Combine(folder, "d.txt");
			File.WriteAllLines(script, new[] { "Open d.dxf", "ValImportDXF 1 16 false", "SimpleAnalysis", "ValSimple A 9.5607" });

			Assert.True(Validator.Process.WantValidationMode(new[] { "-validate", script }));
			int failures = await Validator.Process.RunScriptsAsync(SB.ProductName, SBActions.Open, new[] { ".dxf" });
			Assert.True(failures == 0, File.ReadAllText(script + ".results.txt"));
		}

		// The I-shape builder leaves the thicknesses at -1 until they are entered: that shape is refused and writes no database.
		[Fact]
		public void ExportWritesTheDatabaseOfAnAddedShapeOnly()
		{
			string folder = ControllerTests.CopyShapes();
			try
			{
				ControllerTests.NewProject();
				Assert.True(SB.Controller.AddShape(RectangleShape.TryConstruct(4, 2).Item, 0, 0, true));
				ControllerTests.Area();
				var manager = new ExportManager(out string error, out _);
				Assert.Null(error);
				Assert.Null(manager.SetNewDatabaseName("Exported") ?? manager.SetShapeTypeName(nameof(DB_IShape)));
				var builder = (IShapeBuilder)manager.Builder;
				builder.J = builder.Cw = 1.0;
				Assert.Null(manager.ConstructRealShape(out DB_Base shape));
				Assert.False(SB.Controller.AddToDatabase(shape));
				Assert.False(File.Exists(Path.Combine(folder, "Exported.json")));

				builder.FlangeCenterThickness = builder.FlangeEdgeThickness = 0.5;
				builder.WebThickness = 0.25;
				Assert.Null(manager.ConstructRealShape(out shape));
				Assert.True(SB.Controller.AddToDatabase(shape));
				Assert.True(File.Exists(Path.Combine(folder, "Exported.json")));
			}
			finally
			{
				ControllerTests.DropShapes(folder);
			}
		}
	}
}
