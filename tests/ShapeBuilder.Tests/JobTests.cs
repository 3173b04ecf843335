using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Management;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Validation;
using Xunit;

namespace ShapeBuilder.Tests
{
	/// <summary>
	/// The program's jobs run as the user runs them, through the controller with the validation UI and the
	/// script console (see ControllerTests), each checked by what it computes.
	/// </summary>
	[Collection(ControllerTests.ProgramState)]
	public class JobTests
	{
		private static IReadOnlyList<StructuralSectionPart> Parts => SB.Controller.Project.Model.ShapeParts;

		private static IPoint3D[] Points(params double[] xy) => Enumerable.Range(0, xy.Length / 2).Select(i => (IPoint3D)new Point3D(xy[2 * i], xy[2 * i + 1])).ToArray();

		/// <summary>
		/// The points, rounded, in one order, so that outlines compare whatever corner they start at.
		/// </summary>
		private static string Corners(IEnumerable<IPoint3D> points) => string.Join(" ", points.Select(p => (Math.Round(p.X, 6) + 0.0, Math.Round(p.Y, 6) + 0.0)).OrderBy(p => p));

		private static string Corners(params double[] xy) => Corners(Points(xy));

		private static string Outline(StructuralSectionPart part) => Corners(part.Geometry.Single().Boundary.CornerPoints);

		private static bool AddRectangle(double depth, double width, double x, double y) =>
			SB.Controller.AddShape(RectangleShape.TryConstruct(depth, width).Item, x, y, false);

		/// <summary>
		/// Makes a change and waits until the analysis it starts has run its last stage and the controller
		/// has told the UI so, which comes after the report has taken the result in.
		/// </summary>
		private static void Analyse(Func<bool> change)
		{
			using (var done = new SemaphoreSlim(0))
			{
				EventHandler<ChangeType> last = (sender, type) =>
				{
					if (type == ChangeType.ShearFlowDone)
					{
						done.Release();
					}
				};
				SBValidationUI.Instance.MessageEvent += last;
				try
				{
					Assert.True(change());
					Assert.True(done.Wait(TimeSpan.FromMinutes(2)));
				}
				finally
				{
					SBValidationUI.Instance.MessageEvent -= last;
				}
			}
			Assert.False(SB.Controller.Project.ShearFlowInfo.HasError);
		}

		[Fact]
		public void StartupOpensTheProjectNamedOnTheCommandLine()
		{
			ControllerTests.NewRectangle(2, 6);
			string file = Path.Combine(ControllerTests.Temp, "startup.sbf");
			Assert.True(SB.Controller.SaveProjectAs(file));
			Assert.True(SB.Controller.CloseProject());

			Assert.Equal(LaunchAction.Normal, ControllerTests.Startup(new[] { file }));
			Assert.Equal("startup.sbf", SB.Controller.CurrentFileName);
			Assert.Equal(12.0, ControllerTests.Area(), 9);

			// Any other argument leaves the choice to the startup screen.
			Assert.True(SB.Controller.CloseProject());
			Assert.Equal(LaunchAction.Normal, ControllerTests.Startup(new[] { Path.ChangeExtension(file, ".txt") }));
			Assert.False(SB.Controller.IsProjectOpen);
		}

