using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using IXRARIX.Core.Licensing;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Report;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Licensing;
using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Validation;
using IXRARIX.UI.Validation;
using Xunit;

namespace ShapeBuilder.Tests
{
	/// <summary>
	/// The program's non-graphical path: SB.Controller started with the validation UI, as App does in
	/// validation mode, the script console and the validation runner. The tests share the controller,
	/// so they run one after another in this class.
	/// </summary>
	[Collection(ProgramState)]
	public class ControllerTests
	{
		/// <summary>
		/// Tests that share the program's static state (the controller, the data folder and material file,
		/// the settings folder, the unit style, the report tables) run one after another.
		/// </summary>
		public const string ProgramState = "Program state";

		/// <summary>
		/// The data shipped in the source tree; tests read it and never write to it.
		/// </summary>
		internal static readonly string Data = Path.Combine(Path.GetDirectoryName(Source()), "..", "..", "IXRARIX", "Data");

		internal static readonly string Temp = Start();

		/// <summary>
		/// The controller's shape databases: a copy of the shipped ones.
		/// </summary>
		internal static string Shapes => Path.Combine(Temp, "Shapes");

		private static string Source([CallerFilePath] string path = null) => path;

		private static string Start()
		{
			string temp = Path.Combine(Path.GetTempPath(), "ControllerTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(temp);
			UserPreferences.SettingsFolder = temp;
			MaterialDatabase.DataFile = Path.Combine(Data, "Materials.json");
			CopyShapes(Path.Combine(temp, "Shapes"));
			SB.ConstructProduct();
			SB.Controller.SetUI(SBValidationUI.Instance);
			Assert.Equal(LaunchAction.Normal, Startup(null));
			SBActions.AddCommands();
			return temp;
		}

		/// <summary>
		/// Starts the controller and waits until the shape databases it loads in the background are in.
		/// </summary>
		internal static LaunchAction Startup(string[] args)
		{
			var before = ShapeDatabase.DB;
			LaunchAction action = SB.Controller.Startup(args);
			Assert.True(SpinWait.SpinUntil(() => ShapeDatabase.DB != before, TimeSpan.FromMinutes(1)));
			return action;
		}

		/// <summary>
		/// Points the shape databases at a copy of the shipped ones, in a new temporary folder unless given
		/// one, and loads it: a test that saves them works on its own copy.
		/// </summary>
		internal static string CopyShapes(string folder = null)
		{
			folder = folder ?? Path.Combine(Path.GetTempPath(), "sb-shapes-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(Path.Combine(Data, "Shapes")))
			{
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
			}
			ShapeDatabase.DataFolder = folder;
			Assert.Null(ShapeDatabase.LoadDatabase());
			return folder;
		}

		/// <summary>
		/// Points the shape databases back at the controller's copy and deletes a copy a test used.
		/// </summary>
		internal static void DropShapes(string folder)
		{
			ShapeDatabase.DataFolder = Shapes;
			Assert.Null(ShapeDatabase.LoadDatabase());
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// The report's tables as the controller registers them, less the pictures, which need the window libraries.
		/// </summary>
		internal static void ReportTables() =>
			TableFactory.InitializeTableFactory(ReportTypeDefinitions.TableTypes.Where(t => !typeof(GraphicTable).IsAssignableFrom(t)).ToArray());

		internal static T Wait<T>(Func<T> result) where T : class
		{
			Assert.True(SpinWait.SpinUntil(() => result() != null, TimeSpan.FromMinutes(2)));
			return result();
		}

		internal static double Area() => Wait(() => SB.Controller.Project.SimpleSectionProperties).Area;

		internal static void NewProject()
		{
			UserPreferences.SettingsFolder = Temp;
			Assert.True(SB.Controller.CloseProject(ProjectFile.CloseOption.SilentForceClose));
			Assert.True(SB.Controller.NewProject());
		}

		internal static void NewRectangle(double depth, double width)
		{
			NewProject();
			Assert.True(SB.Controller.AddShape(RectangleShape.TryConstruct(depth, width).Item, 0, 0, true));
		}

		[Fact]
		public void ProjectLivesThroughUndoSaveAndOpen()
		{
			NewRectangle(4, 2);
			Assert.Equal(8.0, Area(), 6);
			var part = SB.Controller.Project.Model.ShapeParts.Single();
			Assert.True(SB.Controller.MoveShape(part, 3, 0));
			Assert.Equal(new[] { "Move Shape " + part.Name, "Add Shape" }, SB.Controller.UndoItems);

			Assert.True(SB.Controller.Undo(2));
			Assert.Empty(SB.Controller.Project.Model.ShapeParts);
			Assert.True(SB.Controller.Redo(2));
			Assert.Equal(3.0, SB.Controller.Project.Model.ShapeParts.Single().Location.X, 6);

			string file = Path.Combine(Temp, "rectangle.sbf");
			Assert.True(SB.Controller.SaveProjectAs(file));
			string dxf = Path.Combine(Temp, "rectangle.dxf");
			SB.Controller.ExportToDXF(dxf);
			Assert.Single(WW.Cad.IO.DxfReader.Read(dxf).Entities, e => e.Layer == "shapes");

			Assert.True(SB.Controller.CloseProject());
			Assert.False(SB.Controller.IsProjectOpen);
			Assert.True(SB.Controller.OpenProject(file, false, true, true));
			Assert.Equal("rectangle.sbf", SB.Controller.CurrentFileName);
			Assert.Equal(3.0, SB.Controller.Project.Model.ShapeParts.Single().Location.X, 6);
			Assert.Equal(8.0, Area(), 6);
			Assert.Contains(SB.Controller.RecentFiles.Items(), i => i.FilePath == Path.GetFullPath(file));
			Assert.Empty(SB.Controller.UndoItems);

			SB.Controller.ReportCrash(new InvalidOperationException("crash"));
			string recovered = RecoveryFile.Instance.FindCrashProtectionProject(SB.FileExtension);
			Assert.Null(RecoveryFile.Instance.FindCrashProtectionProject(SB.FileExtension));
			Assert.True(SB.Controller.OpenProject(recovered, false, false, true));
			Assert.Single(SB.Controller.Project.Model.ShapeParts);
		}

		[Fact]
		public async Task ScriptConsoleRunsCommands()
		{
			NewProject();
			var script = new SBScript(null);
			Assert.Equal("Unit style set to Imperial", await script.Evaluate("SetUnits(\"Imperial\")"));
			await script.Evaluate("AddRectangle(6, 2)");
			Assert.Single(SB.Controller.Project.Model.ShapeParts);
			Assert.Equal("Analysis Finished", await script.Evaluate("await SimpleAnalysis()"));
			Assert.Equal(12.0, double.Parse(await script.Evaluate("GetSectionProperty(\"A\")")), 6);
		}

		[Fact]
		public async Task ValidationRunnerReportsEachLine()
		{
			NewRectangle(5, 2);
			Area();
			Assert.True(SB.Controller.SaveProjectAs(Path.Combine(Temp, "validate.sbf")));
			SB.Controller.ExportToDXF(Path.Combine(Temp, "validate.dxf"));
			string script = Path.Combine(Temp, "validate.txt");
			File.WriteAllLines(script, new[] { "# a rectangle of 5 by 2", "Open validate.sbf", "SimpleAnalysis", "ValSimple A 10 area",
				"Open validate.dxf", "ValImportDXF 1 16 false", "SimpleAnalysis", "ValSimple A $area", "ValSimple A 11" });

			Assert.True(Validator.Process.WantValidationMode(new[] { "-validate", script }));
			int failures = await Validator.Process.RunScriptsAsync(SB.ProductName, SBActions.Open, new[] { ".sbf", ".dxf", ".dwg" });

			Assert.Equal(1, failures);
			string[] report = File.ReadAllLines(script + ".results.txt");
			Assert.Equal(new[] { "PASS 2", "PASS 3", "PASS 4", "PASS 5", "PASS 6", "PASS 7", "PASS 8", "FAIL 9" }, report.Skip(1).Take(8).Select(l => l.Substring(0, 6)));
			Assert.Equal("7 passed, 1 failed", report.Last());
		}

		[Fact]
		public void LicenceServerRefuses()
		{
			SB.ConstructProduct();
			LicensingServices.CommercialStartup(false);
			Assert.Equal(LicenseType.Unlicensed, LicenseeInformation.License);
			Assert.Equal(SpecialLevel.Level0, LicenseeInformation.VALevel);
			Assert.Equal(string.Empty, LicenseeInformation.Engineer);
			Assert.Equal("Unlicensed", LicenseeInformation.LicenseText(LicenseeInformation.License));
		}
	}
}
