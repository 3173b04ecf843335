using System;
using System.Linq;
using System.Runtime.CompilerServices;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Controls;
using Xunit;
using static ShapeBuilder.Tests.Compare;

namespace ShapeBuilder.Tests
{
	/// <summary>
	/// The example projects the build copies beside the program, listed and opened as the start-up
	/// screen does.
	/// </summary>
	[Collection(ControllerTests.ProgramState)]
	public class ExampleProjectTests
	{
		[Fact]
		public void ExamplesOpenAsTemplatesAndGiveTheirSectionProperties()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ControllerTests).TypeHandle);
			var examples = RecentFileExtensions.SetupExampleFiles(SB.FileExtension);
			Assert.Equal(new[] { "Plate with Hole", "W8X31 with Cover Plate" }, examples.Select(e => e.FileName));
			// An 8 by 6 plate with a 2 inch hole; a W8X31 (A = 9.13, Ix = 110, Iy = 37.1) with an 8 by 1/2 plate on its top flange.
			double yc = 4.0 * 4.25 / 13.13;
			var expected = new[]
			{
				(a: 48.0 - Math.PI, yc: 0.0, ix: 144.0 - Math.PI / 4.0, iy: 256.0 - Math.PI / 4.0),
				(a: 13.13, yc, ix: 110.0 + 9.13 * yc * yc + 8.0 / 96.0 + 4.0 * Math.Pow(4.25 - yc, 2), iy: 37.1 + 4.0 * 64.0 / 12.0)
			};
			for (int i = 0; i < 2; i++)
			{
				Assert.True(SB.Controller.CloseProject(ProjectFile.CloseOption.SilentForceClose));
				Assert.True(SB.Controller.OpenProject(examples[i].FilePath, isTemplate: true));
				Assert.Equal(string.Empty, SB.Controller.FullFileNameAndPath);
				var props = ControllerTests.Wait(() => SB.Controller.Project.SimpleSectionProperties);
				Near(expected[i].a, props.Area, 1e-3);
				Assert.Equal(expected[i].yc, props.CentroidY, 3);
				Near(expected[i].ix, props.Ix, 1e-3);
				Near(expected[i].iy, props.Iy, 1e-3);
			}
		}
	}
}
