using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using IXRARIX.Core;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Analysis;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.EquationLibrary;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Data.Simulations;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Analysis;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Reporting;

namespace IXRARIX.ShapeBuilder.Management
{
	/// <summary>
	/// The controller class for ShapeBuilder. There is only one instance of this class in a program. This class controls all of the
	/// actions that define ShapeBuilder. This class is the middle man between the GUI and the data and, ideally, would control the
	/// data in such a way that all actions are undoable via a ProductLog.
	/// </summary>
	public class SB : Controller<ShapeProject, Change>
	{
		#region User Interface

		/// <summary>
		/// The command line did not include arguments that are expected, check if the user was recovering from a crash.
		/// </summary>
		/// <returns>The action to take next.</returns>
		protected override LaunchAction ProcessCommandLine(string[] args)
		{
			// see if the previous instance crashed and recover the project if it did.
			string recoveryProject = RecoveryFile.Instance.FindCrashProtectionProject(FileExtension);
			// A crash-recovery project takes priority over any command-line file. If the user
			// declines, or opening fails, startup continues with the arguments as normal.
			if (!string.IsNullOrWhiteSpace(recoveryProject))
			{
				if (mUI.AskQuestion("We found a crash-recovery project. Would you like to open it?"))
				{
					if (OpenProject(recoveryProject, loadUILayout: false, isUntitled: false, isCrashOpen: true))
						return LaunchAction.Normal;
				}
			}

			// A null argument list means no file was requested, so start as if launched plainly.
			if (args == null)
				return StartWithoutFile();

			// The "-VA" form needs exactly two arguments; the path is only stored here and a blank
			// project is created instead of opening it.
			if (args.Length == 2 && args[0] == "-VA")
			{
				// second argument should be the sbf file to load
				mVAPath = args[1];

				NewProject();
				return LaunchAction.Normal;
			}

			if(args.Length == 1)
			{
				string filename = args[0];
				// The extension check is a case-insensitive substring test, so "x.sbf.bak" passes
				// it. A file that fails any check or fails to open falls back to a normal start
				// rather than an error.
				if(!string.IsNullOrEmpty(filename) && filename.ToLower().Contains(FileExtension.ToLower()) && File.Exists(filename) && OpenProject(filename, false, true, true))
				{
					return LaunchAction.Normal;
				}
			}

			return StartWithoutFile();
		}

		/// <summary>
		/// No project was opened from the command line, start a new one unless the startup screen is shown.
		/// </summary>
		/// <returns>The action to take next.</returns>
		LaunchAction StartWithoutFile()
		{
			if (!Preferences.ShowStartup)
				NewProject();

			return LaunchAction.Normal;
		}

		#endregion

		#region Properties

		public string VAPath { get { return mVAPath; } }

		/// <summary>
		/// Close the open project and store the preferences and settings before the application exits.
		/// </summary>
		/// <returns>False if the user cancelled closing the project.</returns>
		public bool Exit()
		{
			// Returning false lets the caller keep the application running when the user cancels
			// the save prompt; nothing is saved in that case.
			if (IsProjectOpen && !CloseProject(ProjectFile.CloseOption.AskToSave))
				return false;

			mUserPreferences.Save();
			mSettings.Save();
			// Metrics may not have been created, so the report is sent only when present.
			mUserMetrics?.SendReport();
			return true;
		}

		/// <summary>
		/// Some shape data needs be initialized after the application has fully loaded, initialize it here
		/// </summary>
		protected override bool InitializeData()
		{
			// Units must be ready before preferences, settings and the material database are
			// loaded, since those may hold unit-bearing values.
			if (!CheckErrors(Unit.InitializeUnitsStystem()))
				return false;

			// create the user preferences object
			mUserPreferences = new SBPreferences(ProductName, MajorVersion);
			mUserPreferences.Load();

			// load settings from disk;
			mSettings = new SBSettings(ProductName, MajorVersion);
			mSettings.Load();
			// Settings must be loaded before their default project path is copied into the project
			// file.
			mProjectFile.DefaultPath = SBSettings.DefaultProjectPath.Text;

			// Report table types are registered before any project or report can be created.
			TableFactory.InitializeTableFactory(ReportTypeDefinitions.TableTypes);

			// loading the material database will cause a dialog box to come up if something is wrong, so we check the rest of the errors before loading it.
			if (!CheckErrors(MaterialDatabase.LoadDatabase()))
				return false;

			// load all shape databases
			LoadShapesAsync();

			return true;
		}