		[Fact]
		public async Task OutlinesFromPointsScriptAndTextBecomeParts()
		{
			ControllerTests.NewProject();
			var script = new SBScript(null);
			Assert.Equal("Unit style set to Metric", await script.Evaluate("SetUnits(\"Metric\")"));

			// An L drawn clockwise is kept counter-clockwise.
			Assert.True(SB.Controller.AddShape(Points(0, 0, 0, 3, 1, 3, 1, 1, 4, 1, 4, 0)));
			Assert.False(Parts[0].Geometry.Single().Boundary.HasClockwiseOrdering);
			Assert.Equal(Corners(0, 0, 0, 3, 1, 3, 1, 1, 4, 1, 4, 0), Outline(Parts[0]));

			// The script and the text file give millimetres.
			Assert.Equal("Part 2", script.AddShape(new List<double> { 254, 304.8, 304.8, 254 }, new List<double> { 0, 0, 50.8, 50.8 }));
			Assert.Equal(Corners(10, 0, 12, 0, 12, 2, 10, 2), Outline(Parts[1]));
			Assert.Equal("Please specify at least three points.", script.AddShape(new List<double> { 0, 1 }, new List<double> { 0, 1 }));

			string text = Path.Combine(ControllerTests.Temp, "outline.txt");
			File.WriteAllText(text, "mm\n(508, 0)\n558.8\t0\n1 2 3\n508,25.4\n");
			Assert.Null(SBCreateShapes.FromText(text));
			Assert.Equal(Corners(20, 0, 22, 0, 20, 1), Outline(Parts[2]));
			// The import lets go of the file.
			File.Open(text, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			File.WriteAllText(text, "1 1\n2 2\n");
			Assert.Equal("Not enough points were found to define a polygon", SBCreateShapes.FromText(text));

			Assert.Equal(6.0 + 4.0 + 1.0, ControllerTests.Area(), 9);

			// A title line may come before the unit line.
			File.WriteAllText(text, "Bracket\nmm\n0 0\n25.4 0\n0 25.4\n");
			Assert.Null(SBCreateShapes.FromText(text));
			Assert.Equal(Corners(0, 0, 1, 0, 0, 1), Outline(Parts[3]));
		}

		[Fact]
		public async Task ScriptEditsTakeTheUnitStyleAndDeleteOnlyWhatTheyName()
		{
			ControllerTests.NewProject();
			var script = new SBScript(null);
			Assert.Equal("Unit style set to Metric", await script.Evaluate("SetUnits(\"Metric\")"));

			// Millimetres and degrees: the lips stand at a right angle.
			Assert.Equal("Bent Zee with Lips 1", script.AddBentZeeLips(203.2, 63.5, 2.54, 2.54, 19.05, 90));
			var zee = Assert.IsType<BentZeeLipsShape>(Assert.IsType<ParametricStructuralSectionPart>(Parts[0]).CopyOfParametricShape());
			Assert.Equal(Math.PI / 2, zee.LipAngle, 9);

			// The corner at (25.4, 0) mm is moved to (50.8, 0) mm.
			Assert.Equal("Part 1", script.AddShape(new List<double> { 0, 25.4, 0 }, new List<double> { 0, 0, 25.4 }));
			SB.Controller.ChangeSelection(Parts[1].DimensionTargets.Single(t => t.CurrentLocation.IsClose(new Point3D(1, 0), 1e-9)));
			Assert.Equal("Boundary modified", script.MovePointTo(50.8, 0));
			Assert.Equal(Corners(0, 0, 2, 0, 0, 1), Outline(Parts[1]));

			// A name that matches nothing deletes nothing, whatever is selected.
			SB.Controller.ChangeSelection(Parts[1]);
			script.Delete("Part 2");
			Assert.Equal(2, Parts.Count);
		}

		[Fact]
		public void PartsMirrorFlipRotateCopyAndDelete()
		{
			ControllerTests.NewProject();
			// A right triangle; its location is its centroid, (1, 2).
			Assert.True(SB.Controller.AddShape(Points(0, 0, 3, 0, 0, 6)));
			Assert.True(SB.Controller.MirrorSelectedShapes());
			Assert.Equal(Corners(2, 0, -1, 0, 2, 6), Outline(Parts[0]));
			Assert.True(SB.Controller.Undo());
			SB.Controller.ChangeSelection(Parts[0]);
			Assert.True(SB.Controller.FlipSelectedShapes());
			Assert.Equal(Corners(0, 4, 3, 4, 0, -2), Outline(Parts[0]));

			Assert.True(SB.Controller.RotateAboutPoint(Math.PI / 2, Point3D.Origin));
			Assert.Equal(Corners(-4, 0, -4, 3, 2, 0), Outline(Parts[0]));
			// The turned mirror image keeps its outline through a save and an open.
			string file = Path.Combine(ControllerTests.Temp, "mirrored.sbf");
			Assert.True(SB.Controller.SaveProjectAs(file));
			Assert.True(SB.Controller.OpenProject(file, false, false, false));
			Assert.Equal(Corners(-4, 0, -4, 3, 2, 0), Outline(Parts[0]));
			SB.Controller.ChangeSelection(Parts[0]);
			// Six quick turns of the default 15 degrees about the part's centroid, now (-2, 1).
			for (int i = 0; i < 6; i++)
			{
				Assert.True(SB.Controller.RotateSelectedShape(false));
			}
			Assert.Equal(Corners(-1, -1, -4, -1, -1, 5), Outline(Parts[0]));

			// The copy lands half the part's width right and half its height down.
			Assert.True(SB.Controller.CopySelectedShapes());
			Assert.True(SB.Controller.PasteCopiedShapes());
			Assert.Equal(Corners(0.5, -4, -2.5, -4, 0.5, 2), Outline(Parts.Single(p => p.Name == "Part 1!")));
			new SBScript(null).Delete("Part 1");
			Assert.Equal("Part 1!", Parts.Single().Name);
		}

		[Fact]
		public void PartsSnapAlignSpaceAndArray()
		{
			ControllerTests.NewProject();
			Assert.True(AddRectangle(2, 2, 0, 0));
			Assert.True(AddRectangle(2, 4, 10, 3));
			Assert.True(AddRectangle(2, 2, 30, 0));
			var parts = Parts.ToList();

			// The smaller part moves until it touches the larger; then both take the lower bottom.
			SB.Controller.ChangeSelection(parts.Take(2));
			Assert.True(SB.Controller.SnapSelected(SnapMethod.LeftRight));
			Assert.Equal(Corners(6, -1, 8, -1, 8, 1, 6, 1), Outline(parts[0]));
			Assert.True(SB.Controller.AlignSelected(AlignmentMethod.Bottom));
			Assert.Equal(Corners(8, -1, 12, -1, 12, 1, 8, 1), Outline(parts[1]));
			// Centres 7, 10 and 30 are spread to 7, 18.5 and 30.
			SB.Controller.ChangeSelection(parts);
			Assert.True(SB.Controller.SpaceEvenly(SpacingMethod.Horizontal));
			Assert.Equal(Corners(16.5, -1, 20.5, -1, 20.5, 1, 16.5, 1), Outline(parts[1]));

			// Two by two copies 1.5 times the part's size apart, about its centre, then parts of their own.
			SB.Controller.ChangeSelection(parts[0]);
			Assert.True(SB.Controller.GenerateArrayOfShape());
			Assert.Equal(4, parts[0].Geometry.Count());
			Assert.True(SB.Controller.ExplodeShapeArray());
			Assert.Equal(Corners(5.5, -1.5, 5.5, 1.5, 8.5, -1.5, 8.5, 1.5), Corners(Parts.Where(p => p.Name.StartsWith("Rectangle 1 ")).Select(p => p.Location)));

			// A polar array: seven copies on a circle.
			SB.Controller.ChangeSelection(parts[2]);
			Assert.True(SB.Controller.GeneratePolarArrayOfShape());
			var centres = parts[2].Geometry.Select(g => g.Boundary).ToList();
			Assert.Equal(7, centres.Count);
			Assert.All(centres, c => Assert.Equal(4.0, c.Area, 9));
			double x = centres.Average(c => c.Centroid.X), y = centres.Average(c => c.Centroid.Y);
			var radii = centres.Select(c => Math.Sqrt(Math.Pow(c.Centroid.X - x, 2) + Math.Pow(c.Centroid.Y - y, 2))).ToList();
			Assert.All(radii, r => Assert.Equal(radii[0], r, 6));
		}

		[Fact]
		public void PartsMergeIntersectSubtractAndSplit()
		{
			ControllerTests.NewProject();
			// A cross of a 4 by 2 and a 2 by 4 rectangle.
			Assert.True(AddRectangle(2, 4, 0, 0));
			Assert.True(AddRectangle(4, 2, 0, 0));
			SB.Controller.ChangeSelection(Parts);
			Assert.True(SB.Controller.MergeSelectedShapes());
			Assert.Equal(8.0 + 8.0 - 4.0, Parts.Single().Geometry.Single().Boundary.Area, 9);
			Assert.True(SB.Controller.Undo());
			SB.Controller.ChangeSelection(Parts);
			Assert.True(SB.Controller.IntersectSelectedShapes());
			Assert.Equal(Corners(-1, -1, 1, -1, 1, 1, -1, 1), Outline(Parts.Single()));
			Assert.True(SB.Controller.Undo());

			// The upright one, moved over the right end as a hole, cuts it off.
			Assert.True(SB.Controller.MoveShape(Parts[1], 2, 0));
			SB.Controller.ChangeSelection(Parts[1]);
			Assert.True(SB.Controller.ToggleSelectedShapeHole());
			SB.Controller.ChangeSelection(Parts);
			Assert.True(SB.Controller.SubtractSelectedShapes());
			Assert.Equal(Corners(-2, -1, 1, -1, 1, 1, -2, 1), Outline(Parts.Single()));

			// Split 1 from the left edge.
			SB.Controller.ChangeSelection(Parts);
			Assert.True(SB.Controller.SplitSelectedShapes(1, false));
			Assert.Equal(new[] { Corners(-1, -1, 1, -1, 1, 1, -1, 1), Corners(-2, -1, -1, -1, -1, 1, -2, 1) }, Parts.Select(Outline).OrderBy(o => o, StringComparer.Ordinal));
		}

		[Fact]
		public void SplitKeepsWhatLiesWhollyOnOneSide()
		{
			// Two by two pipes cut 0.3 from the first one's left edge: the line crosses the walls of one
			// column, their bores lie wholly right of it, and so does the other column.
			ControllerTests.NewProject();
			Assert.True(SB.Controller.AddShape(PipeShape.TryConstruct(6.0, 5.0).Item, 0, 0, true));
			Assert.True(SB.Controller.GenerateArrayOfShape());
			double net = ControllerTests.Area();
			SB.Controller.ChangeSelection(Parts);
			Assert.True(SB.Controller.SplitSelectedShapes(0.3, false));
			Assert.Equal(net, ControllerTests.Area(), 6);
			Assert.Equal(net, Parts.Sum(p => (p.IsAHole ? -1.0 : 1.0) * p.Geometry.Single().Boundary.Area), 6);
		}

		[Fact]
		public async Task LoadsInEachAxisSystemGiveTheExtremeFibreStress()
		{
			// 6 wide and 2 deep with a corner at the origin: A = 12, Ix = 4, Iy = 36, centroid (3, 1); the
			// principal axis 1 is y.
			ControllerTests.NewProject();
			var script = new SBScript(null);
			Assert.Equal("Unit style set to Imperial", await script.Evaluate("SetUnits(\"Imperial\")"));
			Assert.True(AddRectangle(2, 6, 3, 1));
			Analyse(() => SB.Controller.ModifyShearFlowLocations(new ShearFlowLocations(new double[0], new[] { 1.0 })));

			// kip, kip-ft, in, degrees in; ksi out. P / A = 1 ksi throughout.
			void Stress(Func<string> apply, double max, double min)
			{
				Analyse(() => apply() == "Load applied");
				Assert.Equal(max, script.NormalStress(true), 3);
				Assert.Equal(min, script.NormalStress(false), 3);
			}
			// M c / Ix = 12 * 1 / 4.
			Stress(() => script.ApplyCentroidLoad(12, 0, 6, 1, 0, 0), 1 + 3, 1 - 3);
			// The cut through the neutral axis: Q = b h^2 / 8 = 3, q = V Q / Ix.
			var cut = Assert.Single(SB.Controller.Project.ShearFlow.OfType<ShearFlowLine>());
			Assert.Equal(6.0 * 4.0 / 8.0, cut.Qx, 6);
			Assert.Equal(6.0 * 3.0 / 4.0, cut.Fvy, 6);
			// About y: M c / Iy = 12 * 3 / 36.
			Stress(() => script.ApplyPrincipalLoad(12, 0, 6, 1, 0, 0), 1 + 1, 1 - 1);
			// The shear centre of a rectangle is its centroid.
			Stress(() => script.ApplyShearCenterLoad(12, 0, 6, 1, 0, 0), 1 + 3, 1 - 3);
			// P at the corner: P ey c / Ix + P ex c / Iy = 12 * 1 * 1 / 4 + 12 * 3 * 3 / 36.
			Stress(() => script.ApplyGlobalLoad(12, 0, 0, 0, 0, 0), 1 + 3 + 3, 1 - 3 - 3);
			// P 1.5 right of the centroid and 1 kip-ft about an axis turned to y: (P e - M) c / Iy = (18 - 12) * 3 / 36.
			Stress(() => script.ApplyCustomLoad(12, 0, 0, 1, 0, 0, 4.5, 1, 90), 1 + 0.5, 1 - 0.5);

			// Two parts apart have no torsion analysis, so no shear centre: the stress stage says so.
			Analyse(() => AddRectangle(2, 2, 20, 0));
			Assert.Equal("Load applied", script.ApplyShearCenterLoad(12, 0, 0, 0, 0, 0));
			Assert.Contains("shear center is unknown", ControllerTests.Wait(() => SB.Controller.Project.NormalStressInfo).Error.Heading);
		}

		[Fact]
		public async Task ResultsAndTheSectionExportAndReadBack()
		{
			ControllerTests.NewProject();
			var script = new SBScript(null);
			Assert.Equal("Unit style set to Imperial", await script.Evaluate("SetUnits(\"Imperial\")"));
			Analyse(() => AddRectangle(2, 6, 0, 0));
			Assert.True(SB.Controller.SaveProjectAs(Path.Combine(ControllerTests.Temp, "plate.sbf")));
			double j = SB.Controller.Project.AdvSectionProperties.J;

			// One header line, then a row a call.
			string results = Path.Combine(ControllerTests.Temp, "results.txt");
			File.Delete(results);
			Assert.Equal("Section properties written.", script.AppendResults(results));
			Assert.Equal("Section properties written.", script.AppendResults(results));
			string[] lines = File.ReadAllLines(results);
			Assert.Equal(3, lines.Length);
			string[] header = lines[0].Split('\t'), row = lines[2].Split('\t');
			Assert.Equal("plate.sbf", row[0]);
			Assert.Equal("12", row[Array.IndexOf(header, "A (in²)")]);
			Assert.Equal("4", row[Array.IndexOf(header, "Ix (in⁴)")]);
			Assert.Equal(j, double.Parse(row[Array.IndexOf(header, "J (in⁴)")]), 3);

			// As the export dialog does, into a new database and category of a copy of the shapes.
			string shapes = ControllerTests.CopyShapes();
			try
			{
				var manager = new ExportManager(out string error, out string warning);
				Assert.Null(error ?? warning);
				Assert.Null(manager.SetNewDatabaseName("My Sections"));
				Assert.Null(manager.SetNewCategoryName("Plates"));
				Assert.Null(manager.SetShapeTypeName(typeof(DB_Rectangle).DisplayName()));
				Assert.Null(manager.SetShapeName("PL6X2"));
				Assert.Null(manager.ConstructRealShape(out DB_Base shape));
				Assert.True(SB.Controller.AddToDatabase(shape));

				Assert.Null(ShapeDatabase.LoadDatabase());
				var plate = Assert.IsType<DB_Rectangle>(ShapeDatabase.DB.FindShape(@"My Sections\Plates\PL6X2", false, false));
				Assert.Equal((6.0, 2.0, 12.0, 4.0, j), (plate.Width, plate.Depth, plate.Area, plate.Ix, plate.J));
			}
			finally
			{
				ControllerTests.DropShapes(shapes);
			}
		}

		[Fact]
		public async Task ReportTablesFollowTheModelAndTheUnits()
		{
			ControllerTests.NewProject();
			var script = new SBScript(null);
			Assert.Equal("Unit style set to Imperial", await script.Evaluate("SetUnits(\"Imperial\")"));
			Assert.True(AddRectangle(2, 6, 0, 0));
			Analyse(() => AddRectangle(2, 2, 10, 0));
			ControllerTests.ReportTables();
			Assert.Equal("Individual Part Properties added to report.", script.AddTable("Individual Part Properties"));
			Assert.Contains("\nRectangle 1,ASTM A36,", SB.Controller.ActiveTextReport.AsDelimitedText(','));

			// A field holding the delimiter is quoted; the rows follow the model and the units: 12 in^2 = 7741.92 mm^2.
			var template = Parts[0].Clone();
			template.Name = "Plate, left";
			Analyse(() => SB.Controller.ModifyShapes(ModificationSet.Create(Parts[0], template)));
			Assert.Matches("\n\"Plate, left\",ASTM A36,[0-9.]+,1,12,", SB.Controller.ActiveTextReport.AsDelimitedText(','));
			Assert.Equal("Unit style set to Metric", await script.Evaluate("SetUnits(\"Metric\")"));
			Assert.Matches("\n\"Plate, left\",ASTM A36,[0-9.]+,1,7741.92,", SB.Controller.ActiveTextReport.AsDelimitedText(','));

			// The loads table gives the definitions only when descriptions are asked for.
			Assert.Equal("Applied Loads added to report.", script.AddTable("Applied Loads"));
			Assert.DoesNotContain("Torsional moment", SB.Controller.ActiveTextReport.AsDelimitedText(','));
			Assert.True(SB.Controller.ActiveReportShowDescriptions(true));
			Assert.Contains("\nT,0,kN-m,Torsional moment applied to the section", SB.Controller.ActiveTextReport.AsDelimitedText(','));
		}
	}
}
