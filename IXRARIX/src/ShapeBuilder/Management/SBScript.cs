/*
 * Exposes a command set to an interactive C# scripting session built on the Roslyn scripting API.
 * This instance is passed as the script globals, so script text can call its public methods such
 * as Select, AddI or AdvancedAnalysis by name. Evaluate runs each input on top of the previous
 * script state, so variables persist until Clear resets them. Most commands convert their
 * arguments from the current display units to internal units, act through SB.Controller or the
 * IScriptUI, and return a status string instead of throwing. Cancellation is shared through
 * mCancel: Evaluate creates the token source, Quit or OnError cancels it, and commands observe it
 * through CheckCancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Licensing;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;

namespace IXRARIX.ShapeBuilder.Management
{
	public class SBScript : IScript
	{
		/// <summary>
		/// Shared by every instance. It references the executing assembly so scripts can use this
		/// program's types, and it imports namespaces so scripts need no using directives for them.
		/// </summary>
		private static readonly ScriptOptions mOptions = ScriptOptions.Default.AddReferences(Assembly.GetExecutingAssembly()).WithImports("IXRARIX.ShapeBuilder.Management", "System", "System.Linq", "System.IO", "System.Collections.Generic");
		private readonly IScriptUI mUI;
		/// <summary>
		/// Script state that builds up across inputs. Each Evaluate continues from it, so a
		/// variable declared in one input stays visible in later ones. Clear and the constructor
		/// replace it with an empty state.
		/// </summary>
		private ScriptState<object> mScript;
		/// <summary>
		/// Non-null only while Evaluate is running a script. CheckCancel and Quit both do nothing
		/// when it is null.
		/// </summary>
		private CancellationTokenSource mCancel;

		public SBScript(IScriptUI ui)
		{
			mUI = ui;
			// Starts from an empty state so the first Evaluate already has a state to continue
			// from.
			mScript = CleanScript();
		}

		/// <summary>
		/// Input that names an existing file runs that file's contents; any other input runs as
		/// script code. The result is the script's return value as text, or null when the last
		/// statement yields nothing, for example a call to a void command such as UnselectAll.
		/// </summary>
		public async Task<string> Evaluate(string input)
		{
			try
			{
				string text = CheckScriptFile(input);
				mCancel = new CancellationTokenSource();
				// The assignment only happens on success. If compilation or execution throws,
				// mScript keeps its previous state, so earlier variables survive a failed line.
				mScript = await mScript.ContinueWithAsync(text, mOptions, mCancel.Token);
				return mScript?.ReturnValue?.ToString();
			}
			catch (OperationCanceledException ex)
			{
				// Reached when a command's CheckCancel call sees a cancel request from Quit or
				// OnError. The exception message is returned to the console as plain text.
				return ex.Message;
			}
			catch (Exception ex)
			{
				// Compile errors and runtime failures both land here. The message is followed by
				// two lines pointing the user to the Help commands.
				return string.Join(Environment.NewLine, new string[3]
				{
					ex.Message,
					"Type Help() for a command line overview.",
					"Type Help(\"name of command\") to get help with a particular command"
				});
			}
			finally
			{
				// Dropping the source means a Quit issued between evaluations has nothing to
				// cancel. Each later Evaluate starts with a fresh, uncancelled token.
				mCancel = null;
			}
		}

		public void Clear()
		{
			// Discards every variable the user defined, because the new state continues from an
			// empty script.
			mScript = CleanScript();
		}

		public void OnError()
		{
			Quit();
		}

		public void Quit()
		{
			// Cancelling only sets the token. A running script stops at its next command that
			// calls CheckCancel, which includes each one-second poll in Analyze.
			mCancel?.Cancel();
		}

		public void OnChange(IChange change)
		{
		}

		private ScriptState<object> CleanScript()
		{
			// Passing this as the globals object binds bare calls in script text to this
			// instance's public members. .Result blocks until the empty script has finished.
			return CSharpScript.RunAsync("", mOptions, this).Result;
		}

		private static string CheckScriptFile(string line)
		{
			// For example, Select("A") is not an existing path, so it is returned unchanged and
			// run as code.
			if (!File.Exists(line))
			{
				return line;
			}
			return File.ReadAllText(line);
		}

		public string Help()
		{
			LaunchHelp("#ScriptOverview.html");
			return "Launching script help file.";
		}

		public string Help(string commandName)
		{
			// The match is an ordinal, case-sensitive comparison against public instance methods
			// declared on SBScript itself. Help("Select") opens that command's anchor, while
			// Help("select") falls through to the general commands page.
			if (typeof(SBScript).GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).Any((MethodInfo x) => x.Name == commandName))
			{
				LaunchHelp("#Commands.html#" + commandName);
				return "Launching help file for '" + commandName + "'.";
			}
			LaunchHelp("#Commands.html#");
			return "Command '" + commandName + "' not found.  Launching command help file.";
		}

		private static void LaunchHelp(string arg)
		{
			// Starts Explorer.exe with the help address for the product's current major version.
			// The anchor argument is appended to the end of that address.
			new Process
			{
				StartInfo = 
				{
					FileName = "Explorer.exe",
					Arguments = $"https://www.vendor.example/sb/{Product.Information.Major}/index.html" + arg
				}
			}.Start();
		}

		public string SetUnits(string style)
		{
			CheckCancel();
			// The lookup ignores case, but the stored style uses the spelling from
			// Unit.UnitStyleNames. For example, an input in lower case is saved in the list's own
			// casing.
			string text = Unit.UnitStyleNames.FirstOrDefault((string s) => string.Equals(s, style, StringComparison.InvariantCultureIgnoreCase));
			if (text == null)
			{
				return "Unknown unit style. Please use one of the following:" + Environment.NewLine + string.Join(Environment.NewLine, Unit.UnitStyleNames);
			}
			Unit.UnitStyle = text;
			// Called only after a known style has been stored, so the controller is told about the
			// change once the new style is in place.
			SB.Controller.UnitsChange();
			return "Unit style set to " + text;
		}

		public string Select(params string[] names)
		{
			CheckCancel();
			// Every selectable item whose name appears in names is selected, ignoring case. Names
			// that match nothing are silently skipped, as long as at least one name matches.
			BaseData[] targets = (from o in SB.Controller.Project.SelectableItems
				where names.Contains(o.Name, StringComparer.InvariantCultureIgnoreCase)
				select o).ToArray();
			if (!targets.Any())
			{
				return "Could not find the requested items.";
			}
			SB.Controller.ChangeSelection(targets);
			return "Object(s) selected.";
		}

		public void SelectAllShapes()
		{
			CheckCancel();
			SB.Controller.ChangeSelection(SB.Controller.Project.Model.ShapeParts);
		}

		public void UnselectAll()
		{
			CheckCancel();
			SB.Controller.UnselectAll();
		}

		/// <summary>
		/// Delete decides whether to act by comparing Select's exact return text. Changing the
		/// success message in Select would therefore stop Delete from deleting anything.
		/// </summary>
		public void Delete(params string[] names)
		{
			// Nothing is deleted when no name matches.
			if (Select(names) == "Object(s) selected.")
			{
				DeleteSelected();
			}
		}

		public void DeleteSelected()
		{
			CheckCancel();
			SB.Controller.DeleteSelected();
		}

		public string ZoomExtents()
		{
			CheckCancel();
			mUI.ZoomExtents();
			return "Zoomed";
		}

		/// <summary>
		/// Print joins names with commas on one line. List joins them one per line.
		/// </summary>
		public string Print(IEnumerable<string> names)
		{
			return string.Join(", ", names);
		}

		public string List(IEnumerable<string> names)
		{
			return string.Join(Environment.NewLine, names);
		}

		public void SaveAs(string path)
		{
			CheckCancel();
			SB.Controller.SaveProjectAs(path);
		}

		public List<string> Shapes()
		{
			// This call resolves to the private static List overload, which returns the shape part
			// names in model order as a list rather than as joined text.
			return List(SB.Controller.Project.Model.ShapeParts);
		}

		public string AddDatabaseShape(string name)
		{
			CheckCancel();
			// An unknown name returns a "Could not find" message. A found database shape is
			// wrapped in a Return so it goes through the same AddSection path as the parametric
			// shapes.
			DB_Base dB_Base = ShapeDatabase.DB.FindShape(name);
			if (dB_Base == null)
			{
				return CouldntFind(name);
			}
			return AddSection(new Return<ISection>(dB_Base));
		}

		/// <summary>
		/// Every parametric Add command takes its lengths in the current small length unit.
		/// AddParametric converts each one and calls the shape's TryConstruct, and AddSection turns
		/// any construction error into the returned message.
		/// </summary>
		public string AddAngle(double verticalLeg, double horizontalLeg, double thickness)
		{
			return AddParametric(AngleShape.TryConstruct, verticalLeg, horizontalLeg, thickness);
		}

		public string AddBentAngleLips(double verticalLeg, double horizontalLeg, double thickness, double insideRadius, double lip)
		{
			return AddParametric(BentAngleLipsShape.TryConstruct, verticalLeg, horizontalLeg, thickness, insideRadius, lip);
		}

		public string AddBentAngle(double verticalLeg, double horizontalLeg, double thickness, double insideRadius)
		{
			return AddParametric(BentAngleShape.TryConstruct, verticalLeg, horizontalLeg, thickness, insideRadius);
		}

		public string AddBentChannelLips(double depth, double width, double thickness, double insideRadius, double lip)
		{
			return AddParametric(BentChannelLipsShape.TryConstruct, depth, width, thickness, insideRadius, lip);
		}

		public string AddBentChannel(double depth, double width, double thickness, double insideRadius)
		{
			return AddParametric(BentChannelShape.TryConstruct, depth, width, thickness, insideRadius);
		}

		public string AddBentHat(double depth, double width, double opening, double thickness, double radius)
		{
			return AddParametric(BentHatShape.TryConstruct, depth, width, opening, thickness, radius);
		}

		public string AddBentZee(double depth, double width, double thickness, double radius)
		{
			return AddParametric(BentZeeShape.TryConstruct, depth, width, thickness, radius);
		}

		public string AddChannel(double depth, double width, double tf, double tw)
		{
			return AddParametric(ChannelShape.TryConstruct, depth, width, tf, tw);
		}

		public string AddCircle(double diameter)
		{
			return AddParametric(CircleShape.TryConstruct, diameter);
		}

		public string AddDoubleAngle(double depth, double totalWidth, double thickness, double spacing)
		{
			return AddParametric(DoubleAngleShape.TryConstruct, depth, totalWidth, thickness, spacing);
		}

		public string AddFillet(double radius)
		{
			return AddParametric(FilletShape.TryConstruct, radius);
		}

		public string AddHat(double depth, double width, double lip, double thickness)
		{
			return AddParametric(HatShape.TryConstruct, depth, width, lip, thickness);
		}

		public string AddI(double depth, double width, double tf, double tw)
		{
			return AddParametric(IShape.TryConstruct, depth, width, tf, tw);
		}

		public string AddIsoscelesTriangle(double depth, double width)
		{
			return AddParametric(IsoscelesTriangleShape.TryConstruct, depth, width);
		}

		public string AddPipeSection(double radius, double thickness, double alpha)
		{
			// Alpha is an angle, so it is converted with the angle unit. This is why this shape is
			// built inline instead of through AddParametric, which converts every argument as a
			// length.
			return AddSection(PipeSectionShape.TryConstruct(CL(radius), CL(thickness), Conv(ETUnit.ANGLE_UNIT, alpha)));
		}

		public string AddPipe(double outsideDiameter, double insideDiameter)
		{
			return AddParametric(PipeShape.TryConstruct, outsideDiameter, insideDiameter);
		}

		public string AddQuarterCircle(double radius)
		{
			return AddParametric(QuarterCircleShape.TryConstruct, radius);
		}

		public string AddRectangle(double depth, double width)
		{
			return AddParametric(RectangleShape.TryConstruct, depth, width);
		}

		public string AddRectangularTube(double depth, double width, double thickness)
		{
			return AddParametric(RectangularTubeShape.TryConstruct, depth, width, thickness);
		}

		public string AddRegularPolygon(int numberSides, double sideLength)
		{
			// The side count is passed through unconverted; only the side length is a length.
			return AddSection(RegularPolygonShape.TryConstruct(numberSides, CL(sideLength)));
		}

		public string AddRightTriangle(double depth, double width)
		{
			return AddParametric(RightTriangleShape.TryConstruct, depth, width);
		}

		public string AddRolledAngle(double depth, double width, double thickness, double centerFillet, double edgeFillet)
		{
			return AddParametric(RolledAngleShape.TryConstruct, depth, width, thickness, centerFillet, edgeFillet);
		}

		public string AddRolledChannel(double depth, double width, double tw, double tf1, double tf2, double centerFillet, double edgeFillet)
		{
			return AddParametric(RolledChannelShape.TryConstruct, depth, width, tw, tf1, tf2, centerFillet, edgeFillet);
		}

		public string AddRolledDoubleAngle(double depth, double width, double thickness, double centerFillet, double edgeFillet, double spacing)
		{
			return AddParametric(RolledDoubleAngleShape.TryConstruct, depth, width, thickness, centerFillet, edgeFillet, spacing);
		}

		public string AddRolledI(double depth, double width, double web, double flangeCenter, double flangeEdge, double centerFilletRadius, double edgeFilletRadius)
		{
			return AddParametric(RolledIShape.TryConstruct, depth, width, web, flangeCenter, flangeEdge, centerFilletRadius, edgeFilletRadius);
		}

		public string AddRolledRectangle(double depth, double width, double radius)
		{
			return AddParametric(RolledRectangleShape.TryConstruct, depth, width, radius);
		}

		public string AddRolledTee(double depth, double width, double topWebThickness, double bottomWebThickness, double flangeCenterThickness, double flangeEdgeThickness, double centerFillet, double flangeFillet, double webFillet)
		{
			// Nine length arguments is more than the largest AddParametric overload, which takes
			// seven, so each value is converted inline with CL.
			return AddSection(RolledTeeShape.TryConstruct(CL(depth), CL(width), CL(topWebThickness), CL(bottomWebThickness), CL(flangeCenterThickness), CL(flangeEdgeThickness), CL(centerFillet), CL(flangeFillet), CL(webFillet)));
		}

		public string AddRolledTube(double depth, double width, double thickness, double insideFillet, double outsideFillet)
		{
			return AddParametric(RolledTubeShape.TryConstruct, depth, width, thickness, insideFillet, outsideFillet);
		}

		public string AddRolledZee(double depth, double width, double tf, double tw, double edgeFillet, double centerFillet)
		{
			return AddParametric(RolledZeeShape.TryConstruct, depth, width, tf, tw, edgeFillet, centerFillet);
		}

		public string AddSpandrel(double depth, double width, double stemThickness, double flangeThickness)
		{
			return AddParametric(SpandrelShape.TryConstruct, depth, width, stemThickness, flangeThickness);
		}

		public string AddTaperedTee(double depth, double width, double tf, double twt, double twb)
		{
			return AddParametric(TaperedTeeShape.TryConstruct, depth, width, tf, twt, twb);
		}

		public string AddTee(double depth, double width, double tf, double tw)
		{
			return AddParametric(TeeShape.TryConstruct, depth, width, tf, tw);
		}

		public string AddTrapezoid(double depth, double baseWidth, double leftOffset, double rightOffset)
		{
			return AddParametric(TrapezoidShape.TryConstruct, depth, baseWidth, leftOffset, rightOffset);
		}

		public string AddZee(double depth, double width, double tf, double tw)
		{
			return AddParametric(ZeeShape.TryConstruct, depth, width, tf, tw);
		}

		public string AddBentZeeLips(double depth, double width, double thickness, double radius, double lip, double lipAngle)
		{
			// The last argument is an angle and is converted with the angle unit rather than as a
			// length.
			return AddSection(BentZeeLipsShape.TryConstruct(CL(depth), CL(width), CL(thickness), CL(radius), CL(lip), Conv(ETUnit.ANGLE_UNIT, lipAngle)));
		}

		public string AddBentEaveStrut(double depth, double topWidth, double bottomWidth, double thickness, double insideRadius, double lip, double topFlangeAngle, double bottomFlangeAngle, bool lipParallelToWeb)
		{
			// Both flange angles use the angle unit, and the flag is passed through as given.
			return AddSection(BentEaveStrutShape.TryConstruct(CL(depth), CL(topWidth), CL(bottomWidth), CL(thickness), CL(insideRadius), CL(lip), Conv(ETUnit.ANGLE_UNIT, topFlangeAngle), Conv(ETUnit.ANGLE_UNIT, bottomFlangeAngle), lipParallelToWeb));
		}

		/// <summary>
		/// One overload exists for each arity from one to seven lengths. Each applies CL to every
		/// argument before calling the factory, and T is inferred from the factory's Return type.
		/// </summary>
		private string AddParametric<T>(Func<double, Return<T>> factory, double a) where T : ISection
		{
			return AddSection(factory(CL(a)));
		}

		private string AddParametric<T>(Func<double, double, Return<T>> factory, double a, double b) where T : ISection
		{
			return AddSection(factory(CL(a), CL(b)));
		}

		private string AddParametric<T>(Func<double, double, double, Return<T>> factory, double a, double b, double c) where T : ISection
		{
			return AddSection(factory(CL(a), CL(b), CL(c)));
		}

		private string AddParametric<T>(Func<double, double, double, double, Return<T>> factory, double a, double b, double c, double d) where T : ISection
		{
			return AddSection(factory(CL(a), CL(b), CL(c), CL(d)));
		}

		private string AddParametric<T>(Func<double, double, double, double, double, Return<T>> factory, double a, double b, double c, double d, double e) where T : ISection
		{
			return AddSection(factory(CL(a), CL(b), CL(c), CL(d), CL(e)));
		}

		private string AddParametric<T>(Func<double, double, double, double, double, double, Return<T>> factory, double a, double b, double c, double d, double e, double f) where T : ISection
		{
			return AddSection(factory(CL(a), CL(b), CL(c), CL(d), CL(e), CL(f)));
		}

		private string AddParametric<T>(Func<double, double, double, double, double, double, double, Return<T>> factory, double a, double b, double c, double d, double e, double f, double g) where T : ISection
		{
			return AddSection(factory(CL(a), CL(b), CL(c), CL(d), CL(e), CL(f), CL(g)));
		}

		/// <summary>
		/// Coordinates are given in the current small length unit. Too few points is checked before
		/// the count mismatch, so x with 2 values and y with 5 reports too few points. Zip pairs
		/// the coordinates by index.
		/// </summary>
		public string AddShape(List<double> x, List<double> y)
		{
			CheckCancel();
			if (x.Count < 3 || y.Count < 3)
			{
				return "Please specify at least three points.";
			}
			if (x.Count != y.Count)
			{
				return "Need the same number of x and y coordinates.";
			}
			if (!SB.Controller.AddShape(x.Zip(y, (double xx, double yy) => new Point3D(CL(xx), CL(yy)))))
			{
				return "Failed to add shape.";
			}
			// On success, the name returned is that of the last entry in ShapeParts after the add.
			return SB.Controller.Project.Model.ShapeParts.Last().Name;
		}

		/// <summary>
		/// A Return carries either an Error text or an Item. An error is returned unchanged, and
		/// nothing is added to the model.
		/// </summary>
		private string AddSection<T>(Return<T> s) where T : ISection
		{
			CheckCancel();
			if (s.Error != null)
			{
				return s.Error;
			}
			if (!SB.Controller.AddShape(s.Item))
			{
				return "Failed to add shape.";
			}
			return SB.Controller.Project.Model.ShapeParts.Last().Name;
		}

		public string ZeroCentroid()
		{
			CheckCancel();
			if (!SB.Controller.ZeroCentroid())
			{
				return "Move failed.";
			}
			return "Zeroed";
		}

		public string MoveBy(string shape, double dx, double dy)
		{
			// Find performs the cancel check for this command. Offsets are relative and are given
			// in the current small length unit.
			StructuralSectionPart structuralSectionPart = Find(shape);
			if (structuralSectionPart == null)
			{
				return CouldntFind(shape);
			}
			if (!SB.Controller.MoveShape(structuralSectionPart, CL(dx), CL(dy)))
			{
				return "Move failed";
			}
			return "Moved";
		}

		public string MoveTo(string shape, double x, double y)
		{
			StructuralSectionPart structuralSectionPart = Find(shape);
			if (structuralSectionPart == null)
			{
				return CouldntFind(shape);
			}
			// The controller only moves by offsets, so the absolute target is turned into one. For
			// example, Location.X = 2 and CL(x) = 5 give dx = 3.
			double dx = CL(x) - structuralSectionPart.Location.X;
			double dy = CL(y) - structuralSectionPart.Location.Y;
			if (!SB.Controller.MoveShape(structuralSectionPart, dx, dy))
			{
				return "Move failed";
			}
			return "Moved";
		}

		public string RotateBy(string shape, double angle)
		{
			// RotateBy adds the converted angle to the part's current rotation. RotateTo below
			// ignores the current rotation and sets the angle outright.
			return Rotate(shape, (double a) => a + Conv(ETUnit.ANGLE_UNIT, angle));
		}

		public string RotateTo(string shape, double angle)
		{
			return Rotate(shape, (double a) => Conv(ETUnit.ANGLE_UNIT, angle));
		}

		private string Rotate(string shape, Func<double, double> getAngle)
		{
			StructuralSectionPart structuralSectionPart = Find(shape);
			if (structuralSectionPart == null)
			{
				return CouldntFind(shape);
			}
			// The found part is left unchanged. A clone carrying the new angle is submitted
			// together with the original as a modification pair.
			StructuralSectionPart item = structuralSectionPart.Clone();
			item.RotationAngle = getAngle(structuralSectionPart.RotationAngle);
			if (!SB.Controller.ModifyShapes(ModificationSet.Create(structuralSectionPart, item)))
			{
				return "Rotate failed";
			}
			return "Rotated";
		}

		public string RotateToHorizontal()
		{
			CheckCancel();
			if (!SB.Controller.RotateToHorizontal())
			{
				return "Rotate failed";
			}
			return "Rotated";
		}

		public string RotateToVertical()
		{
			CheckCancel();
			if (!SB.Controller.RotateToVertical())
			{
				return "Rotate failed";
			}
			return "Rotated";
		}

		public string SetMaterial(string shape, string material)
		{
			// The shape is looked up before the material, so when both names are wrong the message
			// names the shape.
			StructuralSectionPart structuralSectionPart = Find(shape);
			if (structuralSectionPart == null)
			{
				return CouldntFind(shape);
			}
			Material material2 = MaterialDatabase.DB.FindMaterial(material);
			if (material2 == null)
			{
				return CouldntFind(material);
			}
			StructuralSectionPart item = structuralSectionPart.Clone();
			item.Material = material2;
			if (!SB.Controller.ModifyShapes(ModificationSet.Create(structuralSectionPart, item)))
			{
				return "Modify failed";
			}
			return "Modified";
		}

		public string SetBaseMaterial(string material)
		{
			CheckCancel();
			Material material2 = MaterialDatabase.DB.FindMaterial(material);
			if (material2 == null)
			{
				return CouldntFind(material);
			}
			if (!SB.Controller.ChangeBaseMaterial(material2))
			{
				return "Modify failed";
			}
			return "Modified";
		}

		public string ToggleHole(string shape)
		{
			CheckCancel();
			StructuralSectionPart structuralSectionPart = Find(shape);
			if (structuralSectionPart == null)
			{
				return CouldntFind(shape);
			}
			StructuralSectionPart item = structuralSectionPart.Clone();
			// Flips the flag on the clone, so calling this twice restores the part's original hole
			// state.
			item.IsAHole = !structuralSectionPart.IsAHole;
			if (!SB.Controller.ModifyShapes(ModificationSet.Create(structuralSectionPart, item)))
			{
				return "Modify failed";
			}
			return "Modified";
		}

		/// <summary>
		/// Returns the first part whose name matches ignoring case, or null when none matches. Its
		/// CheckCancel call is the only cancel check for MoveBy, MoveTo, Rotate and SetMaterial.
		/// </summary>
		private StructuralSectionPart Find(string shape)
		{
			CheckCancel();
			return SB.Controller.Project.Model.ShapeParts.FirstOrDefault((StructuralSectionPart p) => SameName(p, shape));
		}

		/// <summary>
		/// Requires exactly one selected dimension target on a generic part's boundary, with no
		/// mirroring, no array repetition and a zero rotation. The new point is given in the
		/// current small length unit as an absolute position.
		/// </summary>
		public string MovePointTo(double x, double y)
		{
			CheckCancel();
			List<DimensionTarget> list = SB.Controller.Project.AllProjectDimensionTargets.Where((DimensionTarget t) => t.IsSelected).ToList();
			if (list.Count != 1)
			{
				return "Please select one point.";
			}
			ImportedStructuralSectionPart importedStructuralSectionPart = list[0].TargetResolver as ImportedStructuralSectionPart;
			if (importedStructuralSectionPart == null)
			{
				return "Selected target must be part of a Generic Section Part's boundary.";
			}
			if (importedStructuralSectionPart.IsMirrored)
			{
				return "Turn off mirror before modifying the boundary.";
			}
			if (importedStructuralSectionPart.Count1 > 1 || importedStructuralSectionPart.Count2 > 1)
			{
				return "Turn off array before modifying the boundary.";
			}
			if (!importedStructuralSectionPart.RotationAngle.IsZero())
			{
				return "Set rotation angle to zero before modifying the boundary.";
			}
			// Boundary points are stored relative to the part's Location, so the target's location
			// is made relative before it is compared.
			Point3D currentLocation = list[0]?.CurrentLocation.WithSubtract(importedStructuralSectionPart.Location);
			if (currentLocation == null)
			{
				return "Selected target's current location is undefined.";
			}
			// Ensures the selected point is actually one of this part's boundary points before
			// anything is replaced.
			if (!importedStructuralSectionPart.BoundaryDefinition.AnyAt(currentLocation))
			{
				return "Selected target must be part of a Generic Section Part's boundary.";
			}
			// Every boundary point within DoubleUtility.Tolerance of the selected one is replaced
			// by the new, relative position; all other points are kept. A null result means the
			// edited outline does not form a valid polygon.
			Polygon3D polygon3D = Polygon3D.TryConstructPolygon3D(from p in importedStructuralSectionPart.BoundaryDefinition
				select (!p.IsClose(currentLocation, DoubleUtility.Tolerance)) ? p : new Point3D(CL(x), CL(y)).WithSubtract(importedStructuralSectionPart.Location));
			if (polygon3D == null)
			{
				return "Boundary is invalid with the new point location.";
			}
			// Recentres the outline without moving it in the model. For example, if the new
			// centroid is (1, 0) relative to a Location of (10, 5), the points shift by (−1, 0)
			// and the Location becomes (11, 5).
			ImmutablePoint3D immutablePoint3D = polygon3D.Centroid.ToImmutable();
			polygon3D.MoveCentroidTo(Point3D.Origin);
			// The copy constructor makes a separate part that receives the new boundary, and the
			// unchanged original is passed alongside it to ModifyShapes.
			ImportedStructuralSectionPart importedStructuralSectionPart2 = new ImportedStructuralSectionPart(importedStructuralSectionPart);
			importedStructuralSectionPart2.SetBoundary(polygon3D);
			importedStructuralSectionPart2.Location = importedStructuralSectionPart2.Location.WithAdd(immutablePoint3D);
			if (!SB.Controller.ModifyShapes(ModificationSet.Create(importedStructuralSectionPart, importedStructuralSectionPart2)))
			{
				return "Modify failed";
			}
			return "Boundary modified";
		}

		public string ImportCAD(string path)
		{
			// This overload uses the default options as they stand and does no material lookup.
			// The other overloads use the default multiplier and arc divisions with the named
			// material.
			return mUI.ImportDXF(path, CadImportOptions.Default);
		}

		public string ImportCAD(string path, string material)
		{
			return ImportCAD(path, material, null);
		}

		public string ImportCAD(string path, string material, string layer)
		{
			return ImportCAD(path, CadImportOptions.Default.CadMultiplier, CadImportOptions.Default.ArcDivisions, material, layer);
		}

		public string ImportCAD(string path, double multiplier, int arcDivisions, string material, string layer)
		{
			CheckCancel();
			Material material2 = MaterialDatabase.DB.FindMaterial(material);
			if (material2 == null)
			{
				return CouldntFind(material);
			}
			// Scripted imports always pass importAsAHole as true. IsValid returns null when the
			// options are acceptable and an error message otherwise.
			CadImportOptions cadImportOptions = new CadImportOptions(multiplier, arcDivisions, importAsAHole: true, material2);
			string text = cadImportOptions.IsValid();
			if (text != null)
			{
				return text;
			}
			return mUI.ImportDXF(path, cadImportOptions, layer);
		}

		public List<string> GetCADFiles(string folder)
		{
			CheckCancel();
			// Searches the folder and all its subfolders. All matches for the first pattern come
			// before those for the second.
			return MoreLinq.Enumerate("*.DXF", "*.DWG").SelectMany((string x) => Directory.GetFiles(folder, x, SearchOption.AllDirectories))
				.ToList();
		}

		public void GenerateDimensions()
		{
			CheckCancel();
			mUI.GenerateDimensions();
		}

		public string PickMaterial()
		{
			return mUI.PickMaterial();
		}

		public string PickDatabaseSection()
		{
			return mUI.PickDatabaseSection();
		}

		/// <summary>
		/// Forces are converted with the force unit and moments with the moment unit. The four
		/// fixed coordinate systems pass zero for the custom location and angle.
		/// </summary>
		public string ApplyCentroidLoad(double p, double va, double vb, double ma, double mb, double t)
		{
			return ApplyLoad(ShapeLoadCoordinates.CentroidalAxes, p, va, vb, ma, mb, t);
		}

		public string ApplyShearCenterLoad(double p, double va, double vb, double ma, double mb, double t)
		{
			return ApplyLoad(ShapeLoadCoordinates.ShearCenter, p, va, vb, ma, mb, t);
		}

		public string ApplyPrincipalLoad(double p, double va, double vb, double ma, double mb, double t)
		{
			return ApplyLoad(ShapeLoadCoordinates.PrincipalAxes, p, va, vb, ma, mb, t);
		}

		public string ApplyGlobalLoad(double p, double va, double vb, double ma, double mb, double t)
		{
			return ApplyLoad(ShapeLoadCoordinates.GlobalAxes, p, va, vb, ma, mb, t);
		}

		public string ApplyCustomLoad(double p, double va, double vb, double ma, double mb, double t, double x, double y, double angle)
		{
			return ApplyLoad(ShapeLoadCoordinates.Other, p, va, vb, ma, mb, t, x, y, angle);
		}

		private string ApplyLoad(ShapeLoadCoordinates system, double p, double va, double vb, double ma, double mb, double t)
		{
			return ApplyLoad(system, p, va, vb, ma, mb, t, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Copies the current project load and overwrites every component, so each call replaces
		/// all values rather than adding to them. The old and new loads are passed together to
		/// ModifyAdvLoad.
		/// </summary>
		private string ApplyLoad(ShapeLoadCoordinates system, double p, double va, double vb, double ma, double mb, double t, double x, double y, double alpha)
		{
			CheckCancel();
			Load load = SB.Controller.Project.Load;
			Load load2 = new Load(load);
			load2.CoordinateSystem = system;
			load2.P = Conv(ETUnit.FORCE_UNIT, p);
			load2.Va = Conv(ETUnit.FORCE_UNIT, va);
			load2.Vb = Conv(ETUnit.FORCE_UNIT, vb);
			load2.Ma = Conv(ETUnit.MOMENT_UNIT, ma);
			load2.Mb = Conv(ETUnit.MOMENT_UNIT, mb);
			load2.T = Conv(ETUnit.MOMENT_UNIT, t);
			load2.OtherLocationX = Conv(ETUnit.LENGTH_SMALL_UNIT, x);
			load2.OtherLocationY = Conv(ETUnit.LENGTH_SMALL_UNIT, y);
			load2.OtherAngle = Conv(ETUnit.ANGLE_UNIT, alpha);
			if (!SB.Controller.ModifyAdvLoad(load, load2))
			{
				return "Apply load failed";
			}
			return "Load applied";
		}

		public Task<string> SimpleAnalysis()
		{
			return Analyze(() => SB.Controller.Project.SimplePropsInfo, () => SB.Controller.Project.SimpleSectionProperties);
		}

		public Task<string> AdvancedAnalysis()
		{
			return Analyze(() => SB.Controller.Project.AdvancedInfo, () => SB.Controller.Project.AdvSectionProperties);
		}

		/// <summary>
		/// Polls once a second, with no upper limit, until the info object appears. Then it reports
		/// failure if no result object exists. The CheckCancel call on each pass lets Quit end the
		/// wait.
		/// </summary>
		private async Task<string> Analyze(Func<TaskInfo> getInfo, Func<object> getResult)
		{
			while (true)
			{
				CheckCancel();
				if (getInfo() != null)
				{
					return (getResult() == null) ? "Analysis Failed" : "Analysis Finished";
				}
				await Task.Delay(1000);
			}
		}

		public string SetMesh(double ratio)
		{
			CheckCancel();
			// The ratio is passed through without any unit conversion.
			if (!SB.Controller.SetMeshRefinement(ratio))
			{
				return "Setting mesh size failed.";
			}
			return "Mesh size set";
		}

		public void SetNormalElastic()
		{
			CheckCancel();
			SB.Controller.ModifyNormalStressMethod(compress: false);
		}

		public void SetNormalPlastic()
		{
			CheckCancel();
			// Relies on the default value of the method's compress parameter, while
			// SetNormalElastic passes false explicitly.
			SB.Controller.ModifyNormalStressMethod();
		}

		public double GetSectionProperty(string name)
		{
			CheckCancel();
			// Sources are tried in order: simple properties, then advanced properties, then the
			// base material's E or Fy. The first non-null value wins, and NaN means the name was
			// found nowhere. Names are matched exactly against display names.
			return FindProp(SB.Controller.Project.SimpleSectionProperties, name) ?? FindProp(SB.Controller.Project.AdvSectionProperties, name) ?? FindMaterialProp(SB.Controller.Project.Model.BaseMaterial, name) ?? double.NaN;
		}

		public double GetPartProperty(string part, string property)
		{
			CheckCancel();
			// The part name is compared exactly, including case, unlike Find. NaN results when no
			// simple properties have been computed yet.
			PartProperties item = SB.Controller.Project.SimpleSectionProperties?.Parts?.FirstOrDefault((PartProperties p) => p.Name == part);
			if (item == null)
			{
				return double.NaN;
			}
			// Only the property-table lookup maps IX and IY to Ix and Iy; the material lookup
			// receives the name as the user typed it.
			return FindProp(item.Properties, GetPropName(property)) ?? FindMaterialProp(item.Material, property) ?? double.NaN;
		}

		private static double? FindProp(object result, string name)
		{
			if (result == null)
			{
				return null;
			}
			// Chooses the simple or advanced column set from the result's type. The lookup yields
			// null when no column has that display name or when its value is not a double, which
			// includes a double? holding no value.
			if (!(TableProperties(result is SimpleProperties).FirstOrDefault((PropertyInfo p) => DisplayName(p) == name)?.GetValue(result) is double))
			{
				return null;
			}
			// Converts the raw internal value to the current unit, using the ETUnit attached to
			// the matched property.
			return Unit.ConvertToCurrent((double)(TableProperties(result is SimpleProperties).FirstOrDefault((PropertyInfo p) => DisplayName(p) == name)?.GetValue(result)), TableProperties(result is SimpleProperties).FirstOrDefault((PropertyInfo p) => DisplayName(p) == name).GetETUnit());
		}

		private static double? FindMaterialProp(IMeshMaterial mat, string name)
		{
			// E must match exactly. fy matches in any case, but only for materials that implement
			// IYield, and in that case it returns their FyMin.
			if (name == "E")
			{
				return Unit.ConvertToCurrent(mat.E, ETUnit.STRESS_UNIT);
			}
			if (name?.ToLowerInvariant() == "fy" && mat is IYield)
			{
				return Unit.ConvertToCurrent(((IYield)mat).FyMin, ETUnit.STRESS_UNIT);
			}
			return null;
		}

		public int Nodes()
		{
			CheckCancel();
			// Returns 0 when no mesh exists yet.
			return SB.Controller.Project.Mesh?.Nodes.Count ?? 0;
		}

		public int Elements()
		{
			CheckCancel();
			return SB.Controller.Project.Mesh?.Elements.Count ?? 0;
		}

		public double NormalStress(bool max)
		{
			CheckCancel();
			// Picks the maximum or minimum and converts it to the current stress unit. A result of
			// 0.0 also appears when no normal stresses are available.
			return SB.Controller.Project.NormalStresses?.Map((MeshResult streses) => max ? streses.Max : streses.Min).Map((double s) => Unit.ConvertToCurrent(s, ETUnit.STRESS_UNIT)) ?? 0.0;
		}

		public double StVenantXZ(bool max)
		{
			return MeshResult(AdvResult.StVenantTauXZ, max);
		}

		public double StVenantYZ(bool max)
		{
			return MeshResult(AdvResult.StVenantTauYZ, max);
		}

		public double WarpingFunction(bool max)
		{
			return MeshResult(AdvResult.WarpingFunction, max);
		}

		public double FlexuralShearXZ(bool max)
		{
			return MeshResult(AdvResult.FlexuralShearStressXZ, max);
		}

		public double FlexuralShearYZ(bool max)
		{
			return MeshResult(AdvResult.FlexuralShearStressYZ, max);
		}

		public double CombinedShearXZ(bool max)
		{
			return MeshResult(AdvResult.TotalCombinedShearStressXZ, max);
		}

		public double CombinedShearYZ(bool max)
		{
			return MeshResult(AdvResult.TotalCombinedShearStressYZ, max);
		}

		public double ResultantShear(bool max)
		{
			return MeshResult(AdvResult.ResultantShearStress, max);
		}

		/// <summary>
		/// Unlike NormalStress, the value is returned without unit conversion. It is 0.0 when no
		/// mesh results exist.
		/// </summary>
		private double MeshResult(AdvResult r, bool max)
		{
			CheckCancel();
			return SB.Controller.Project.MeshResults?.Map((ShapeMeshResults mr) => max ? mr[r].Max : mr[r].Min) ?? 0.0;
		}

		public string PrintResults()
		{
			CheckCancel();
			return mUI.QuickResults();
		}

		public void ExportResults()
		{
			CheckCancel();
			mUI.ExportResults(null);
		}

		public void ExportResults(string path)
		{
			CheckCancel();
			mUI.ExportResults(path);
		}

		public void AddBasicReport()
		{
			CheckCancel();
			mUI.AddBasicReport();
		}

		public string AddTable(string title)
		{
			CheckCancel();
			// Titles are matched ignoring case among the tables the report can include.
			IReportTable table = SB.Controller.ActiveTextReport.AvailableTables.FirstOrDefault((IReportTable t) => string.Equals(t.Title, title, StringComparison.InvariantCultureIgnoreCase));
			if (table == null)
			{
				return CouldntFind(title);
			}
			// Any copy of this table already in the report is removed first, so the table is then
			// added again.
			IReportTable reportTable = SB.Controller.ActiveTextReport.IncludedTables.FirstOrDefault((IReportTable t) => t.Title == table.Title);
			if (reportTable != null)
			{
				SB.Controller.ActiveReportRemoveTable(reportTable);
			}
			if (SB.Controller.ActiveReportAddTable(table))
			{
				return title + " added to report.";
			}
			return "Failed to add " + title + " to report.";
		}

		public string ExportReport(string path)
		{
			CheckCancel();
			return mUI.ExportReport(path);
		}

		/// <summary>
		/// A header row is written only when the file does not yet exist. Each call then appends
		/// one row: the current file name, the simple results, and the advanced results only when
		/// simple results exist. Any I/O failure is returned as text rather than thrown.
		/// </summary>
		public string AppendResults(string path)
		{
			CheckCancel();
			try
			{
				if (!File.Exists(path))
				{
					File.WriteAllText(path, "Shape\t" + ResultsHeader(simple: true) + "\t" + ResultsHeader(simple: false));
				}
				// The name column is written before the check below, so a row holding only the
				// name remains when no simple properties are available.
				AppendText("\n" + SB.Controller.CurrentFileName + "\t");
				if (SB.Controller.Project.SimpleSectionProperties != null)
				{
					AppendText(Results(SB.Controller.Project.SimpleSectionProperties) + "\t");
					if (SB.Controller.Project.AdvSectionProperties != null)
					{
						AppendText(Results(SB.Controller.Project.AdvSectionProperties));
					}
					return "Section properties written.";
				}
				return "No section properties available.";
			}
			catch (Exception ex)
			{
				return "Failed to write section properties: " + ex.Message;
			}
			void AppendText(string text)
			{
				File.AppendAllText(path, text);
			}
		}

		/// <summary>
		/// Selects the browsable double and nullable double properties; advanced columns are
		/// further limited to those passing UniqueAdvProp. The header and the data rows both use
		/// this list, which keeps their columns aligned.
		/// </summary>
		private static IEnumerable<PropertyInfo> TableProperties(bool simple)
		{
			return (from prop in (simple ? typeof(SimpleProperties) : typeof(AdvancedShapeProperties)).BrowsableProperties()
				where prop.PropertyType == typeof(double) || prop.PropertyType == typeof(double?)
				where simple || prop.UniqueAdvProp()
				select prop).ToList();
		}

		/// <summary>
		/// Case-sensitive: IX becomes Ix and IY becomes Iy, while any other name, including ix, is
		/// returned unchanged.
		/// </summary>
		internal static string GetPropName(string p)
		{
			if (!(p == "IX"))
			{
				if (p == "IY")
				{
					return "Iy";
				}
				return p;
			}
			return "Ix";
		}

		private static string DisplayName(PropertyInfo info)
		{
			// Beta1 is always shown as B1. Every other property uses its display name.
			if (!(info.Name == "Beta1"))
			{
				return info.PropertyDisplayName();
			}
			return "B1";
		}

		/// <summary>
		/// Builds tab-separated column titles of the form name (unit). For example, A with unit mm
		/// becomes "A (mm)", and the brackets are left out when the unit text is blank.
		/// </summary>
		internal static string ResultsHeader(bool simple)
		{
			return Results(TableProperties(simple).Select(delegate(PropertyInfo prop)
			{
				string name = DisplayName(prop);
				ETUnit eTUnit = prop.GetETUnit();
				return FileName(name, Unit.showUnit(eTUnit));
			}));
		}

		internal static string FileName(string name, string unit)
		{
			if (!string.IsNullOrWhiteSpace(unit))
			{
				return name + " (" + unit + ")";
			}
			return name;
		}

		internal static string Results(object result)
		{
			// Produces the values in the same column order as ResultsHeader, with each value
			// formatted by DisplayValue.
			return Results(TableProperties(result is SimpleProperties).Select((PropertyInfo prop) => prop.DisplayValue(result)));
		}

		internal static string Results(IEnumerable<string> values)
		{
			return string.Join("\t", values);
		}

		private static double CL(double l)
		{
			// Converts a length from the current small length unit to internal units. Every length
			// argument in this class passes through here.
			return Conv(ETUnit.LENGTH_SMALL_UNIT, l);
		}

		private static double Conv(ETUnit u, double a)
		{
			return Unit.ToInternal(u, a);
		}

		private static string CouldntFind(string name)
		{
			return "Could not find " + name + ".";
		}

		private void CheckCancel()
		{
			// Throws OperationCanceledException after Quit or OnError during an evaluation, which
			// Evaluate turns into a message. It does nothing when no evaluation is running.
			mCancel?.Token.ThrowIfCancellationRequested();
		}

		private static List<string> List(IReadOnlyList<BaseData> items)
		{
			return (from x in items
				select x.Name).ToList();
		}

		private static bool SameName(BaseData a, string b)
		{
			// Uses an invariant-culture, case-insensitive comparison, so "Shape1" and "SHAPE1"
			// name the same part.
			return string.Equals(a.Name, b, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