		/// <summary>
		/// The users preferences for ShapeBuilder. This data is stored in an ini file specific to the current user.
		/// </summary>
		public SBPreferences Preferences { get { return mUserPreferences; } }

		/// <summary>
		/// Settings that ShapeBuilder uses. this data is stored in an ini file accessible to all users, so only a machine admin can
		/// really change them.
		/// </summary>
		public SBSettings Settings { get { return mSettings; } }

		/// <summary>
		/// Load the application settings from disk
		/// </summary>
		protected override void LoadSettings()
		{
			mSettings.Load();
		}

		/// <summary>
		/// Save all of the pertinent application settings to disk
		/// </summary>
		protected override void SaveSettings()
		{
			mSettings.Save();
		}

		#endregion

		#region Project

		/// <summary>
		/// Construct a new, yet empty, ShapeBuilder project
		/// </summary>
		/// <returns>The created project</returns>
		protected override ShapeProject MakeProject()
		{
			// ThreadDone is handed to the project so its background work can report changes
			// through the UI.
			return new ShapeProject(ThreadDone);
		}

		/// <summary>
		/// Pass a change made by the project's background work on to the UI.
		/// </summary>
		/// <param name="change">The change to broadcast.</param>
		void ThreadDone(Change change)
		{
			mUI.BroadcastChangeMessage(change);
		}

		/// <summary>
		/// Construct the change for project open or such.
		/// </summary>
		protected override Change MakeProjectChange() { return new Change(ChangeType.Project); }

		/// <summary>
		/// Construct the change for data change.
		/// </summary>
		protected override Change MakeDataChange() { return new Change(ChangeType.Data); }

		/// <summary>
		/// Construct the change for a saving event.
		/// </summary>
		protected override Change MakeSaveChange() { return new Change(ChangeType.Project); }

		/// <summary>
		/// The instance of the class.
		/// </summary>
		public static SB Controller { get { return mInstance.Value; } }

		/// <summary>
		/// The extension that all ShapeBuilder files must have.
		/// </summary>
		public const string FileExtension = ".sbf";

		/// <summary>
		/// Construct the controller for ShapeBuilder.
		/// </summary>
		SB() 
			: base(FileExtension, null) 
		{
			// No "-VA" path is known until ProcessCommandLine sees one; VAPath stays null for
			// every other launch.
			mVAPath = null;
		}

		/// <summary>
		/// Construct the singleton instance of the class.
		/// </summary>
		static readonly Lazy<SB> mInstance = new Lazy<SB>(() => new SB());

		/// <summary>
		/// Register the product information for ShapeBuilder.
		/// </summary>
		public static void ConstructProduct()
		{
			Product.Construct(IXRARIXProduct.SB, "ShapeBuilder", 15, "15.00.0001", new DateTime(2025, 9, 1), "DA88");
		}

		#endregion

		#region Relevant Singletons

		SBPreferences mUserPreferences;			///< Preferences for past ShapeBuilder projects, they are merely suggesstions.
		SBSettings mSettings;					///< Attributes of the analysis rarely changed between ShapeBuilder projects.
		string mVAPath;

		#endregion

		#region Application Settings

		/// <summary>
		/// Write all of the pertinent attributes for SB to the stream
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		/// <param name="writeLayout">If true, include the UI layout info</param>
		protected override void Write(BinaryWriter stream, bool writeLayout, int filter) 
		{ 
			Debugging.AssertObject(mCurrentProject, "project not defined?"); 
			Write(mCurrentProject, stream, writeLayout); 
		}

		/// <summary>
		/// Write all of the pertinent attributes for SB to the stream
		/// </summary>
		/// <param name="proj">The project to write.</param>
		/// <param name="stream">The stream to write to.</param>
		/// <param name="writeLayout">If true, include the UI layout info</param>
		protected override void Write(ShapeProject proj, BinaryWriter stream, bool writeLayout)
		{
			// "fileType_version_buildDate_etc_etc_etc_etc        " - make 27 long
			WriteFileHeader(stream);
			// The project data must follow the header directly, in the same order Read consumes
			// it.
			proj.Write(stream);

			// The flag is always written so that Read knows whether UI layout follows the project
			// data.
			stream.Write(writeLayout);
			if (writeLayout)
				mUI.WriteUI(stream);
		}

