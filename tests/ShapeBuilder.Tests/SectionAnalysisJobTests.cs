/*
 * Drives the running controller through the script console and the validation runner on projects
 * built by the ControllerTests helpers. Run evaluates one console command under a time limit.
 * Validate writes lines to a temporary script, puts the runner into validation mode for it, and
 * returns the rows of the report file the runner writes beside it. The tests cover rotation
 * invariance of J and Cw, normal stress at edge points, a hole in a large part, report tables, and
 * comparison to four figures.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Validation;
using IXRARIX.UI.Validation;
using Xunit;
using static ShapeBuilder.Tests.Compare;

namespace ShapeBuilder.Tests
{
	/// <summary>
	/// Section analysis as a user runs it: SB.Controller with the validation UI, the script console
	/// and the validation runner, on the open project.
	/// </summary>
	[Collection(ControllerTests.ProgramState)]
	public class SectionAnalysisJobTests
	{
		private static readonly TimeSpan smLimit = TimeSpan.FromMinutes(1);

		/// <summary>
		/// The console's answer; an analysis that never finishes is stopped at the time limit.
		/// </summary>
		private static async Task<string> Run(SBScript script, string input)
		{
			Task<string> run = script.Evaluate(input);
			// WhenAny finishes with whichever task ends first; if the delay wins, the console is
			// told to quit before its result is awaited.
			if (await Task.WhenAny(run, Task.Delay(smLimit)) != run)
			{
				script.Quit();
			}
			return await run;
		}

		/// <summary>
		/// Runs the lines as a validation script on the open project; the report's result lines.
		/// </summary>
		private static async Task<string[]> Validate(params string[] lines)
		{
			string script = Path.Combine(Path.GetTempPath(), "SectionAnalysisJobTests-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllLines(script, lines);
			// The runner must accept the validation arguments before RunScriptsAsync runs them.
			Assert.True(Validator.Process.WantValidationMode(new[] { "-validate", script }));
			Task<int> run = Validator.Process.RunScriptsAsync(SB.ProductName, SBActions.Open, new[] { ".sbf" });
			// Assert.Same fails the test when the delay finished before the runner did.
			Assert.Same(run, await Task.WhenAny(run, Task.Delay(smLimit)));
			string[] report = File.ReadAllLines(script + ".results.txt");
			File.Delete(script);
			File.Delete(script + ".results.txt");
			// The first line of the report is skipped, and one row is kept per script line.
			return report.Skip(1).Take(lines.Length).ToArray();
		}

		[Fact]
		public async Task RotatedSectionMeshesAsUnrotated()
		{
			ControllerTests.NewRectangle(6, 2);
			var script = new SBScript(null);
			string name = SB.Controller.Project.Model.ShapeParts.Single().Name;
			double j = 0.0, cw = 0.0;
			// Angle 0 comes first for each mesh ratio, so the baseline J and Cw are retaken at
			// every ratio and each rotation is compared with the unrotated section meshed the same
			// way.
			foreach (double ratio in new[] { 6.0, 3.0 })
			{
				Assert.Equal("Mesh size set", await Run(script, $"SetMesh({ratio})"));
				foreach (double angle in new[] { 0.0, 30.0, 60.0, 90.0, -30.0 })
				{
					Assert.Equal("Rotated", await Run(script, $"RotateTo(\"{name}\", {angle})"));
					Assert.Equal("Analysis Finished", await Run(script, "await AdvancedAnalysis()"));
					var rotated = SB.Controller.Project.AdvSectionProperties;
					(j, cw) = angle == 0.0 ? (rotated.J, rotated.Cw) : (j, cw);
					Near(j, rotated.J, 0.01);
					Near(cw, rotated.Cw, 0.01);
				}
			}

			// The same outline entered at 30 degrees, analysed by the validation runner at ratio 3,
			// the default, which SetMesh left for new projects.
			Assert.True(SB.Controller.CloseProject(ProjectFile.CloseOption.SilentForceClose));
			Assert.True(SB.Controller.NewProject());
			double c = Math.Cos(Math.PI / 6.0), s = Math.Sin(Math.PI / 6.0);
			// The corners of a 2 x 6 rectangle, turned 30° by the rotation matrix (c, -s; s, c).
			Assert.True(SB.Controller.AddShape(new[] { (-1, -3), (1, -3), (1, 3), (-1, 3) }.Select(p => (IPoint3D)new Point3D(c * p.Item1 - s * p.Item2, s * p.Item1 + c * p.Item2))));
			Assert.StartsWith("PASS", (await Validate("AdvancedAnalysis")).Single());
			Near(j, SB.Controller.Project.AdvSectionProperties.J, 0.01);
			Near(cw, SB.Controller.Project.AdvSectionProperties.Cw, 0.01);
		}

		[Fact]
		public async Task NormalStressFoundOnEveryEdge()
		{
			ControllerTests.NewRectangle(6, 2);
			Assert.Equal("Load applied", await Run(new SBScript(null), "ApplyCentroidLoad(48, 0, 0, 0, 0, 0)"));
			string[] points = { "(1, 3)", "(0, 3)", "(1, 0)", "(1, -3)", "(-1, 3)", "(-1, -3)", "(-1, 0)" };
			// An axial 48 on the 6 x 2 area of 12 gives a uniform 4 at every corner and edge
			// midpoint.
			string[] report = await Validate(new[] { "NormalStressAnalysis" }.Concat(points.Select(p => $"ValNormalStress {p} 4")).ToArray());
			Assert.All(report, line => Assert.StartsWith("PASS", line));
		}

		[Fact]
		public async Task HoleKeptInLargePart()
		{
			ControllerTests.NewRectangle(50, 100);
			var script = new SBScript(null);
			string hole = await Run(script, "AddCircle(20)");
			Assert.Equal("Modified", await Run(script, $"ToggleHole(\"{hole}\")"));
			Assert.Equal("Analysis Finished", await Run(script, "await SimpleAnalysis()"));
			// The 50 x 100 block is 5000; a hole of diameter 20 takes away 100π ≈ 314.16, leaving
			// about 4685.84.
			Near(5000.0 - 100.0 * Math.PI, SB.Controller.Project.SimpleSectionProperties.Area, 1e-3);
		}

		[Fact]
		public async Task ReportTablesShowSimpleProperties()
		{
			ControllerTests.NewRectangle(6, 2);
			ControllerTests.ReportTables();
			ControllerTests.Area();
			var script = new SBScript(null);
			string[] titles = { "Overall Properties", "Geometric Properties", "Principal Properties", "Plastic Properties", "Polar Properties" };
			foreach (string title in titles)
			{
				Assert.Equal(title + " added to report.", await Run(script, $"AddTable(\"{title}\")"));
			}
			// Only tables with rows are written out, each headed by its title.
			string[] report = SB.Controller.ActiveTextReport.AsDelimitedText('\t').Split(Environment.NewLine);
			// Subset passes when every title appears as a whole line of the report.
			Assert.Subset(report.ToHashSet(), titles.ToHashSet());
		}

		[Fact]
		public async Task ValidationComparesToFourFigures()
		{
			ControllerTests.NewRectangle(5, 2);
			// Ix = 20.833...
			string[] report = await Validate("SimpleAnalysis", "ValSimple Ix 20.83", "ValSimple Ix 20.82");
			Assert.Equal(new[] { "PASS", "PASS", "FAIL" }, report.Select(l => l.Substring(0, 4)));
		}
	}
}
