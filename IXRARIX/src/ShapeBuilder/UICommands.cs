/*
 * Builds the application's fixed set of ShapeBuilder commands as static FullCommand instances that
 * other code can bind to. The static constructor first fills a table of keyboard gestures keyed by
 * command name in SetupHotKeys. It then calls CreateCommand once per command. CreateCommand looks
 * the command name up in that table to attach the gesture and to add its display text to the
 * tooltip title. It also builds pack URIs for a 32x32 and a 20x20 ribbon image from the command
 * name or an override name. A separate RoutedUICommand, MouseLocationChanged, is created directly
 * and has no gestures, tooltip title or images.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

using IXRARIX.Core.Units.Support;
using IXRARIX.UI.Utilities;

namespace IXRARIX.ShapeBuilder
{
    /// <summary>
    /// Central collection of app commands for ShapeBuilder.
    /// </summary>
    public static class UICommands
    {
        /// <summary>
        /// File commands. Each static readonly field here is assigned once in the static
        /// constructor through CreateCommand, so its gestures, tooltip title and image paths stay
        /// fixed for the life of the process. Reading any of them runs the static constructor
        /// first.
        /// </summary>
        public static readonly FullCommand NewGeneral;
        public static readonly FullCommand OpenProject;
        public static readonly FullCommand OpenRecentFile;
        public static readonly FullCommand OpenExample;
        public static readonly FullCommand SaveProject;
        public static readonly FullCommand SaveProjectAs;

        /// <summary>
        /// None of the import commands has a hotkey entry, so each gets an empty gesture collection
        /// and a tooltip title equal to its user text. IGES, STEP, BREP, CSFDB and text outline
        /// share the "ImportOther" image, DXF/DWG uses "File_DXF", and ImportSCL uses its own name
        /// as the image name.
        /// </summary>
        public static readonly FullCommand ImportDXFDWG;
        public static readonly FullCommand ImportIGES;
        public static readonly FullCommand ImportSTEP;
        public static readonly FullCommand ImportBREP;
        public static readonly FullCommand ImportCSFDB;
        public static readonly FullCommand ImportTextOutline;
        public static readonly FullCommand ImportSCL;

        /// <summary>
        /// ExportDXFDWG reuses the "File_DXF" image of the DXF/DWG import. None of the three export
        /// commands has a hotkey entry.
        /// </summary>
        public static readonly FullCommand ExportDatabase;
        public static readonly FullCommand ExportDXFDWG;
        public static readonly FullCommand ExportResultsText;

        /// <summary>
        /// Built with the command name "ExitApplication", and that string is the key used for both
        /// its hotkey lookup and its image file name.
        /// </summary>
        public static readonly FullCommand ExitApplication;

        /// <summary>
        /// Print gets Ctrl+P and PrintPreview gets Ctrl+Shift+P. PageSetup has no entry, so its
        /// tooltip title is just "Page Setup".
        /// </summary>
        public static readonly FullCommand Print;
        public static readonly FullCommand PrintPreview;
        public static readonly FullCommand PageSetup;

        /// <summary>
        /// Standard Ctrl+Z, Ctrl+Y, Ctrl+C and Ctrl+V gestures plus the unmodified Delete key come
        /// from the hotkey table under these exact command names.
        /// </summary>
        public static readonly FullCommand Undo;
        public static readonly FullCommand Redo;
        public static readonly FullCommand Copy;
        public static readonly FullCommand Paste;
        public static readonly FullCommand Delete;

        /// <summary>
        /// Selection and alignment commands are mapped in pairs onto F5 through F12, and Ctrl picks
        /// the second command of a pair. For example, F10 is AlignTop and Ctrl+F10 is AlignBottom.
        /// The two SpaceEvenly commands have no gesture.
        /// </summary>
        public static readonly FullCommand SelectAll;
        public static readonly FullCommand InvertSelection;
        public static readonly FullCommand SelectNone;
        public static readonly FullCommand SelectNext;
        public static readonly FullCommand SnapLeftRight;
        public static readonly FullCommand SnapTopBottom;
        public static readonly FullCommand AlignTop;
        public static readonly FullCommand AlignBottom;
        public static readonly FullCommand AlignLeft;
        public static readonly FullCommand AlignRight;
        public static readonly FullCommand AlignVertical;
        public static readonly FullCommand AlignHorizontal;
        public static readonly FullCommand SpaceEvenlyVertical;
        public static readonly FullCommand SpaceEvenlyHorizontal;

        /// <summary>
        /// The plain arrow keys drive the small moves, and the same arrow with Shift drives the
        /// matching Large move.
        /// </summary>
        public static readonly FullCommand MoveUp;
        public static readonly FullCommand MoveDown;
        public static readonly FullCommand MoveLeft;
        public static readonly FullCommand MoveRight;
        public static readonly FullCommand MoveUpLarge;
        public static readonly FullCommand MoveDownLarge;
        public static readonly FullCommand MoveLeftLarge;
        public static readonly FullCommand MoveRightLarge;

        /// <summary>
        /// Zoom gestures are Ctrl+Home, Ctrl with the keypad Add key, and Ctrl with the keypad
        /// Subtract key.
        /// </summary>
        public static readonly FullCommand ZoomToFit;
        public static readonly FullCommand ZoomIn;
        public static readonly FullCommand ZoomOut;

        /// <summary>
        /// DrawAreas uses Ctrl+Alt+A and DrawNothing uses the bare Escape key. ToggleHole and
        /// ToggleLock use Ctrl+H and Ctrl+L.
        /// </summary>
        public static readonly FullCommand DrawAreas;
        public static readonly FullCommand DrawNothing;
        public static readonly FullCommand ToggleHole;
        public static readonly FullCommand ToggleLock;

        /// <summary>
        /// Most of these shape operations get a Ctrl+letter gesture, and ZeroCentroid gets Ctrl
        /// with the top-row 0 key. The Subtract command has no entry under its own name. The
        /// Ctrl+Subtract gesture belongs to ZoomOut.
        /// </summary>
        public static readonly FullCommand Mirror;
        public static readonly FullCommand Flip;
        public static readonly FullCommand Merge;
        public static readonly FullCommand Intersect;
        public static readonly FullCommand Subtract;
        public static readonly FullCommand Split;
        public static readonly FullCommand ZeroCentroid;
        public static readonly FullCommand GenerateArray;
        public static readonly FullCommand GeneratePolarArray;
        public static readonly FullCommand ExplodeArray;

        /// <summary>
        /// Only RotateShape (Ctrl+A) and RotateAboutPoint (Ctrl+J) have gestures. The two
        /// align-to-axis rotations have none.
        /// </summary>
        public static readonly FullCommand RotateToHorizontal;
        public static readonly FullCommand RotateToVertical;
        public static readonly FullCommand RotateShape;
        public static readonly FullCommand RotateAboutPoint;

        /// <summary>
        /// ShearFlowLocations gets Ctrl+Q and AddTextAnnotation gets Ctrl+T. The dimension commands
        /// have no gestures.
        /// </summary>
        public static readonly FullCommand ShearFlowLocations;
        public static readonly FullCommand AddTextAnnotation;
        public static readonly FullCommand GenerateDimensions;
        public static readonly FullCommand AddDimensionVertical;
        public static readonly FullCommand AddDimensionHorizontal;
        public static readonly FullCommand AddDimensionParallel;
        public static readonly FullCommand AddDimensionAngular;

        /// <summary>
        /// ChangeUnits gets Ctrl+U. IncreasePrecision gets Ctrl+period with a custom display
        /// string.
        /// </summary>
        public static readonly FullCommand ChangeUnits;
        public static readonly FullCommand IncreasePrecision;
        public static readonly FullCommand Preferences;

        /// <summary>
        /// Neither report command has a gesture, so their tooltip titles equal their user text.
        /// </summary>
        public static readonly FullCommand ReportFullProject;
        public static readonly FullCommand ReportBasicProject;

        /// <summary>
        /// Uses the "Script" image through the override argument, not its own command name.
        /// </summary>
        public static readonly FullCommand LaunchScriptPropmt;

        /// <summary>
        /// Help is the only command in this group with a gesture (F1).
        /// </summary>
        public static readonly FullCommand Help;
        public static readonly FullCommand ViewTraining;
        public static readonly FullCommand FAQ;
        public static readonly FullCommand TechnicalSupport;
        public static readonly FullCommand SoftwareLicense;
        public static readonly FullCommand AboutSB;

        /// <summary>
        /// Assigned in the static constructor next to ChangeUnits. It has no hotkey entry.
        /// </summary>
        public static readonly FullCommand OpenCustomData;

        /// <summary>
        /// This field initializer runs before the static constructor body. Because it does not go
        /// through CreateCommand, it gets no gestures, tooltip or images, and it does not depend on
        /// the hotkey tables.
        /// </summary>
        public static readonly RoutedUICommand MouseLocationChanged =
         new RoutedUICommand("MouseLocationChanged", "MouseLocationChanged", typeof(UICommands));

        /// <summary>
        /// Primary gestures keyed by command name. They are matched against the cmdName argument of
        /// CreateCommand with the default case-sensitive string comparison, so a key must equal the
        /// name exactly to be used.
        /// </summary>
        private static Dictionary<string, KeyGesture> smHotKeys;
        /// <summary>
        /// Secondary gestures, also keyed by command name. CreateCommand consults this table only
        /// for names that already have a primary gesture.
        /// </summary>
        private static Dictionary<string, KeyGesture> smAlternateHotKeys;

        /// <summary>
        /// The runtime runs this once, before the first use of any static member of UICommands.
        /// Every command field is assigned here.
        /// </summary>
        static UICommands()
        {
            // Must run before the first CreateCommand call. CreateCommand calls TryGetValue on
            // both dictionaries, and while they are still null this would throw. That would make
            // the type initializer fail and leave every command unusable.
            SetupHotKeys();

            // For example, Ctrl+N is found under "NewGeneral", so the tooltip title becomes "New
            // Shape" followed by the gesture display text in brackets, such as "[Ctrl+N]" under an
            // English culture.
            NewGeneral = CreateCommand("New Shape", "NewGeneral", "New General Project");
            OpenProject = CreateCommand("Open Project", "OpenProject", "Open an existing ShapeBuilder project file (.sbf).");
            OpenRecentFile = CreateCommand("Open Recent File", "OpenRecentFile", "Open a recently saved project file.");
            // The command name "OpenExampleFile" differs from the field name, and the hotkey
            // lookup uses that name. The "OpenProject" override makes this command show the same
            // icon as OpenProject.
            OpenExample = CreateCommand("Open Example File", "OpenExampleFile", "Open an IXRARIX example ShapeBuilder project file (.sbf).", "OpenProject");
            SaveProject = CreateCommand("Save Project", "SaveProject", "Save the open ShapeBuilder project to a file.");
            SaveProjectAs = CreateCommand("Save Project As", "SaveProjectAs", "Save the open ShapeBuilder project to a file, specifying a filename and location.");

            ImportDXFDWG = CreateCommand("Import DXF/DWG", "ImportDXFDWG","Import shape outline geometry from a drawing exchange format file or an AutoCAD dwg file.", "File_DXF");
            ImportIGES = CreateCommand("Import IGES", "ImportIGES","Import shape outline geometry from an IGES format file.", "ImportOther");
            ImportSTEP = CreateCommand("Import STEP", "ImportSTEP","Import shape outline geometry from a STEP format file.", "ImportOther");
            ImportBREP = CreateCommand("Import BREP", "ImportBREP","Import shape outline geometry from a BREP format file.", "ImportOther");
            ImportCSFDB = CreateCommand("Import CSFDB", "ImportCSFDB","Import shape outline geometry from a CSFDB format file.", "ImportOther");
            ImportTextOutline = CreateCommand("Import Text Outline", "ImportTextOutline", "Import shape outline geometry from a simple tab-delimited text file.", "ImportOther");
            // With no override, the image paths end in "ImportSCL32.png" and "ImportSCL20.png".
            ImportSCL = CreateCommand("Import Cold Formed Library", "ImportSCL", "Import a CFS cold-formed shape library into the IXRARIX shape database.");
            ExportDatabase = CreateCommand("Export to IXRARIX Shape Database", "ExportDatabase", "Export the current shape to the IXRARIX Shape Database for use in future projects in ShapeBuilder, VisualAnalysis or other IXRARIX tools.");
            ExportDXFDWG = CreateCommand("Export DXF/DWG", "ExportDXFDWG", "Export shape outline geometry to a drawing exchange format or AutoCAD DWG file.", "File_DXF");
            ExportResultsText = CreateCommand("Export Results", "ExportResultsText", "Export calculated property results to a tab-delimited text file. (Copy command puts this on clipboard.)");

            ExitApplication = CreateCommand("Exit", "ExitApplication", "Shuts down the ShapeBuilder application, prompting you to save your work, if necessary.");

            Print = CreateCommand("Print", "Print", "Prints the active window.");
            PrintPreview = CreateCommand("Print Preview", "PrintPreview", "Preview how the active report will look when printed.");
            PageSetup = CreateCommand("Page Setup", "PageSetup", "Define the print, page orientation, and other print settings.");

            // The assignment order within this constructor does not matter between commands. Each
            // CreateCommand call only reads the finished tables and returns an independent object.
            Undo = CreateCommand("Undo", "Undo", "Repeal the last command action.");
            Redo = CreateCommand("Redo", "Redo", "Restore the previous undo operation.");
            Copy = CreateCommand("Copy", "Copy", "Copy the selected items to the clipboard.");
            Paste = CreateCommand("Paste", "Paste", "Paste items from the clipboard.");
            Delete = CreateCommand("Delete", "Delete", "Remove the selected items.");

            SelectAll = CreateCommand("Select All", "SelectAll", "Selects all the shapes.");
            InvertSelection = CreateCommand("Invert Selection", "InvertSelection", "Toggle the selection status of all shapes.");
            SelectNone = CreateCommand("Select None", "SelectNone", "Make sure no shapes are selected.");
            SelectNext = CreateCommand("Select Next", "SelectNext", "Cycle through the shapes, selecting one by one. Hold the Shift key to reverse the order.");
            SnapLeftRight = CreateCommand("Snap X", "SnapLeftRight", "Snap two shapes together so that they touch or align, left to right.");
            SnapTopBottom = CreateCommand("Snap Y", "SnapTopBottom", "Snap two shapes together so that they touch or align, top to bottom.");
            AlignTop = CreateCommand("Align Top", "AlignTop", "Align the upper-most point of the selected shapes, vertically.");
            AlignBottom = CreateCommand("Align Bottom", "AlignBottom", "Align the lower-most point of the selected shapes, vertically.");
            AlignLeft = CreateCommand("Align Left", "AlignLeft", "Align the left-most point of the selected shapes, horizontally.");
            AlignRight = CreateCommand("Align Right", "AlignRight", "Align the right-most point of the selected shapes, horizontally.");
            AlignVertical = CreateCommand("Align Vertical", "AlignVertical", "Align the centers of the selected shapes, vertically.");
            AlignHorizontal = CreateCommand("Align Horizontal", "AlignHorizontal", "Align the centers of the selected shapes, horizontally.");
            SpaceEvenlyHorizontal = CreateCommand("Space Horizontally", "SpaceEvenlyHorizontal", "Evenly position the centers of the selected shapes along a horizontal line.");
            SpaceEvenlyVertical = CreateCommand("Space Vertically", "SpaceEvenlyVertical", "Evenly position the centers of the selected shapes along a vertical line.");

            // ZoomToFit is registered under the name "ZoomToFit", matching the Ctrl+Home entry in
            // the hotkey table.
            ZoomToFit = CreateCommand("Zoom All", "ZoomToFit", "Fit the entire cross-section in the window.");
            ZoomIn = CreateCommand("Zoom In", "ZoomIn", "Get a closer look at the cross-section. Hint: Use the mouse wheel to zoom into a specific location.");
            ZoomOut = CreateCommand("Zoom Out", "ZoomOut", "Back out the view, making the cross-section smaller.");

            DrawAreas = CreateCommand("Draw Shape", "DrawAreas", "Set drawing mode: Draw any shape boundary. Double-click on the last point in the chain to close the shape.");
            DrawNothing = CreateCommand("Draw Nothing", "DrawNothing", "Selection Mode: Mouse clicks or drags do not create any shapes.");

            Mirror = CreateCommand("Mirror", "Mirror", "Make the selected shape a mirror-image of itself about a vertical axis.");
            Flip = CreateCommand("Flip", "Flip", "Make the shape a mirror-image of itself about the horizon.");
            ToggleHole = CreateCommand("Hole", "ToggleHole", "Toggle the 'hole' status for a shape. Holes are 'subtracted' from anything they overlay, even partly.");
            ToggleLock = CreateCommand("Lock", "ToggleLock", "Toggle the 'locked' status for a shape. Locked shapes will not move in space.");
            Merge = CreateCommand("Merge", "Merge", "Combine touching or overlapping shapes into one. The results lose any 'parametric' editing ability.");
            Intersect = CreateCommand("Intersect", "Intersect", "Create shapes from the overlap of multiple shapes. The results lose any 'parametric' editing ability.");
            Subtract = CreateCommand("Subtract", "Subtract", "Subtract overlapped holes from a larger part.");
            Split = CreateCommand("Split", "Split", "Divide a shape vertically or horizontally at some location.");
            ZeroCentroid = CreateCommand("Zero the Centroid", "ZeroCentroid", "Locate the section's center-of-gravity (cg) at the global origin.");

            // The array commands get Ctrl+G and Ctrl+B, and ExplodeArray gets Ctrl+E, all through
            // the name lookup.
            GenerateArray = CreateCommand("Array", "GenerateArray", "Turns on the 'rectangular array' flags for a shape. Use the Modify tab to adjust the number and spacing of shapes.");
            GeneratePolarArray = CreateCommand("Polar Array", "GeneratePolarArray", "Turns on the 'circular array' flags for a shape. Use the Modify tab to adjust the number and spacing of shapes.");
            ExplodeArray = CreateCommand("Explode Shape Array", "ExplodeArray", "Converts a shape array into individual parts that may be modified separately.");
            RotateToHorizontal = CreateCommand("Rotate to Horizontal", "RotateToHorizontal", "Rotates selected (or all) shapes to align two selected points with the X axis.");
            RotateToVertical = CreateCommand("Rotate to Vertical", "RotateToVertical", "Rotates selected (or all) shapes to align two selected points with the Y axis.");
            RotateShape = CreateCommand("Quick Rotate Shape", "RotateShape", "Rotates a shape the angle specified in the Filter. Hold shift to reverse the angle.");
            RotateAboutPoint = CreateCommand("Rotate About a Point", "RotateAboutPoint", "Rotates selected (or all) shapes about a specified point.");
            ShearFlowLocations = CreateCommand("Shear Flow Locations", "ShearFlowLocations", "Define custom horizontal and vertical shear flow locations.");
            AddTextAnnotation = CreateCommand("Text Label", "AddTextAnnotation", "Place a custom label on the graphics that you may edit, position, and include in a printed report.");
            GenerateDimensions = CreateCommand("Generate Dimensions", "GenerateDimensions", "Create typical dimensions for overall height and width and distances to the centroid.");
            AddDimensionVertical = CreateCommand("Vertical Dimension", "AddDimensionVertical", "Click button to start dimensioning mode, then click any two vertices, or preselect two vertices with Ctrl key, and then use the command.");
            AddDimensionHorizontal = CreateCommand("Horizontal Dimension", "AddDimensionHorizontal", "Click button to start dimensioning mode, then click any two vertices, or preselect two vertices with Ctrl key, and then use the command.");
            AddDimensionParallel = CreateCommand("Parallel Dimension", "AddDimensionParallel", "Click button to start dimensioning mode, then click any two vertices, or preselect two vertices with Ctrl key, and then use the command.");
            AddDimensionAngular = CreateCommand("Angular Dimension", "AddDimensionAngular", "Pre-select three vertices with Ctrl key (2nd is assumed to be the center) to measure an angle between two lines.");

            ReportFullProject = CreateCommand("Full Report", "ReportFullProject", "Create a complete report including all results and graphics available. You may then modify this report before printing.");
            ReportBasicProject = CreateCommand("Basic Report", "ReportBasicProject", "Create a short report with the active graphic view and basic results. You may modify this report before printing.");

            Preferences = CreateCommand("Preferences", "Preferences", "Define default settings to use on this machine for ShapeBuilder.");

            ChangeUnits = CreateCommand("Manage Units", "ChangeUnits", "Work with unit-system styles for physical quantity display.");
            OpenCustomData = CreateCommand("Custom Data", "OpenCustomData", "Open the folder that contains your custom shapes, materials, unit styles, and more.");
            // The tooltip description comes from DisplayPrecision.PrecisionTooltip instead of a
            // literal. The title becomes "Precision [Ctrl+'.']" because that gesture carries its
            // own display string.
            IncreasePrecision = CreateCommand("Precision", "IncreasePrecision", DisplayPrecision.PrecisionTooltip);

            // The "Script" override gives the image paths "Script32.png" and "Script20.png".
            LaunchScriptPropmt = CreateCommand("Scripting", "LaunchScriptPropmt", "Opens the command prompt window.", "Script");

            // Help picks up F1, so its title reads "Help [F1]".
            Help = CreateCommand("Help", "Help", "View User's Guide");
            ViewTraining = CreateCommand("Training", "ViewTraining", "Visit shapes-vendor.example to see free training videos on how to use ShapeBuilder.");
            FAQ = CreateCommand("FAQ Answers", "FAQ", "IXRARIX licensing and business policy answers, available 24/7.");
            TechnicalSupport = CreateCommand("Support", "TechnicalSupport", "Visit shapes-vendor.example to get information regarding technical support.");
            SoftwareLicense = CreateCommand("License", "SoftwareLicense", "View, refresh, or deactivate your current license.");
            AboutSB = CreateCommand("About", "AboutSB", "Get copyright, build, license and system information. Check for IXRARIX updates.");

            // The move commands are assigned last, but each still finds its arrow-key gesture
            // because SetupHotKeys has already filled the table.
            MoveLeft = CreateCommand("Move Left", "MoveLeft", "Move all or selected shapes left. Use Filter 'Arrow Move' to control distance.");
            MoveRight = CreateCommand("Move Right", "MoveRight", "Move all or selected shapes right. Use Filter 'Arrow Move' to control distance.");
            MoveUp = CreateCommand("Move Up", "MoveUp", "Move all or selected shapes up. Use Filter 'Arrow Move' to control distance.");
            MoveDown = CreateCommand("Move Down", "MoveDown", "Move all or selected shapes down. Use Filter 'Arrow Move' to control distance.");
            MoveLeftLarge = CreateCommand("Move Left Large", "MoveLeftLarge", "Move all or selected shapes left.");
            MoveRightLarge = CreateCommand("Move Right Large", "MoveRightLarge", "Move all or selected shapes right.");
            MoveUpLarge = CreateCommand("Move Up Large", "MoveUpLarge", "Move all or selected shapes up.");
            MoveDownLarge = CreateCommand("Move Down Large", "MoveDownLarge", "Move all or selected shapes down.");
        }

        /// <summary>
        /// Creates one FullCommand. The image name is the override if one is given, otherwise the
        /// command name. That image name becomes the file stem of two pack URIs. The command name
        /// is also the lookup key for gestures. When a primary gesture exists, it is added to the
        /// collection and its culture-specific display text is appended to the tooltip title in
        /// brackets. An alternate gesture is then added if one is registered. Commands without a
        /// primary gesture get an empty collection and a title equal to userText.
        /// </summary>
        private static FullCommand CreateCommand(string userText, string cmdName, string toolTipDescription, string overrideImage = null)
        {
            // A null override falls back to cmdName. An empty-string override is not null, so it
            // would be used as given.
            var imageRef = overrideImage ?? cmdName;
            // smallImage holds the 32x32 path and image holds the 20x20 path. For "ImportOther",
            // the paths are ".../32x32/ImportOther32.png" and ".../20x20/ImportOther20.png".
            var smallImage = "pack://application:,,,/ShapeBuilder;component/Controls/RibbonImages/32x32/" + imageRef + "32.png";
            var image = "pack://application:,,,/ShapeBuilder;component/Controls/RibbonImages/20x20/" + imageRef + "20.png";

            // Starts as the plain user text and changes only when a primary gesture is found.
            string tipTitle = userText;

            // A new collection is created for each command, so no two commands share one gesture
            // collection.
            InputGestureCollection ieGestures = new InputGestureCollection();

            // A missing key returns false without throwing, and the command simply gets no
            // gestures.
            if (smHotKeys.TryGetValue(cmdName, out KeyGesture hotKeyGesture))
            {
                ieGestures.Add(hotKeyGesture);
                // GetDisplayStringForCulture returns the gesture's own display string when one was
                // supplied, as for IncreasePrecision. Otherwise it builds text such as
                // "Ctrl+Shift+S" from the key and modifiers for the current culture.
                tipTitle = userText + " [" + hotKeyGesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture) + "]";

                // This check is nested, so an alternate gesture is ignored when the name has no
                // primary gesture. The alternate also never appears in the tooltip title.
                if(smAlternateHotKeys.TryGetValue(cmdName, out KeyGesture altHotKeyGesture))
                {
                    ieGestures.Add(altHotKeyGesture);
                }
            }

            // Passes typeof(UICommands) as the owner type along with the gestures, tooltip pieces
            // and the two image paths, in the order smallImage then image.
            return new FullCommand(userText, cmdName, typeof(UICommands), ieGestures, tipTitle, toolTipDescription, smallImage, image);
        }

        /// <summary>
        /// Fills both gesture tables from scratch. Dictionary.Add throws ArgumentException on a
        /// duplicate key, so registering the same name twice here would fail the type initializer.
        /// A key that no CreateCommand call uses is never read.
        /// </summary>
        private static void SetupHotKeys()
        {
            // Both tables are created before any Add, so both are non-null by the time
            // CreateCommand runs.
            smHotKeys = new Dictionary<string, KeyGesture>();
            smAlternateHotKeys = new Dictionary<string, KeyGesture>();

            // ShapeBuilder keyboard shortcuts
            smHotKeys.Add("NewGeneral", new KeyGesture(Key.N, ModifierKeys.Control));
            // Entries are keyed by the command name string passed to CreateCommand, not by the
            // field name.
            smHotKeys.Add("OpenProject", new KeyGesture(Key.O, ModifierKeys.Control));
            smHotKeys.Add("SaveProject", new KeyGesture(Key.S, ModifierKeys.Control));
            // Ctrl+S and Ctrl+Shift+S are distinct gestures. The modifier flags combine with
            // bitwise OR.
            smHotKeys.Add("SaveProjectAs", new KeyGesture(Key.S, (ModifierKeys.Control | ModifierKeys.Shift)));

            // Keyed by "Exit", so only a CreateCommand call whose cmdName is exactly "Exit" would
            // receive this gesture.
            smHotKeys.Add("Exit", new KeyGesture(Key.F4, ModifierKeys.Alt));

            smHotKeys.Add("Print", new KeyGesture(Key.P, ModifierKeys.Control));
            smHotKeys.Add("PrintPreview", new KeyGesture(Key.P, (ModifierKeys.Control | ModifierKeys.Shift)));

            smHotKeys.Add("Undo", new KeyGesture(Key.Z, ModifierKeys.Control));
            smHotKeys.Add("Redo", new KeyGesture(Key.Y, ModifierKeys.Control));
            smHotKeys.Add("Copy", new KeyGesture(Key.C, ModifierKeys.Control));
            smHotKeys.Add("Paste", new KeyGesture(Key.V, ModifierKeys.Control));
            // A gesture without modifiers uses ModifierKeys.None.
            smHotKeys.Add("Delete", new KeyGesture(Key.Delete));

            smHotKeys.Add("SelectAll", new KeyGesture(Key.F5));
            smHotKeys.Add("InvertSelection", new KeyGesture(Key.F6));
            smHotKeys.Add("SelectNone", new KeyGesture(Key.F7));
            smHotKeys.Add("SelectNext", new KeyGesture(Key.F8));
            smHotKeys.Add("SnapLeftRight", new KeyGesture(Key.F9));
            // F9 and Ctrl+F9 are different gestures, so the plain and Ctrl forms can belong to two
            // different commands. The same pattern repeats for F10 through F12.
            smHotKeys.Add("SnapTopBottom", new KeyGesture(Key.F9, ModifierKeys.Control));
            smHotKeys.Add("AlignTop", new KeyGesture(Key.F10));
            smHotKeys.Add("AlignBottom", new KeyGesture(Key.F10, ModifierKeys.Control));
            smHotKeys.Add("AlignLeft", new KeyGesture(Key.F11));
            smHotKeys.Add("AlignRight", new KeyGesture(Key.F11, ModifierKeys.Control));
            smHotKeys.Add("AlignVertical", new KeyGesture(Key.F12));
            smHotKeys.Add("AlignHorizontal", new KeyGesture(Key.F12, ModifierKeys.Control));

            smHotKeys.Add("ZoomToFit", new KeyGesture(Key.Home, ModifierKeys.Control));
            // Key.Add and Key.Subtract are the numeric keypad keys, not the main-row plus and
            // minus.
            smHotKeys.Add("ZoomIn", new KeyGesture(Key.Add, ModifierKeys.Control));
            smHotKeys.Add("ZoomOut", new KeyGesture(Key.Subtract, ModifierKeys.Control));

            smHotKeys.Add("DrawAreas", new KeyGesture(Key.A, (ModifierKeys.Alt | ModifierKeys.Control)));
            // Escape alone switches to DrawNothing, and its title reads "Draw Nothing [Esc]" or
            // similar, depending on the culture display text.
            smHotKeys.Add("DrawNothing", new KeyGesture(Key.Escape));
            smHotKeys.Add("Mirror", new KeyGesture(Key.M, (ModifierKeys.Control)));
            smHotKeys.Add("Flip", new KeyGesture(Key.F, (ModifierKeys.Control)));
            smHotKeys.Add("ToggleHole", new KeyGesture(Key.H, (ModifierKeys.Control)));
            smHotKeys.Add("ToggleLock", new KeyGesture(Key.L, (ModifierKeys.Control)));
            smHotKeys.Add("Merge", new KeyGesture(Key.R, (ModifierKeys.Control)));
            smHotKeys.Add("Intersect", new KeyGesture(Key.I, (ModifierKeys.Control)));
            smHotKeys.Add("Split", new KeyGesture(Key.K, (ModifierKeys.Control)));
            // Key.D0 is the top-row zero key. The keypad zero is a different Key value.
            smHotKeys.Add("ZeroCentroid", new KeyGesture(Key.D0, (ModifierKeys.Control)));
            smHotKeys.Add("GenerateArray", new KeyGesture(Key.G, (ModifierKeys.Control)));
            smHotKeys.Add("GeneratePolarArray", new KeyGesture(Key.B, (ModifierKeys.Control)));
            smHotKeys.Add("ExplodeArray", new KeyGesture(Key.E, (ModifierKeys.Control)));
            // RotateShape takes Ctrl+A. SelectAll uses F5, so the two do not share a gesture.
            smHotKeys.Add("RotateShape", new KeyGesture(Key.A, (ModifierKeys.Control)));
            smHotKeys.Add("RotateAboutPoint", new KeyGesture(Key.J, (ModifierKeys.Control)));

            smHotKeys.Add("ShearFlowLocations", new KeyGesture(Key.Q, (ModifierKeys.Control)));
            smHotKeys.Add("AddTextAnnotation", new KeyGesture(Key.T, (ModifierKeys.Control)));

            smHotKeys.Add("ChangeUnits", new KeyGesture(Key.U, (ModifierKeys.Control)));
            // The third argument is the display string. It replaces the generated text in the
            // tooltip title built by CreateCommand.
            smHotKeys.Add("IncreasePrecision", new KeyGesture(Key.OemPeriod, (ModifierKeys.Control), "Ctrl+'.'"));

            // Help
            smHotKeys.Add("Help", new KeyGesture(Key.F1));

            // Unmodified arrow keys select the small moves.
            smHotKeys.Add("MoveLeft", new KeyGesture(Key.Left));
            smHotKeys.Add("MoveRight", new KeyGesture(Key.Right));
            smHotKeys.Add("MoveUp", new KeyGesture(Key.Up));
            smHotKeys.Add("MoveDown", new KeyGesture(Key.Down));
            // Shift plus the same arrow selects the large move in that direction.
            smHotKeys.Add("MoveLeftLarge", new KeyGesture(Key.Left, ModifierKeys.Shift));
            smHotKeys.Add("MoveRightLarge", new KeyGesture(Key.Right, (ModifierKeys.Shift)));
            smHotKeys.Add("MoveUpLarge", new KeyGesture(Key.Up, ModifierKeys.Shift));
            smHotKeys.Add("MoveDownLarge", new KeyGesture(Key.Down, ModifierKeys.Shift));
        }
    }
}
