/*
 * Wires each UICommand to the window through CommandBindings, so any control whose Command is a
 * UICommand runs these handlers and is enabled by the matching predicate. Most handlers forward to
 * SB.Controller; the file dialogs, the unit-style picker, printing and clipboard work are handled
 * here. IsOpen, HasShapes and HasSelection each short-circuit before they read the project, so no
 * project state is touched while no project is open. BindCommands must run before the commands are
 * used, because a routed command with no binding here stays disabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Units;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Licensing;
using IXRARIX.ShapeBuilder.Controls;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Dialogs;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Controls;
using IXRARIX.UI.Utilities;
using Microsoft.Win32;
using CADFileType = IXRARIX.ShapeBuilder.Management.SBCreateShapes.CADFileType;

namespace IXRARIX.ShapeBuilder
{
	public partial class MainWindow
	{
		private static bool IsOpen => SB.Controller.IsProjectOpen;

		private static bool HasSelection => IsOpen && SB.Controller.Project.Model.ShapeParts.Any(p => p.IsSelected);

		private static bool HasShapes => IsOpen && SB.Controller.Project.Model.ShapeParts.Count > 0;

		/// <summary>
		/// Binds a command: run executes it, canRun (null: always) enables it. A command that returns a message
		/// shows it.
		/// </summary>
		private void Bind(RoutedCommand command, Action<ExecutedRoutedEventArgs> run, Func<bool> canRun = null)
		{
			// WPF asks CanExecute again whenever it requeries commands, so each predicate should
			// stay cheap and have no side effects.
			CommandBindings.Add(new CommandBinding(command, (s, e) => run(e), (s, e) => e.CanExecute = canRun == null || canRun()));
		}

		/// <summary>
		/// Adapts handlers that ignore the event arguments.
		/// </summary>
		private void Bind(RoutedCommand command, Action run, Func<bool> canRun = null)
		{
			Bind(command, e => run(), canRun);
		}

		/// <summary>
		/// The importers return an error text. A null or empty text shows nothing.
		/// </summary>
		private static void Report(string error)
		{
			if (!string.IsNullOrEmpty(error))
				Message(error);
		}

		private void BindCommands()
		{
			// Files
			Bind(UICommands.NewGeneral, () => SB.Controller.NewProject());
			Bind(UICommands.OpenProject, () => SB.Controller.OpenProject());
			// The parameter is a RecentFileItem when the command comes from the ribbon's
			// recent-files pane, or a plain path string. Any other parameter does nothing.
			Bind(UICommands.OpenRecentFile, e => { if (e.Parameter is RecentFileItem item) SB.Controller.OpenProject(item.FilePath); else if (e.Parameter is string path) SB.Controller.OpenProject(path); });
			Bind(UICommands.OpenExample, OpenExample);
			// Saving, results export and the CAD imports need an open project. New, Open, examples
			// and ImportSCL are enabled without one.
			Bind(UICommands.SaveProject, () => SB.Controller.SaveProject(), () => IsOpen);
			Bind(UICommands.SaveProjectAs, () => SB.Controller.SaveProjectAs(), () => IsOpen);
			Bind(UICommands.ImportDXFDWG, e => OnImportDXFDWG(this, e), () => IsOpen);
			Bind(UICommands.ImportIGES, () => ImportOpenCascade(CADFileType.IGES, "IGES files (*.igs;*.iges)|*.igs;*.iges"), () => IsOpen);
			Bind(UICommands.ImportSTEP, () => ImportOpenCascade(CADFileType.STEP, "STEP files (*.stp;*.step)|*.stp;*.step"), () => IsOpen);
			Bind(UICommands.ImportBREP, () => ImportOpenCascade(CADFileType.BREP, "BREP files (*.brep;*.rle)|*.brep;*.rle"), () => IsOpen);
			Bind(UICommands.ImportCSFDB, () => ImportOpenCascade(CADFileType.CSFDB, "CSFDB files (*.csfdb)|*.csfdb"), () => IsOpen);
			Bind(UICommands.ImportTextOutline, () => { var path = AskOpen("Text outline (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*"); if (path != null) Report(SBCreateShapes.FromText(path)); }, () => IsOpen);
			Bind(UICommands.ImportSCL, () => { var path = AskOpen("Cold-formed shape library (*.scl)|*.scl|All files (*.*)|*.*"); if (path != null) SB.Controller.ImportSCL(path); });
			// Database and DXF export also need at least one shape.
			Bind(UICommands.ExportDatabase, () => ExportDialog.Export(this), () => HasShapes);
			Bind(UICommands.ExportDXFDWG, () => { var path = AskSave("DXF files (*.dxf)|*.dxf", ".dxf"); if (path != null) SB.Controller.ExportToDXF(path); }, () => HasShapes);
			Bind(UICommands.ExportResultsText, ExportResults, () => IsOpen);
			Bind(UICommands.ExitApplication, Close);

			// Printing
			Bind(UICommands.Print, () => Print(true), () => IsOpen);
			// Print passes true and PrintPreview passes false to the same handler.
			Bind(UICommands.PrintPreview, () => Print(false), () => IsOpen);
			Bind(UICommands.PageSetup, PageSetup);

			// Edit and select
			Bind(UICommands.Undo, () => SB.Controller.Undo(1), () => IsOpen && SB.Controller.UndoItems.Any());
			// Undo and Redo each step one item. They are enabled only while the controller's
			// history lists are non-empty.
			Bind(UICommands.Redo, () => SB.Controller.Redo(1), () => IsOpen && SB.Controller.RedoItems.Any());
			Bind(UICommands.Copy, CopyToClipboard, () => IsOpen);
			Bind(UICommands.Paste, () => SB.Controller.PasteCopiedShapes(), () => IsOpen);
			Bind(UICommands.Delete, () => SB.Controller.DeleteSelected(), () => IsOpen);
			Bind(UICommands.SelectAll, () => SB.Controller.ChangeSelection(SB.Controller.Project.Model.ShapeParts), () => HasShapes);
			// Inverting selects exactly the parts that are not selected now.
			Bind(UICommands.InvertSelection, () => SB.Controller.ChangeSelection(SB.Controller.Project.Model.ShapeParts.Where(p => !p.IsSelected).ToList()), () => HasShapes);
			Bind(UICommands.SelectNone, () => SB.Controller.UnselectAll(), () => IsOpen);
			Bind(UICommands.SelectNext, () => SB.Controller.SelectNextShape(IsShiftKeyDown), () => HasShapes);
			// Snap, align and spacing need a selection. The move commands need only shapes, and
			// their Large variants pass true.
			Bind(UICommands.SnapLeftRight, () => SB.Controller.SnapSelected(SnapMethod.LeftRight), () => HasSelection);
			Bind(UICommands.SnapTopBottom, () => SB.Controller.SnapSelected(SnapMethod.TopBottom), () => HasSelection);
			Bind(UICommands.AlignTop, () => SB.Controller.AlignSelected(AlignmentMethod.Top), () => HasSelection);
			Bind(UICommands.AlignBottom, () => SB.Controller.AlignSelected(AlignmentMethod.Bottom), () => HasSelection);
			Bind(UICommands.AlignLeft, () => SB.Controller.AlignSelected(AlignmentMethod.Left), () => HasSelection);
			Bind(UICommands.AlignRight, () => SB.Controller.AlignSelected(AlignmentMethod.Right), () => HasSelection);
			Bind(UICommands.AlignVertical, () => SB.Controller.AlignSelected(AlignmentMethod.Vertical), () => HasSelection);
			Bind(UICommands.AlignHorizontal, () => SB.Controller.AlignSelected(AlignmentMethod.Horizontal), () => HasSelection);
			Bind(UICommands.SpaceEvenlyHorizontal, () => SB.Controller.SpaceEvenly(SpacingMethod.Horizontal), () => HasSelection);
			Bind(UICommands.SpaceEvenlyVertical, () => SB.Controller.SpaceEvenly(SpacingMethod.Vertical), () => HasSelection);
			Bind(UICommands.MoveUp, () => SB.Controller.MoveSelected(MovementMethod.Up, false), () => HasShapes);
			Bind(UICommands.MoveDown, () => SB.Controller.MoveSelected(MovementMethod.Down, false), () => HasShapes);
			Bind(UICommands.MoveLeft, () => SB.Controller.MoveSelected(MovementMethod.Left, false), () => HasShapes);
			Bind(UICommands.MoveRight, () => SB.Controller.MoveSelected(MovementMethod.Right, false), () => HasShapes);
			Bind(UICommands.MoveUpLarge, () => SB.Controller.MoveSelected(MovementMethod.Up, true), () => HasShapes);
			Bind(UICommands.MoveDownLarge, () => SB.Controller.MoveSelected(MovementMethod.Down, true), () => HasShapes);
			Bind(UICommands.MoveLeftLarge, () => SB.Controller.MoveSelected(MovementMethod.Left, true), () => HasShapes);
			Bind(UICommands.MoveRightLarge, () => SB.Controller.MoveSelected(MovementMethod.Right, true), () => HasShapes);

			// View
			Bind(UICommands.ZoomToFit, () => mFrame.ZoomWindowToAll(), () => IsOpen && mFrame?.ActiveGraphicView != null);
			// The two zoom factors are reciprocals (0.8 × 1.25 = 1). The null-conditional on
			// mFrame keeps these commands disabled until a frame with an active graphic view
			// exists.
			Bind(UICommands.ZoomIn, () => mFrame.Viewport.ZoomBy(0.8), () => IsOpen && mFrame?.ActiveGraphicView != null);
			Bind(UICommands.ZoomOut, () => mFrame.Viewport.ZoomBy(1.25), () => IsOpen && mFrame?.ActiveGraphicView != null);

			// Drawing modes
			Bind(UICommands.DrawAreas, () => SetDrawMode(DrawMode.DrawAreas, null), () => IsOpen);
			Bind(UICommands.DrawNothing, () => SetDrawMode(DrawMode.DrawNothing, null), () => IsOpen);
			// The dimension modes also pass a measure so that the model view starts dimension
			// picking. DrawAreas and DrawNothing pass null.
			Bind(UICommands.AddDimensionVertical, () => SetDrawMode(DrawMode.DrawVerticalDimensions, Dimension.Measure.Vertical), () => IsOpen);
			Bind(UICommands.AddDimensionHorizontal, () => SetDrawMode(DrawMode.DrawHorizontalDimensions, Dimension.Measure.Horizontal), () => IsOpen);
			Bind(UICommands.AddDimensionParallel, () => SetDrawMode(DrawMode.DrawParallelDimensions, Dimension.Measure.Parallel), () => IsOpen);
			Bind(UICommands.AddDimensionAngular, () => SetDrawMode(DrawMode.DrawAngularDimensions, Dimension.Measure.Angular), () => IsOpen);

			// Shape operations
			Bind(UICommands.ToggleHole, () => SB.Controller.ToggleSelectedShapeHole(), () => HasSelection);
			Bind(UICommands.ToggleLock, () => SB.Controller.ToggleSelectedShapeLock(), () => HasSelection);
			Bind(UICommands.Mirror, () => SB.Controller.MirrorSelectedShapes(), () => HasSelection);
			Bind(UICommands.Flip, () => SB.Controller.FlipSelectedShapes(), () => HasSelection);
			Bind(UICommands.Merge, () => SB.Controller.MergeSelectedShapes(), () => HasSelection);
			Bind(UICommands.Intersect, () => SB.Controller.IntersectSelectedShapes(), () => HasSelection);
			Bind(UICommands.Subtract, () => SB.Controller.SubtractSelectedShapes(), () => HasSelection);
			Bind(UICommands.Split, Split, () => HasSelection);
			Bind(UICommands.ZeroCentroid, () => SB.Controller.ZeroCentroid(), () => HasShapes);
			Bind(UICommands.GenerateArray, () => SB.Controller.GenerateArrayOfShape(), () => HasSelection);
			Bind(UICommands.GeneratePolarArray, () => SB.Controller.GeneratePolarArrayOfShape(), () => HasSelection);
			Bind(UICommands.ExplodeArray, () => SB.Controller.ExplodeShapeArray(), () => HasSelection);
			Bind(UICommands.RotateToHorizontal, () => SB.Controller.RotateToHorizontal(), () => HasShapes);
			Bind(UICommands.RotateToVertical, () => SB.Controller.RotateToVertical(), () => HasShapes);
			Bind(UICommands.RotateShape, () => SB.Controller.RotateSelectedShape(IsShiftKeyDown), () => HasSelection);
			Bind(UICommands.RotateAboutPoint, () => RotateAboutPointDialog.Rotate(this), () => HasShapes);

			// Analysis, annotation and reports
			Bind(UICommands.ShearFlowLocations, () =>
			{
				var current = SB.Controller.Project.Model.ShearFlowLocations;
				var chosen = CustomShearFlowLocations.Show(current);
				// A different instance from the dialog counts as a change. Getting back the same
				// instance sends nothing to the controller.
				if (!ReferenceEquals(chosen, current))
					SB.Controller.ModifyShearFlowLocations(chosen);
			}, () => IsOpen);
			// A new annotation is placed at the centroid, or at the origin when the centroid is
			// null.
			Bind(UICommands.AddTextAnnotation, () => SB.Controller.AddAnnotation(SB.Controller.Project.Centroid() ?? new Core.Geometry.Point3D(0, 0, 0)), () => IsOpen);
			Bind(UICommands.GenerateDimensions, () => SB.Controller.GenerateDimensions(), () => HasShapes);
			// The report tab is shown only when the controller returns true for the report.
			Bind(UICommands.ReportFullProject, () => { if (SB.Controller.CreateFullProjectReport()) mFrame.ShowTab(ActiveTab.ReportView); }, () => IsOpen);
			Bind(UICommands.ReportBasicProject, () => { if (SB.Controller.CreateBasicProjectReport(SBFilter.Filter.ResultType)) mFrame.ShowTab(ActiveTab.ReportView); }, () => IsOpen);
			Bind(UICommands.LaunchScriptPropmt, () => mScriptUI.Launch(), () => IsOpen);

			// Settings
			Bind(UICommands.ChangeUnits, ChangeUnits);
			// A precision change reuses the unit-change path so that the displayed values are
			// refreshed.
			Bind(UICommands.IncreasePrecision, () => { UIUtilities.IncrementDecimals(); UnitsChanged(); });
			Bind(UICommands.Preferences, () => ShowPreferencesUI(SB.Controller.Preferences, SB.Controller.Settings));
			// Path.GetDirectoryName drops the last segment, so Data\Shapes opens Data. With a
			// trailing separator, the folder itself is kept.
			Bind(UICommands.OpenCustomData, () => Shell(Path.GetDirectoryName(ShapeDatabase.DataFolder)));

			// Help and licence
			Bind(UICommands.Help, () => SBScript.LaunchHelp(string.Empty));
			Bind(UICommands.ViewTraining, () => SBScript.LaunchHelp(string.Empty));
			Bind(UICommands.FAQ, () => SBScript.LaunchHelp(string.Empty));
			Bind(UICommands.TechnicalSupport, () => SBScript.LaunchHelp(string.Empty));
			Bind(UICommands.SoftwareLicense, () => LicensingServices.ShowStartupUI(this));
			Bind(UICommands.AboutSB, () => Message(Product.Information.ProductBuild + "\n\nLicensed to: " + LicenseeInformation.Engineer + ", " + LicenseeInformation.Company + "\nLicense: " + LicenseeInformation.LicenseText(LicenseeInformation.License)));
		}

		#region Handlers

		/// <summary>
		/// Imports a DXF or DWG drawing: the file given as the command parameter, else one the user picks.
		/// </summary>
		public void OnImportDXFDWG(object sender, ExecutedRoutedEventArgs e)
		{
			// e may be null when this is called directly. A string parameter skips the file
			// dialog, and a cancelled dialog gives null, so nothing is imported.
			var path = e?.Parameter as string ?? AskOpen("Drawing files (*.dxf;*.dwg)|*.dxf;*.dwg");
			if (path != null)
				Report(SBCadUtility.ImportDxf(path, null, null));
		}

		private static void ImportOpenCascade(CADFileType type, string filter)
		{
			var path = AskOpen(filter);
			if (path != null)
				Report(SBCreateShapes.FromOpenCascadeFile(path, type, MetricUtility.ToInches(1.0)));
		}

		private static void OpenExample()
		{
			// Falls back to the program folder when there is no Examples folder. The chosen
			// project is opened with isTemplate set.
			var examples = Path.Combine(AppContext.BaseDirectory, "Examples");
			var dialog = new OpenFileDialog { Filter = "ShapeBuilder projects (*.sbf)|*.sbf", InitialDirectory = Directory.Exists(examples) ? examples : AppContext.BaseDirectory };
			if (dialog.ShowDialog(UIParent) == true)
				SB.Controller.OpenProject(dialog.FileName, isTemplate: true);
		}

		private static void ExportResults(ExecutedRoutedEventArgs e)
		{
			// A string parameter is used as the target path, and no dialog is shown.
			var path = e.Parameter as string ?? AskSave("Text files (*.txt)|*.txt", ".txt");
			if (path == null)
				return;
			try
			{
				// Only I/O and access failures become a message; any other exception passes to the
				// caller.
				File.WriteAllText(path, QuickReport.TextResults);
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				Message("The results could not be written: " + ex.Message);
			}
		}

		/// <summary>
		/// Copies the selected shapes in the sketch; elsewhere, or with nothing selected, the results as text.
		/// </summary>
		private void CopyToClipboard()
		{
			// Copying shapes needs the sketch tab and a selection. Every other case puts
			// QuickReport.TextResults on the clipboard.
			if (mFrame?.ActiveTab == ActiveTab.SketchView && HasSelection)
				SB.Controller.CopySelectedShapes();
			else
			{
				try
				{
					// Clipboard.SetText throws ExternalException when the clipboard cannot be
					// opened, for example while another program holds it.
					Clipboard.SetText(QuickReport.TextResults);
				}
				catch (System.Runtime.InteropServices.ExternalException)
				{
					Message("Unable to access the clipboard.");
				}
			}
		}

		private void Print(bool justPrint)
		{
			// A graphic view prints or previews itself. Without one, the report view prints, even
			// for PrintPreview. With no frame at all, nothing happens.
			var view = mFrame?.ActiveGraphicView;
			if (view != null)
				view.PrintPreview(justPrint);
			else if (mFrame != null)
				mFrame.mReportView.Print();
		}

		private void PageSetup()
		{
			// Settings are saved and the report view synchronised only when the page-setup dialog
			// returns true.
			if (UI.Utilities.Printers.Printers.PageSetup())
			{
				SB.Controller.Settings.Save();
				mFrame?.mReportView.SynchronizePrinterSettings();
			}
		}

		private void SetDrawMode(DrawMode mode, Dimension.Measure? measure)
		{
			SBFilter.Filter.DrawMode = mode;
			if (measure != null)
				mFrame?.ModelView.StartDimensionMode(measure.Value);
			// A Window change is raised after the mode is set, so listeners see the new mode.
			OnChange(new Change(ChangeType.Window));
		}

		private void Split()
		{
			var dialog = new SplitShapeDialog(this);
			if (dialog.ShowDialog() == true)
				SB.Controller.SplitSelectedShapes(dialog.Offset, dialog.SplitHorizontal);
		}

		private void ChangeUnits()
		{
			// Lists Unit.UnitStyleNames with the current style preselected.
			var list = new System.Windows.Controls.ListBox { ItemsSource = Unit.UnitStyleNames.ToList(), SelectedItem = Unit.UnitStyle, Margin = new Thickness(8) };
			var ok = new System.Windows.Controls.Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
			var panel = new System.Windows.Controls.DockPanel();
			System.Windows.Controls.DockPanel.SetDock(ok, System.Windows.Controls.Dock.Bottom);
			panel.Children.Add(ok);
			panel.Children.Add(list);
			var window = new Window { Title = "Unit Style", Content = panel, Width = 300, Height = 360, Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
			ok.Click += (s, e) => window.DialogResult = true;
			// Closing without OK, or keeping the same style, changes nothing.
			if (window.ShowDialog() == true && list.SelectedItem is string style && style != Unit.UnitStyle)
			{
				Unit.UnitStyle = style;
				UnitsChanged();
			}
		}

		private void UnitsChanged()
		{
			// With a project open, the controller handles the change. Otherwise only the window is
			// notified.
			if (IsOpen)
				SB.Controller.UnitsChange();
			else
				OnChange(new Change(ChangeType.Window));
		}

		private static string AskOpen(string filter)
		{
			var dialog = new OpenFileDialog { Filter = filter };
			// null stands for a cancelled dialog, and every caller then does nothing.
			return dialog.ShowDialog(UIParent) == true ? dialog.FileName : null;
		}

		private static string AskSave(string filter, string extension)
		{
			// The suggested file name is the project title without its extension.
			var dialog = new SaveFileDialog { Filter = filter, DefaultExt = extension, FileName = Path.GetFileNameWithoutExtension(SB.Controller.SmartProjectTitle) };
			return dialog.ShowDialog(UIParent) == true ? dialog.FileName : null;
		}

		private static void Shell(string target)
		{
			try
			{
				// UseShellExecute lets the shell open a folder or document through its association
				// instead of starting it as a program. A Win32Exception or
				// InvalidOperationException becomes a message.
				Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
			}
			catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException)
			{
				Message("Could not open " + target + ": " + ex.Message);
			}
		}

		#endregion
	}
}