		/// <summary>
		/// Read in all of the information from the stream.
		/// </summary>
		/// <param name="stream"></param>
		protected override string Read(BinaryReader stream)
		{
			Debugging.AssertObject(mCurrentProject, "project not defined in read");

			// IsLegacyFile reads the header off the stream, so it must run before the project's
			// own read and only once per read.
			if (IsLegacyFile(stream))
			{
				return "Legacy files (e.g. ShapeBuilder 6.0 and older) are no longer supported. Please use ShapeBuilder 9.0 to import them.";
			}

			Log.Information("Reading a " + ProductName + " project");

			// read the really high level shape stuff
			string importString = mCurrentProject.Read(stream);

			// if we are importing something, make sure the user knows that something weird is going on
			if(!string.IsNullOrEmpty(importString))
			{
				Log.Warning(importString);
				mUI.BroadcastMessage(importString);
			}

			// if there is still extra information here, it is the UI layout stuff. 
			try { if (stream.ReadBoolean()) mUI.ReadUI(stream); } catch { }

			return null;
		}

		/// <summary>
		/// Legacy files changed too much at once to be converted.
		/// </summary>
		/// <param name="stream"></param>
		bool IsLegacyFile(BinaryReader stream)
		{
			try
			{
				string header = ReadFileHeader(stream);
				// The header is the first 27 characters of the file; the first number in it, read
				// with the invariant culture, is the writing version. Any header with no parseable
				// number falls through the catch and is treated as current.
				double version = double.Parse(Regex.Match(header, @"\d+(\.\d+)?").Value, CultureInfo.InvariantCulture);  
				if(version < 7)
				{
					return true;
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Write the text describing the version of ShapeBuilder, padded to the length we expect it to be.
		///</summary>
		/// <param name="stream">The stream to write to.</param>
		static void WriteFileHeader(BinaryWriter stream)
		{
			// The header is always exactly 27 characters because ReadFileHeader reads back exactly
			// 27; changing this text's length without changing both would misalign everything read
			// after it.
			stream.Write("ShapeBuilder 15.0 Project  ".ToCharArray(0, 27)); 
		}

		/// <summary>
		/// Read the text in the file that describes the version of ShapeBuilder used to produce the file.
		/// </summary>
		/// <param name="stream">The stream to read from.</param>
		static string ReadFileHeader(BinaryReader stream)
		{
			// Must match the 27 characters written by WriteFileHeader. IsLegacyFile consumes the
			// header from the stream, so the project reads right after it.
			return new string(stream.ReadChars(27));
		}

		/// <summary>
		/// Retrieve the last opened path from the settings
		/// </summary>
		protected override string GetLastOpenPath()
		{
			return SBSettings.DefaultProjectPath.ValueText;
		}

		/// <summary>
		/// Change the preset open position for the default file dialog to the given one.
		/// </summary>
		/// <param name="defaultPath">The default opening path.</param>
		protected override void SetLastOpenPath(string defaultPath)
		{
			SBSettings.DefaultProjectPath.SetValue(defaultPath);
		}

		/// <summary>
		/// Wraps and allows for ShapeBuilder to return "Untitled" if the current project has no name.
		/// </summary>
		public string SmartProjectTitle { get { return CurrentFileName ?? "Untitled"; } }

		/// <summary>
		/// Accessing Project with no project open asserts; the value is returned unchanged
		/// otherwise.
		/// </summary>
		public IReadOnlyProject Project { get { return mCurrentProject.TeeAssertObject("Current project is undefined"); } }

		#endregion

		#region Geometry

		/// <summary>
		/// Change the currently selected shape to the next shape in the project. Wraps around to zero if no shape is selected.
		/// </summary>
		/// <param name="previous">If true, cycle to the previous shape in the project.</param>
		public void SelectNextShape(bool previous)
		{
			Change change = mCurrentProject.SelectNextShape(previous);
			BroadcastChangeMessage(change);
		}

		/// <summary>
		/// Add a shape to the compound shape which you can execute/undo against.
		/// </summary>
		/// <param name="shape">Shape to add.</param>
		/// <param name="dropX">Where to place the shape, assuming that it is the only one.</param>
		/// <param name="dropY">Where to place the shape, assuming that it is the only one.</param>
		/// <param name="zeroIfFirst">If the shape is the first one in the project, put its centroid at zero.</param>
		/// <returns>If the command was carried out, this will be true.</returns>
		public bool AddShape(ISection shape, double dropX, double dropY, bool zeroIfFirst)
		{
			// Recalculation is skipped when adding a single shape, whereas AddShapes below
			// recalculates.
			return Command("Add Shape", s => mCurrentProject.AddShape(s, dropX, dropY, zeroIfFirst), shape, false);
		}

		/// <summary>
		/// Add a shape to the compound shape which you can execute/undo against.
		/// </summary>
		/// <param name="boundary">Boundary of the shape to add.</param>
		/// <returns>If the command was carried out, this will be true.</returns>
		public bool AddShape(IEnumerable<IPoint3D> boundary)
		{
			return Command("Add Shape", mCurrentProject.AddShape, boundary, false);
		}

		public bool AddShapes(IEnumerable<StructuralSectionPart> parts)
		{	
			return Command("Add Shapes", mCurrentProject.AddShapes, parts, recalculate: true);
		}

		public bool MoveShape(StructuralSectionPart original, double dx, double dy)
		{
			// Moves are logged at the Analysis undo level; the name is null-conditional so a null
			// part still produces a title.
			return Command(UndoRedoLevel.Analysis, "Move Shape " + original?.Name, mCurrentProject.MoveShape, original, dx, dy, false);
		}

		public bool MoveShapes(IEnumerable<StructuralSectionPart> parts, double dx, double dy)
		{
			return Command(UndoRedoLevel.Analysis, "Move Shapes", mCurrentProject.MoveShapes, parts, dx, dy, false);
		}

		public bool SnapSelected(SnapMethod snapMethod)
		{
			return Command($"Snap Selected {snapMethod}", mCurrentProject.SnapSelected, snapMethod, recalculate: false);
		}

		public bool AlignSelected(AlignmentMethod alignmentMethod)
		{
			return Command($"Align Selected {alignmentMethod}", mCurrentProject.AlignSelected, alignmentMethod, recalculate: false);
		}

		public bool MoveSelected(MovementMethod movementMethod, bool large)
		{
			// The step size comes from the user's preferences at the time of the call, not from
			// the command arguments.
			return Command(UndoRedoLevel.Analysis, $"Move Selected {movementMethod}", mCurrentProject.MoveSelected, movementMethod, large, Preferences.MoveDistance, recalculate: false);
		}

		public bool SpaceEvenly(SpacingMethod spacingMethod)
		{
			return Command($"Space Evenly {spacingMethod}", mCurrentProject.SpaceEvenly, spacingMethod, recalculate: false);
		}

		public bool RotateShape(StructuralSectionPart original, double alpha, IPoint3D pointOfRotation)
		{
			return Command(UndoRedoLevel.Analysis, "Rotate Shape " + original?.Name, mCurrentProject.RotateShape, original, alpha, pointOfRotation, false);
		}

		/// <summary>
		/// Modify already placed shapes by swapping out the old ones for the new ones.
		/// </summary>
		/// <param name="shapes">The original and new shapes.</param>
		public bool ModifyShapes(ModificationSet<StructuralSectionPart> shapes)
		{
			return Command("Modify Shapes", mCurrentProject.ModifyShapes, shapes, false);
		}

		public bool ModifyShapes(IEnumerable<Tuple<ParametricStructuralSectionPart, BaseParametricShape>> shapes)
		{
			return Command("Modify Parametric Shapes", mCurrentProject.ModifyShapes, shapes, false);
		}

		/// <summary>
		/// Toggle the hole property on the selected shape.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool ToggleSelectedShapeHole()
		{
			return Command("Toggle Hole", mCurrentProject.ToggleSelectedShapeHole);
		}

		/// <summary>
		/// Toggle the lock property on the selected shape.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool ToggleSelectedShapeLock()
		{
			return Command("Toggle Lock", mCurrentProject.ToggleSelectedShapeLock);
		}

		/// <summary>
		/// Mirror the selected shape about its x-axis.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool MirrorSelectedShapes()
		{
			return Command("Mirror Selected", mCurrentProject.MirrorSelectedShapes);
		}

		/// <summary>
		/// Flip the selected shape about its y-axis.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool FlipSelectedShapes()
		{
			return Command("Flip Selected", mCurrentProject.FlipSelectedShapes);
		}

		/// <summary>
		/// Remove the current selected shape from the project.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool DeleteSelected()
		{
			return Command("Delete Selected", mCurrentProject.RemoveSelectedItems);
		}

		/// <summary>
		/// Merge all of the currently selected items together.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool MergeSelectedShapes()
		{
			return Command("Merge Shapes", mCurrentProject.MergeSelectedShapes);
		}

		/// <summary>
		/// Combine all of the currently selected items into a single single shape
		///	</summary>
		/// <returns>If the command was carried out.</returns>
		public bool IntersectSelectedShapes()
		{
			return Command("Intersect Shapes", mCurrentProject.IntersectSelectedShapes);
		}

		/// <summary>
		/// Subtract the selected shape from the other selected shape.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool SubtractSelectedShapes()
		{
			return Command("Subtract Shapes", mCurrentProject.SubtractSelectedShapes);
		}

		/// <summary>
		/// Split the selected shapes at the given offset.
		/// Only considers the outer boundaries of the shape for these boundaries.
		/// </summary>
		/// <param name="offset">Where to split the shapes.</param>
		/// <param name="splitHorizontally">If true, split the shape horizontally, otherwise split vertically.</param>
		/// <returns>If the command was carried out.</returns>
		public bool SplitSelectedShapes(double offset, bool splitHorizontally)
		{
			return Command("Split Shapes", mCurrentProject.SplitSelectedShapes, offset, splitHorizontally, false);
		}

		/// <summary>
		/// Take in the selected shape and make arrays of it out of it.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool GenerateArrayOfShape()
		{
			return Command("Generate Shape Array", mCurrentProject.GenerateShapeArray);
		}

		/// <summary>
		/// Take in the selected shape and make arrays of it out of it.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool GeneratePolarArrayOfShape()
		{
			return Command("Generate Polar Shape Array", mCurrentProject.GeneratePolarShapeArray);
		}

		/// <summary>
		/// Take the array and separate them into independent shapes.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool ExplodeShapeArray()
		{
			return Command("Explode Shape Array", mCurrentProject.ExplodeShapeArray);
		}

		/// <summary>
		/// Rotate the shape by the preferred amount.
		/// </summary>
		/// <param name="reverse">if the delta angle should be negative.</param>
		/// <returns>If the command was carried out.</returns>
		public bool RotateSelectedShape(bool reverse)
		{
			// The rotation amount is read from preferences at each call; reverse makes it
			// negative.
			return Command("Rotate Selected Shape", mCurrentProject.RotateSelectedShape, reverse, Preferences.RotateAmount);
		}

		/// <summary>
		/// Rotate all of the selected shapes to angle about the point.
		/// </summary>
		/// <param name="angle">In radians, the angle to rotate the shape counter clockwise.</param>
		/// <param name="centerOfRotation">Where to rotate all of the shapes about.</param>
		/// <returns>If the command was carried out.</returns>
		public bool RotateAboutPoint(double angle, IPoint3D centerOfRotation)
		{
			return Command("Rotate Selected About", mCurrentProject.RotateAboutPoint, angle, centerOfRotation);
		}

		/// <summary>
		/// Find the minor/major axis and rotate all of the shapes to it.in
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool RotateToHorizontal()
		{
			return Command("Rotate to Horizontal", mCurrentProject.RotateToHorizontal);
		}

		/// <summary>
		/// Find the minor/major axis and rotate all of the shapes to it.in
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool RotateToVertical()
		{
			return Command("Rotate to Vertical", mCurrentProject.RotateToVertical);
		}

		/// <summary>
		/// Move the shapes around so that the shape's centroid now lies on the point x=0, y=0
		///	</summary>
		/// <returns>If the command was carried out.</returns>
		public bool ZeroCentroid()
		{
			return Command("Zero the Centroid", mCurrentProject.ZeroTheCentroid);
		}

		#endregion

		#region Analysis

		public bool ModifyShearFlowLocations(ShearFlowLocations shearFlowLocations)
		{
			return Command("Modify Shear Flow Locations", mCurrentProject.ModifyShearFlowLocations, shearFlowLocations);
		}

		public bool ChangeBaseMaterial(Material material)
		{
			return Command("Change Base Material", mCurrentProject.ChangeBaseMaterial, material);
		}

		#endregion

		#region Clipboard

		/// <summary>
		/// Copy the selected shape to the clipboard for later use. Makes a deep copy of the shape.
		/// </summary>
		public bool CopySelectedShapes()
		{
			// Copying does not change the project, so it goes through no undo command and always
			// reports success.
			mCurrentProject.CopySelectedShapes();
			return true;
		}

		/// <summary>
		/// Add the last copied item from the clipboard onto the current project.
		/// </summary>
		public bool PasteCopiedShapes()
		{
			return Command("Paste Copied Shapes", mCurrentProject.PasteCopiedShapes);
		}

		#endregion

		#region Export

		/// <summary>
		/// Write the shape out to a DXF file.
		/// </summary>
		/// <param name="dxfPath">Full path to write the file to.</param>
		public void ExportToDXF(string dxfPath)
		{
			if (IsProjectOpen)
			{
				// Each part contributes its outer boundary followed by its holes, all flattened
				// into one polygon list for the drawing.
				List<IPolygon3D> polygons = Project.Model.ShapeParts.SelectMany(part => part.Geometry.SelectMany(geo => geo.Boundary.cons(geo.Holes))).ToList();

				// Nothing is written when the project has no geometry or no path is given, and the
				// caller is not told.
				if (polygons.Any() && !string.IsNullOrEmpty(dxfPath))
					DXFSupport.Instance.WriteCADFile(dxfPath, polygons, "shapes", new List<ILine3D>(), "", new List<IPoint3D>(), "");
			}
		}

		#endregion

		#region Database

		/// <summary>
		/// Add the currently selected shape to the project database.
		/// </summary>
		public bool AddToDatabase(DB_Base shape)
		{
			return DatabaseCommand("Add Shape to Database", shape?.Name, shape, ShapeDatabase.DB.AddShape);
		}

		public bool AddToDatabase(SubShapeDatabase parent, ShapeCategory category)
		{
			return DatabaseCommand("Add Category to Database", category?.DatabaseShapeCategory, parent, category, ShapeDatabase.DB.AddCategory);
		}

		public bool AddToDatabase(string name, string image)
		{
			return DatabaseCommand("Add Sub Database to Database", name, name, x => ShapeDatabase.DB.AddDatabase(x, image));
		}

		public bool AddToDatabase(ShapeCategory category, string clipboardText)
		{
			return DatabaseCommand("Add Shapes from Clipboard to Database", category?.DatabaseShapeCategory, category, clipboardText, ShapeDatabase.DB.AddFromText);
		}

		public bool EditDatabase(DB_Base original, DB_Base template)
		{
			// The in-use check runs first; the edit only happens when it returns null, and its
			// error otherwise becomes the command's failure.
			return DatabaseCommand("Edit Database Shape", original?.Name, original, template, (o, t) => ChangesProject(o) ?? ShapeDatabase.DB.EditShape(o, t));
		}

		public bool EditDatabase(ShapeCategory category, ShapeDatabase.Description description)
		{
			return DatabaseCommand("Edit Category", category?.DatabaseShapeCategory, category, description, (c, d) => ChangesProject(c) ?? ShapeDatabase.DB.EditCategory(c, d));
		}

		public bool EditDatabase(SubShapeDatabase database, ShapeDatabase.Description description)
		{
			return DatabaseCommand("Edit Database", database?.DatabaseName, database, description, (db, d) => ChangesProject(db) ?? ShapeDatabase.DB.EditDatabase(db, d));
		}

		public bool RemoveFromDatabase(DB_Base shape)
		{
			return DatabaseCommand("Remove Shape from Database", shape?.Path, shape, s => ChangesProject(s) ?? ShapeDatabase.DB.RemoveShape(s));
		}

		public bool RemoveFromDatabase(ShapeCategory category)
		{
			return DatabaseCommand("Remove Category from Database", category?.DatabaseShapeCategory, category, c => ChangesProject(c) ?? ShapeDatabase.DB.RemoveCategory(c));
		}

		public bool RemoveFromDatabase(SubShapeDatabase database)
		{
			return DatabaseCommand("Remove Sub-Database from Database", database?.DatabaseName, database, db => ChangesProject(db) ?? ShapeDatabase.DB.RemoveSubDatabase(db));
		}

		/// <summary>
		/// Check if a shape database is in use for this project, in which case we error out so they don't crash.
		/// </summary>
		string ChangesProject(SubShapeDatabase database)
		{
			// Returns the first in-use error found among the categories, or null when none are in
			// use or the database is null.
			return database?.Categories.Select(c => ChangesProject(c)).FirstOrDefault(e => e != null);
		}

		/// <summary>
		/// Check if a shape category is in use for this project, in which case we error out so they don't crash.
		/// </summary>
		string ChangesProject(ShapeCategory category)
		{
			return category?.Select(s => ChangesProject(s)).FirstOrDefault(e => e != null);
		}

		/// <summary>
		/// Check if a shape is in use for this project, in which case we error out so they don't crash.
		/// </summary>
		string ChangesProject(DB_Base shape)
		{
			// A shape counts as in use when a database part in the open project has the same path.
			// With no project open, every database edit is allowed.
			if (IsProjectOpen && mCurrentProject.Model.ShapeParts.Any(p => p is DatabaseSectionPart && ((DatabaseSectionPart)p).Path == shape.Path))
				return "Database operations cannot modify shapes currently in use.";

			return null;
		}

		/// <summary>
		/// Broadcast the command to the UI with a title that gets put onto the undo/redo buttons.
		/// </summary>
		/// <param name="title">The name of the command</param>
		/// <param name="operation">The command body.</param>
		/// <returns>If the operation completed.</returns>
		bool DatabaseCommand<T>(string title, string name, T item, Func<T, string> operation)
		{
			Debugging.AssertObject(item, "item sent to " + title);
			return DatabaseCommand(title, name, () => operation(item));
		}

		/// <summary>
		/// Broadcast the command to the UI with a title that gets put onto the undo/redo buttons.
		/// </summary>
		/// <param name="title">The name of the command</param>
		/// <param name="operation">The command body.</param>
		/// <returns>If the operation completed.</returns>
		bool DatabaseCommand<T1, T2>(string title, string name, T1 item1, T2 item2, Func<T1, T2, string> operation)
		{
			Debugging.AssertObject(item1, "item1 sent to " + title);
			Debugging.AssertObject(item2, "item2 sent to " + title);
			return DatabaseCommand(title, name, () => operation(item1, item2));
		}

		/// <summary>
		/// Broadcast the command to the UI with a title that gets put onto the undo/redo buttons.
		/// </summary>
		/// <param name="title">The name of the command</param>
		/// <param name="name">The name of the item the command works on.</param>
		/// <param name="operation">The command body.</param>
		/// <returns>If the operation completed.</returns>
		bool DatabaseCommand(string title, string name, Func<string> operation)
		{
			// first comes the name of the operation
			BroadcastBusy(true);

			// the critical informaton needed to recreate a program is in the log, so we write all operations there
			Log.Information(title + ": " + name);

			string error;
			try
			{
				// A null result means success; any string is an error message shown to the user.
				error = operation();
			}
			catch (Exception ex)
			{
				// Exceptions are turned into an error message so the busy state is always cleared
				// below.
				error = "Operation failed: " + ex.Message;
			}
			// Ready is broadcast before the failure check, so the UI leaves the busy state on both
			// success and failure.
			BroadcastReady();

			if (error != null)
			{
				BroadcastFailure(error);
				return false;
			}

			// change the database
			BroadcastChangeMessage(new Change(ChangeType.Data) { DatabaseChange = true });
			return true;
		}

		/// <summary>
		/// Import a database in the cfs14 format and store it as a cfs14 database
		/// </summary>
		/// <param name="sclPath"></param>
		public void ImportSCL(string sclPath)
		{
			Log.Information("ImportSCL");

			// The callback asks the user before an existing file is replaced. New shapes only
			// appear after a restart, so that note is shown whenever no error comes back.
			string error = LoadCFS.Import(sclPath, path => mUI.AskQuestion(path + " already exists, would you like to replace it?"));
			mUI.BroadcastMessage(error ?? "Please restart ShapeBuilder to use your new shapes.");
		}

		#endregion

		#region Mesh and Stresses

		/// <summary>
		/// Toggle the auto-flatten property on the selected project.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool ToggleAutoFlatten(bool value)
		{
			return Command("Toggle Auto Flatten", mCurrentProject.ToggleAutoFlatten, value);
		}

		/// <summary>
		/// Set the mesh refinement of the project.
		/// </summary>
		/// <returns>If the command was carried out.</returns>
		public bool SetMeshRefinement(double meshRatio)
		{
			return Command($"Set Mesh Element Count to: {meshRatio}", mCurrentProject.SetMeshRefinement, meshRatio, false);
		}

		public bool ModifyMeshOptions(MesherOptions newOptions)
		{
			return Command("Modify Mesher Options", mCurrentProject.SetMesherOptions, newOptions);
		}

		public bool ModifyAdvLoad(Load original, Load template)
		{
			return Command("Modify Advanced Load", mCurrentProject.ModifyLoad, original, template, recalculate: false);
		}

		/// <summary>
		/// Determine which method we use to calculate normal utimate stress (NA or P/A)
		/// </summary>
		/// <param name="wantPlastic">If we want the plastic stress method.</param>
		public bool ModifyNormalStressMethod(bool wantPlastic)
		{
			return Command("Set Normal Stress Method", mCurrentProject.ModifyNormalStressMethod, wantPlastic, recalculate: false);
		}

		#endregion

		#region Report/Dimensions

		public bool GenerateDimensions()
		{
			return Command(UndoRedoLevel.Reporting, "Generate Dimensions", mCurrentProject.GenerateTypicalDimensions, recalculate: false);
		}

		public bool CreateDimensionFromSelectedTargets(Dimension.Measure measure)
		{
			return Command(UndoRedoLevel.Reporting, $"Create {measure} Dimension", mCurrentProject.CreateDimensionFromSelectedTargets, measure);
		}

		public bool AddDimension(DimensionTarget start, DimensionTarget center, DimensionTarget end)
		{
			return Command(UndoRedoLevel.Reporting, "Create Angular Dimension", mCurrentProject.AddDimension, start, center, end, recalculate: false);
		}

		public bool AddAnnotation(IPoint3D location)
		{
			return Command(UndoRedoLevel.Reporting, "Add Text Label", mCurrentProject.AddAnnotation, location, recalculate: false);
		}

		public bool ModifyAnnotation(TextAnnotation original, TextAnnotation template)
		{
			return Command(UndoRedoLevel.Reporting, "Modify Annotation Properties " + original?.Name, mCurrentProject.ModifyAnnotation, original, template);
		}

		public IProgramTextReport ActiveTextReport
		{
			get { return mCurrentProject.ActiveTextReport; }
		}

		public bool CreateFullProjectReport()
		{
			// Reports are long-running and recalculate before building, so the long-command form
			// is used.
			return Command(UndoRedoLevel.Reporting, "Create Full Report", mCurrentProject.CreateFullProjectReport, isLongAndRecalculate: true);
		}

		public bool CreateBasicProjectReport(ResultDisplay? result)
		{
			return Command(UndoRedoLevel.Reporting, "Create Basic Report", () => mCurrentProject.CreateBasicProjectReport(result), isLongAndRecalculate: true);
		}

		public bool SetActiveReportTable(string tableName)
		{
			return Command(UndoRedoLevel.Reporting, "Set Active Report Table", () => mCurrentProject.SetActiveReportTable(tableName));
		}

		public bool ActiveReportRenameSelectedTable(string tableName)
		{
			return Command(UndoRedoLevel.Reporting, "Rename Selected Table", mCurrentProject.ActiveReportRenameSelectedTable, tableName, recalculate: false);
		}

		public bool ActiveReportRearrangeTables(IReadOnlyList<IReportTable> includedTables)
		{
			return Command(UndoRedoLevel.Reporting, "Rearrange Tables", mCurrentProject.ActiveReportRearrangeTables, includedTables, recalculate: false);
		}

		public bool ActiveReportAddTable(IReportTable table)
		{
			return Command(UndoRedoLevel.Reporting, "Add Table", mCurrentProject.ActiveReportAddTable, table, recalculate: false);
		}

		public bool ActiveReportRemoveTable(IReportTable table)
		{
			return Command(UndoRedoLevel.Reporting, "Remove Table", mCurrentProject.ActiveReportRemoveTable, table, recalculate: false);
		}

		public bool ActiveReportWidthType(TableWidthType value)
		{
			return Command(UndoRedoLevel.Reporting, "Width Type", mCurrentProject.ActiveReportWidthType, value, recalculate: false);
		}

		public bool ActiveReportGroupID(int value)
		{
			return Command(UndoRedoLevel.Reporting, "Set Table Group ID", mCurrentProject.ActiveReportGroupID, value, recalculate: false);
		}

		public bool ActiveReportShowDescriptions(bool showDescriptions)
		{
			return Command(UndoRedoLevel.Reporting, "Show Table Descriptions", mCurrentProject.ActiveReportShowDescriptions, showDescriptions, recalculate: false);
		}

		#endregion

		public void UnitsChange()
		{
			Log.Information("Start Command: Change Units");
			// With no project open, a window-level change is still broadcast so the UI can
			// redisplay units.
			BroadcastChangeMessage(mCurrentProject?.UnitsChange() ?? new Change(ChangeType.Window));
		}
	}
}
