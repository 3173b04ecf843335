using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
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

		private static double Area()
		{
			for (int i = 0; i < 600 && SB.Controller.Project.SimpleSectionProperties == null; i++)
			{
				Thread.Sleep(50);
			}
			return SB.Controller.Project.SimpleSectionProperties.Area;
		}

		private static void NewProject()
		{
			Assert.True(SB.Controller.CloseProject(ProjectFile.CloseOption.SilentForceClose));
			Assert.True(SB.Controller.NewProject());
		}

		// A plate of 100 x 50 mm with a hole of 20 mm: (5000 - 314) mm² = 7.26 in², with the window's arguments.
		[Fact]
		public void OpenCascadeFilesComeInAtTheirSize()
		{
			foreach (var (file, type) in new[] { ("step", CADFileType.STEP), ("igs", CADFileType.IGES), ("brep", CADFileType.BREP) })
			{
				NewProject();
				Assert.Null(SBCreateShapes.FromOpenCascadeFile(DataFile("OccFaceWithHole." + file), type, MetricUtility.ToInches(1.0)));
				Assert.Equal(7.26, Area(), 2);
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
	}
}
