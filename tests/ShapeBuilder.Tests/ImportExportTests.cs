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
	}
}
