/*
 * Acts as the single application controller for ShapeBuilder projects. At startup it handles crash
 * recovery and the command line, loads units, preferences, settings and the material database, and
 * starts loading shapes in the background. It reads and writes .sbf files as a fixed-length text
 * header, the project data, and optionally the UI layout. Editing, annotation and report
 * operations are forwarded to the current ShapeProject through the base class's Command helpers,
 * with a title and sometimes an undo level. Shape-database edits go through DatabaseCommand
 * instead, which rejects changes to shapes the open project uses and broadcasts a database Change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using static IXRARIX.Data.Annotations.Dimension;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Report;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Data;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Data.Loads;

namespace IXRARIX.ShapeBuilder.Management
{
    /// <summary>
    /// Only one instance exists, created lazily by mInstance and reached through the static
    /// Controller property; the constructor is private.
    /// </summary>
    public class SB : Controller<ShapeProject, Change>
    {
        private SBPreferences mUserPreferences;
        private SBSettings mSettings;
        /// <summary>
        /// Set only by a "-VA &lt;path&gt;" command line; otherwise stays null.
        /// </summary>
        private string mVAPath = null;
        public const string FileExtension = ".sbf";
        /// <summary>
        /// Character count of the file header. The literal in WriteFileHeader is exactly 27
        /// characters, including its two trailing spaces, so ToCharArray(0, HeaderLength) takes the
        /// whole string and would throw if the literal were shortened.
        /// </summary>
        private const int HeaderLength = 27;

        protected override ShapeProject MakeProject()
        {
            // The project gets ThreadDone as its callback, so changes it raises later still reach
            // the UI.
            return new ShapeProject(ThreadDone);
        }

        /// <summary>
        /// Passes the change straight to mUI rather than through this controller's
        /// BroadcastChangeMessage.
        /// </summary>
        private void ThreadDone(Change change)
        {
            mUI.BroadcastChangeMessage(change);
        }

        protected override Change MakeProjectChange()
        {
            return new Change(ChangeType.Project);
        }

        protected override Change MakeDataChange()
        {
            return new Change(ChangeType.Data);
        }

        /// <summary>
        /// A save is reported with the same Project change type as MakeProjectChange.
        /// </summary>
        protected override Change MakeSaveChange()
        {
            return new Change(ChangeType.Project);
        }

        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe creation, so concurrent first
        /// calls still produce one controller.
        /// </summary>
        private static readonly Lazy<SB> mInstance = new Lazy<SB>(() => new SB());

        public static SB Controller
        {
            get { return mInstance.Value; }
        }

        private SB() : base(FileExtension, null)
        {
        }

        /// <summary>
        /// Checks run in a fixed order: crash recovery first, then null arguments, then "-VA
        /// &lt;path&gt;", then a single project-file argument, and otherwise the startup default in
        /// Finish.
        /// </summary>
        protected override LaunchAction ProcessCommandLine(string[] args)
        {
            // Creates an empty project only when the startup screen is turned off; with it on, the
            // project stays closed. Always returns Normal.
            LaunchAction Finish()
            {
                if (!Preferences.ShowStartup)
                {
                    NewProject();
                }
                return LaunchAction.Normal;
            }

            // see if recovery files exists first
            var recoveryPath = RecoveryFile.Instance.FindCrashProtectionProject(FileExtension);
            // The recovery prompt appears only when a non-blank recovery path was found, and the
            // file is opened only if the user agrees.
            if (!string.IsNullOrWhiteSpace(recoveryPath) &&
                mUI.AskQuestion("We found a crash-recovery project. Would you like to open it?"))
            {
                // If the recovery project fails to open, control falls through to ordinary
                // argument handling rather than stopping.
                if (OpenProject(recoveryPath, false, false, true))
                {
                    return LaunchAction.Normal;
                }

                // maybe it actually crashed while saving? Let's continue and give startup a chance anyway
            }

            if (args == null)
            {
                return Finish();
            }

            // Needs exactly two arguments with a case-sensitive "-VA" first. A new project is
            // always created here, whatever ShowStartup says.
            if (args.Length == 2 && args[0] == "-VA")
            {
                mVAPath = args[1];
                NewProject();
                return LaunchAction.Normal;
            }

            if (args.Length == 1)
            {
                var arg = args[0];
                // The extension test is a case-insensitive substring match, so "Beam.SBF" passes,
                // and so does "beam.sbf.old" if that file exists. A failed open falls through to
                // Finish.
                if (!string.IsNullOrEmpty(arg) && arg.ToLower().Contains(FileExtension.ToLower()) && File.Exists(arg))
                {
                    if (OpenProject(arg, false, true))
                    {
                        return LaunchAction.Normal;
                    }
                }
            }
            return Finish();
        }

        public string VAPath
        {
            get { return mVAPath; }
        }

        /// <summary>
        /// Returns false without saving anything when the user declines to close the open project,
        /// so the caller should cancel the exit.
        /// </summary>
        public bool Exit()
        {
            if (IsProjectOpen && !CloseProject())
            {
                return false;
            }

            mUserPreferences.Save();
            mSettings.Save();

            // Metrics are optional; when mUserMetrics is null, no report is sent.
            mUserMetrics?.SendReport();

            return true;
        }

        /// <summary>
        /// The units system must initialise first. Preferences and settings are then loaded before
        /// DefaultProjectPath is read. Returns false on a units or material error, and true
        /// otherwise, even though shapes may still be loading.
        /// </summary>
        protected override bool InitializeData()
        {
            if (!CheckErrors(Unit.InitializeUnitsStystem()))
            {
                return false;
            }

            mUserPreferences = new SBPreferences(ProductName, MajorVersion);
            mUserPreferences.Load();
            mSettings = new SBSettings(ProductName, MajorVersion);
            mSettings.Load();
            mProjectFile.DefaultPath = SBSettings.DefaultProjectPath.Text;

            TableFactory.InitializeTableFactory(ReportTypeDefinitions.TableTypes);

            // this load is blocking as other methods rely on it to determine if it is valid
            if (!CheckErrors(MaterialDatabase.LoadDatabase()))
            {
                return false;
            }
            // Not awaited: InitializeData returns before the shape load finishes.
            LoadShapesAsync();

            return true;
        }

        public static void ConstructProduct()
        {
            Product.Construct(IXRARIXProduct.SB, "ShapeBuilder", 15, "15.00.0000", new DateTime(2025, 9, 1), "DA88");
        } 

        /// <summary>
        /// The filter argument is ignored; the current project is always written with the other
        /// overload.
        /// </summary>
        protected override void Write(BinaryWriter stream, bool writeLayout, int filter = -1)
        {
            Debugging.AssertObject(mCurrentProject, "project not defined?");
            Write(mCurrentProject, stream, writeLayout);
        }

        /// <summary>
        /// File layout is the 27-character header, the project data, a layout flag, and UI layout
        /// data only when the flag is true. Read consumes the same fields in the same order.
        /// </summary>
        protected override void Write(ShapeProject proj, BinaryWriter stream, bool writeLayout)
        {
            WriteFileHeader(stream);
            proj.Write(stream);
            stream.Write(writeLayout);
            if (writeLayout)
            {
                mUI.WriteUI(stream);
            }
        }

        /// <summary>
        /// Returns an error message only for legacy files. Warnings from the project read are
        /// logged and broadcast, but the method still returns null and the load continues.
        /// </summary>
        protected override string Read(BinaryReader stream)
        {
            Debugging.AssertObject(mCurrentProject, "project not defined in read");

            // IsLegacyFile consumes the header characters, which leaves the stream at the project
            // data for mCurrentProject.Read.
            if (IsLegacyFile(stream))
            {
                return "Legacy files (e.g. ShapeBuilder 6.0 and older) are no longer supported. Please use ShapeBuilder 9.0 to import them.";
            }
            Log.Information("Reading a " + ProductName + " project");
            var message = mCurrentProject.Read(stream);

            if (!string.IsNullOrEmpty(message))
            {
                Log.Warning(message);
                mUI.BroadcastMessage(message);
            }

            // Any exception while reading the layout flag or the UI data is swallowed, so a file
            // that ends right after the project data still loads.
            try
            {
                if (stream.ReadBoolean())
                {
                    mUI.ReadUI(stream);
                }
            }
            catch
            {
            } // not a problem if there aren't layout preferences

            return null;
        }

        /// <summary>
        /// Takes the first number in the header, with an optional decimal part. "ShapeBuilder 15.0
        /// Project  " gives "15.0", which is 15.0 and not legacy; a header holding "6.0" first
        /// gives 6.0 &lt; 7 and is legacy. A failed read, or a header with no digits (an empty
        /// match makes Parse throw), is caught and treated as not legacy.
        /// </summary>
        private bool IsLegacyFile(BinaryReader stream)
        {
            try
            {
                var header = ReadFileHeader(stream); //check version
                var m = Regex.Match(header, @"\d+(\.\d+)?");
                var version = double.Parse(m.Value, CultureInfo.InvariantCulture); //have to parse it out since there were many formats for the header
                if (version < 7.000)
                {
                    //We do not support legacy 6.0 files any longer (or anything before)
                    return true;
                }
            }
            catch { }

            return false;
        }

        private static void WriteFileHeader(BinaryWriter stream)
        {
            // BinaryWriter.Write(char[]) writes the characters with no length prefix, so
            // ReadFileHeader must read back exactly HeaderLength characters.
            stream.Write("ShapeBuilder 15.0 Project  ".ToCharArray(0, HeaderLength));
        }

        private static string ReadFileHeader(BinaryReader stream)
        {
            return new string(stream.ReadChars(HeaderLength));
        }

        protected override string GetLastOpenPath()
        {
            return SBSettings.DefaultProjectPath.ValueText;
        }

        protected override void SetLastOpenPath(string defaultPath)
        {
            SBSettings.DefaultProjectPath.SetValue(defaultPath);
        }

        /// <summary>
        /// An unsaved project with no file name shows as "Untitled".
        /// </summary>
        public string SmartProjectTitle => CurrentFileName ?? "Untitled";

        /// <summary>
        /// Read-only view of the current project; asserts when no project is open.
        /// </summary>
        public IReadOnlyProject Project => mCurrentProject.TeeAssertObject("Current project is undefined");

        /// <summary>
        /// Calls the project directly rather than through Command, and broadcasts whatever change
        /// the project returns.
        /// </summary>
        public void SelectNextShape(bool previous)
        {
            var change = mCurrentProject.SelectNextShape(previous);
            BroadcastChangeMessage(change);
        }

        /// <summary>
        /// The lambda captures the drop position and zeroIfFirst, so Command only has to pass the
        /// shape through.
        /// </summary>
        public bool AddShape(ISection shape, double dropX, double dropY, bool zeroIfFirst)
        {
            return Command("Add Shape",
                s => mCurrentProject.AddShape(s, dropX, dropY, zeroIfFirst), shape);
        }

        public bool AddShape(IEnumerable<IPoint3D> boundary)
        {
            return Command("Add Shape", mCurrentProject.AddShape, boundary);
        }

        public bool AddShapes(IEnumerable<StructuralSectionPart> parts)
        {
            return Command("Add Shapes", mCurrentProject.AddShapes, parts, true);
        }

        public bool MoveShape(StructuralSectionPart original, double dx, double dy)
        {
            // Movement and rotation commands name UndoRedoLevel.Analysis explicitly, while most
            // others use the Command overload without a level. A null part leaves the title as
            // just "Move Shape ".
            return Command(UndoRedoLevel.Analysis, "Move Shape " + original?.Name, mCurrentProject.MoveShape, original, dx,
                dy);
        }

        public bool MoveShapes(IEnumerable<StructuralSectionPart> parts, double dx, double dy)
        {
            return Command(UndoRedoLevel.Analysis, "Move Shapes", mCurrentProject.MoveShapes, parts, dx, dy);
        }

        public bool SnapSelected(SnapMethod snapMethod)
        {
            return Command($"Snap Selected {snapMethod}", mCurrentProject.SnapSelected, snapMethod);
        }

        public bool AlignSelected(AlignmentMethod alignmentMethod)
        {
            return Command($"Align Selected {alignmentMethod}", mCurrentProject.AlignSelected, alignmentMethod);
        }

        public bool MoveSelected(MovementMethod movementMethod, bool large)
        {
            // The move distance is read from preferences on each call, so a changed preference
            // applies to the next move.
            return Command(UndoRedoLevel.Analysis, $"Move Selected {movementMethod}", mCurrentProject.MoveSelected,
                movementMethod, large, Preferences.MoveDistance);
        }

        public bool SpaceEvenly(SpacingMethod spacingMethod)
        {
            return Command($"Space Evenly {spacingMethod}", mCurrentProject.SpaceEvenly, spacingMethod);
        }

        public bool RotateShape(StructuralSectionPart original, double alpha, IPoint3D pointOfRotation)
        {
            return Command(UndoRedoLevel.Analysis, "Rotate Shape " + original?.Name, mCurrentProject.RotateShape,
                original, alpha, pointOfRotation);
        }

        public bool ModifyShapes(ModificationSet<StructuralSectionPart> shapes)
        {
            return Command("Modify Shapes",
                mCurrentProject.ModifyShapes, shapes);
        }

        public bool ModifyShapes(IEnumerable<Tuple<ParametricStructuralSectionPart, BaseParametricShape>> shapes)
        {
            return Command("Modify Parametric Shapes",
                mCurrentProject.ModifyShapes, shapes);
        }

        public bool ToggleSelectedShapeHole()
        {
            return Command("Toggle Hole", mCurrentProject.ToggleSelectedShapeHole);
        }

        public bool ToggleSelectedShapeLock()
        {
            return Command("Toggle Lock", mCurrentProject.ToggleSelectedShapeLock);
        }

        public bool MirrorSelectedShapes()
        {
            return Command("Mirror Selected", mCurrentProject.MirrorSelectedShapes);
        }

        public bool FlipSelectedShapes()
        {
            return Command("Flip Selected", mCurrentProject.FlipSelectedShapes);
        }

        public bool DeleteSelected()
        {
            return Command("Delete Selected", mCurrentProject.RemoveSelectedItems);
        }

        public bool MergeSelectedShapes()
        {
            return Command("Merge Shapes", mCurrentProject.MergeSelectedShapes);
        }

        public bool IntersectSelectedShapes()
        {
            return Command("Intersect Shapes", mCurrentProject.IntersectSelectedShapes);
        }

        public bool SubtractSelectedShapes()
        {
            return Command("Subtract Shapes", mCurrentProject.SubtractSelectedShapes);
        }

        public bool SplitSelectedShapes(double offset, bool splitHorizontally)
        {
            return Command("Split Shapes", mCurrentProject.SplitSelectedShapes, offset, splitHorizontally);
        }

        public bool GenerateArrayOfShape()
        {
            return Command("Generate Shape Array", mCurrentProject.GenerateShapeArray);
        }

        public bool GeneratePolarArrayOfShape()
        {
            return Command("Generate Polar Shape Array", mCurrentProject.GeneratePolarShapeArray);
        }

        public bool ExplodeShapeArray()
        {
            return Command("Explode Shape Array", mCurrentProject.ExplodeShapeArray);
        }

        public bool RotateSelectedShape(bool reverse)
        {
            // The rotation step comes from preferences at call time, as MoveSelected does for
            // distance.
            return Command("Rotate Selected Shape", mCurrentProject.RotateSelectedShape, reverse, Preferences.RotateAmount);
        }

        public bool RotateAboutPoint(double angle, IPoint3D centerOfRotation)
        {
            return Command("Rotate Selected About", mCurrentProject.RotateAboutPoint, angle, centerOfRotation);
        }

        public bool RotateToHorizontal()
        {
            return Command("Rotate to Horizontal", mCurrentProject.RotateToHorizontal);
        }

        public bool RotateToVertical()
        {
            return Command("Rotate to Vertical", mCurrentProject.RotateToVertical);
        }

        public bool ZeroCentroid()
        {
            return Command("Zero the Centroid", mCurrentProject.ZeroTheCentroid);
        }

        public bool ModifyShearFlowLocations(ShearFlowLocations shearFlowLocations)
        {
            return Command("Modify Shear Flow Locations", mCurrentProject.ModifyShearFlowLocations,
                shearFlowLocations);
        }

        public bool ChangeBaseMaterial(Material material)
        {
            return Command("Change Base Material",
                mCurrentProject.ChangeBaseMaterial, material);
        }

        /// <summary>
        /// Bypasses Command entirely and always reports success.
        /// </summary>
        public bool CopySelectedShapes()
        {
            mCurrentProject.CopySelectedShapes();
            return true; // we don't undo a copy operation
        }

        public bool PasteCopiedShapes()
        {
            return Command("Paste Copied Shapes", mCurrentProject.PasteCopiedShapes);
        }

        /// <summary>
        /// Does nothing when no project is open, when the model has no geometry, or when the path
        /// is empty; no error is raised in any of these cases.
        /// </summary>
        public void ExportToDXF(string dxfPath)
        {
            if (IsProjectOpen)
            {
                var model = Project.Model;
                // Joins each geometry's boundary with its holes into a single flat polygon list,
                // so holes are exported as ordinary polygons on the "shapes" layer.
                var polys = model.ShapeParts.SelectMany(part => part.Geometry.SelectMany(geo => MoreLinq.cons(geo.Boundary, geo.Holes))).ToList();
                if (polys.Any() && !string.IsNullOrEmpty(dxfPath))
                {
                    // Only polygons are exported; the line and point lists and their layer names
                    // are passed empty.
                    DXFSupport.Instance.WriteCADFile(dxfPath, polys, "shapes", new List<ILine3D>(), "", new List<IPoint3D>(), "");
                }
            }
        }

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
            // The new sub-database name serves as both the logged name and the operation's item,
            // and the lambda captures the image.
            return DatabaseCommand("Add Sub Database to Database", name, name,  x => ShapeDatabase.DB.AddDatabase(x, image));
        }
        
        public bool AddToDatabase(ShapeCategory category, string clipboardText)
        {
            return DatabaseCommand("Add Shapes from Clipboard to Database", category?.DatabaseShapeCategory, category, clipboardText, ShapeDatabase.DB.AddFromText);
        }

        public bool EditDatabase(DB_Base original, DB_Base template)
        {
            // The edit runs only if ChangesProject returns null; a non-null message short-circuits
            // the ?? and becomes the failure. Add operations skip this check.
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
        /// Walks database to categories to shapes and returns the first non-null error. For
        /// example, if any shape in any category is placed in the model, the whole sub-database
        /// edit or removal is refused. A null argument returns null.
        /// </summary>
        private string ChangesProject(SubShapeDatabase database)
        {
            return database?.Categories.Select(ChangesProject).FirstOrDefault(e => e != null);
        }

        private string ChangesProject(ShapeCategory category)
        {
            return category?.Select(ChangesProject).FirstOrDefault(e => e != null);
        }

        /// <summary>
        /// A shape counts as in use when a DatabaseSectionPart in the open model has the same Path.
        /// With no project open, nothing is in use.
        /// </summary>
        private string ChangesProject(DB_Base shape)
        {
            if (!IsProjectOpen || !mCurrentProject.Model.ShapeParts.Any(p => p is DatabaseSectionPart part && part.Path == shape.Path))
                return null;

            return "Database operations cannot modify shapes currently in use.";
        }

        /// <summary>
        /// Asserts the item, then defers to the core overload. The operation follows the convention
        /// of returning null on success and an error message otherwise.
        /// </summary>
        private bool DatabaseCommand<T>(string title, string name, T item, Func<T, string> operation)
        {
            Debugging.AssertObject(item, "item sent to " + title);
            return DatabaseCommand(title, name, () =>  operation(item) );
        }

        private bool DatabaseCommand<T1, T2>(string title, string name, T1 item1, T2 item2, Func<T1, T2, string> operation)
        {
            Debugging.AssertObject(item1, "item1 sent to " + title);
            Debugging.AssertObject(item2, "item2 sent to " + title);
            return DatabaseCommand(title, name, () => operation(item1, item2));
        }

        /// <summary>
        /// Core of every database operation. It brackets the work with busy and ready broadcasts,
        /// turns a thrown exception into an "Operation failed: ..." message, and reports a non-null
        /// result as a failure returning false.
        /// </summary>
        private bool DatabaseCommand(string title, string name, Func<string> operation)
        {
            string TryIt()
            {
                try
                {
                    return operation();
                }
                catch (Exception exception)
                {
                    return $"Operation failed: {exception.Message}";
                }
            }

            // TryIt never throws, so BroadcastReady always follows BroadcastBusy.
            BroadcastBusy();
            Log.Information(title + ": " + name);
            var value = TryIt();
            BroadcastReady();

            if (value != null)
            {
                BroadcastFailure(value);
                return false;
            }

            // The change is marked as a database change; it does not go through Command.
            BroadcastChangeMessage(new Change(ChangeType.Data) { DatabaseChange = true });
            return true;
        }
        /// <summary>
        /// The Ask callback lets LoadCFS confirm each overwrite of an existing file. A null result
        /// means success and shows the restart notice; any other result is shown as is.
        /// </summary>
        public void ImportSCL(string sclPath)
        {
            bool Ask(string path) => mUI.AskQuestion($"{path} already exists, would you like to replace it?");

            Log.Information("ImportSCL");
            var result = LoadCFS.Import(sclPath, Ask);
            mUI.BroadcastMessage(result ?? "Please restart ShapeBuilder to use your new shapes.");
        }

        public bool ToggleAutoFlatten(bool value)
        {
            return Command("Toggle Auto Flatten", mCurrentProject.ToggleAutoFlatten, value);
        }

        public SBPreferences Preferences => mUserPreferences;

        public SBSettings Settings => mSettings;

        /// <summary>
        /// Reloads only the settings; preferences are loaded once in InitializeData.
        /// </summary>
        protected override void LoadSettings()
        {
            mSettings.Load();
        }

        protected override void SaveSettings()
        {
            mSettings.Save();
        }

        /// <summary>
        /// The requested ratio appears in the command title.
        /// </summary>
        public bool SetMeshRefinement(double meshRatio)
        {
            return Command($"Set Mesh Element Count to: {meshRatio}",
                mCurrentProject.SetMeshRefinement,
                meshRatio);
        }

        public bool ModifyMeshOptions(MesherOptions newOptions)
        {
            return Command("Modify Mesher Options", mCurrentProject.SetMesherOptions, newOptions);
        }
        public bool ModifyAdvLoad(Load original, Load template)
        {
            return Command("Modify Advanced Load", mCurrentProject.ModifyLoad, original, template);
        }

        public bool ModifyNormalStressMethod(bool wantPlastic)
        {
            return Command("Set Normal Stress Method", mCurrentProject.ModifyNormalStressMethod, wantPlastic);
        }

        public bool GenerateDimensions()
        {
            // Dimension, annotation and report edits use the Reporting level, so they cannot be
            // undone through the undo history.
            return Command(UndoRedoLevel.Reporting, "Generate Dimensions", mCurrentProject.GenerateTypicalDimensions);
        }

        /// <summary>
        /// Uses the Reporting level like the other dimension and annotation commands, with the
        /// measure kind in the title.
        /// </summary>
        public bool CreateDimensionFromSelectedTargets(Measure measure)
        {
            return Command(UndoRedoLevel.Reporting, $"Create {measure} Dimension", mCurrentProject.CreateDimensionFromSelectedTargets, measure);
        }

        public bool AddDimension(DimensionTarget start, DimensionTarget center, DimensionTarget end)
        {
            return Command(UndoRedoLevel.Reporting, "Create Angular Dimension", mCurrentProject.AddDimension, start, center, end);
        }

        public bool AddAnnotation(IPoint3D location)
        {
            return Command(UndoRedoLevel.Reporting, "Add Text Label", mCurrentProject.AddAnnotation, location);
        }

        public bool ModifyAnnotation(TextAnnotation original, TextAnnotation template)
        {
            return Command(UndoRedoLevel.Reporting, $"Modify Annotation Properties {original?.Name}", mCurrentProject.ModifyAnnotation, original, template);
        }

        public IProgramTextReport ActiveTextReport => mCurrentProject.ActiveTextReport;

        public bool CreateFullProjectReport()
        {
            return Command(UndoRedoLevel.Reporting, "Create Full Report", mCurrentProject.CreateFullProjectReport, true);
        }

        /// <summary>
        /// A lambda is used so the nullable result choice is captured and passed to the project.
        /// </summary>
        public bool CreateBasicProjectReport(ResultDisplay? result)
        {
            return Command(UndoRedoLevel.Reporting, "Create Basic Report", () => mCurrentProject.CreateBasicProjectReport(result), true);
        }

        public bool SetActiveReportTable(string tableName)
        {
            // Unlike the report-creation commands, no trailing flag is passed to Command here.
            return Command(UndoRedoLevel.Reporting, "Set Active Report Table", () => mCurrentProject.SetActiveReportTable(tableName));
        }

        public bool ActiveReportRenameSelectedTable(string tableName)
        {
            return Command(UndoRedoLevel.Reporting, "Rename Selected Table", mCurrentProject.ActiveReportRenameSelectedTable, tableName);
        }

        public bool ActiveReportRearrangeTables(IReadOnlyList<IReportTable> includedTables)
        {
            return Command(UndoRedoLevel.Reporting, "Rearrange Tables", mCurrentProject.ActiveReportRearrangeTables, includedTables);
        }

        public bool ActiveReportAddTable(IReportTable table)
        {
            return Command(UndoRedoLevel.Reporting, "Add Table", mCurrentProject.ActiveReportAddTable, table);
        }

        public bool ActiveReportRemoveTable(IReportTable table)
        {
            return Command(UndoRedoLevel.Reporting, "Remove Table", mCurrentProject.ActiveReportRemoveTable, table);
        }

        public bool ActiveReportWidthType(TableWidthType value)
        {
            return Command(UndoRedoLevel.Reporting, "Width Type", mCurrentProject.ActiveReportWidthType, value);
        }

        public bool ActiveReportGroupID(int value)
        {
            return Command(UndoRedoLevel.Reporting, "Set Table Group ID", mCurrentProject.ActiveReportGroupID, value);
        }

        public bool ActiveReportShowDescriptions(bool showDescriptions)
        {
            return Command(UndoRedoLevel.Reporting, "Show Table Descriptions", mCurrentProject.ActiveReportShowDescriptions, showDescriptions);
        }

        /// <summary>
        /// With no project open, a Window change is broadcast so the UI can still refresh for the
        /// new units.
        /// </summary>
        public void UnitsChange()
        {
            Log.Information("Start Command: Change Units");
            BroadcastChangeMessage(mCurrentProject?.UnitsChange() ?? new Change(ChangeType.Window));
        }
    }
}
