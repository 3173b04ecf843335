using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;

using IXRARIX.Core;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Engineering.MeshResults;

using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;
using IXRARIX.Data.Management;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Data.Shapes.Database;

using IXRARIX.FEA.ShapeAnalysis;

using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Loads;

namespace IXRARIX.ShapeBuilder.Management
{
    /// <summary>
    /// Scripting console object. The instance is passed as the globals object of every script run,
    /// so each public instance method here is callable by name from typed or loaded script text,
    /// and Help(name) looks commands up by those same method names.
    /// </summary>
    public class SBScript : IScript
    {
        public SBScript(IScriptUI ui)
        {
            mUI = ui;
            // Start from an already-run empty script so Evaluate can always chain with
            // ContinueWithAsync. Variables and definitions from earlier inputs then stay visible
            // to later ones until Clear is called.
            mScript = CleanScript();
        }

        #region IScript Members

        /// <summary>
        /// Evaluate the given script input.
        /// </summary>
        public async Task<string> Evaluate(string input)
        {
            // mCancel exists only while an input is running. Quit outside that window does
            // nothing, and CheckCancel never throws outside it.
            try
            {
                // Look at the input.  If it's a path to a .csx file, read it and
                // run the contents of the file instead.
                string text = CheckScriptFile(input);

                // Create a token source (no one's canceling yet)
                mCancel = new System.Threading.CancellationTokenSource();

                // Run the updated script.
                mScript = await mScript.ContinueWithAsync(text, mOptions, mCancel.Token);

                // Return the result, if any.
                return mScript?.ReturnValue?.ToString();
            }
            catch (OperationCanceledException e)
            {
                // A cancel triggered by Quit or OnError ends the run with the cancellation
                // message. The script state from before this input is kept, because mScript is
                // only replaced when ContinueWithAsync completes.
                return e.Message;
            }
            catch (Exception exc)
            {
                // Any other failure, including a compile error in the typed text, comes back as
                // console text with usage hints rather than propagating to the UI.
                return List(MoreLinq.Enumerate(exc.Message, 
                    "Type Help() for a command line overview.",
                    "Type Help(\"name of command\") to get help with a particular command"));
            }
            finally
            {
                // No token to cancel anymore...
                mCancel = null;
            }
        }

        /// <summary>
        /// Clear the loaded script state.
        /// </summary>
        public void Clear()
        {
            // Replaces the whole state, so variables defined by earlier inputs are dropped. A
            // running input is not cancelled by this.
            mScript = CleanScript();
        }

        public void OnError()
        {
            // Errors reported by the host are handled by cancelling the running script, exactly as
            // Quit does.
            Quit();
        }

        public void Quit()
        {
            mCancel?.Cancel();
        }

        public void OnChange(IChange change) { }

        #endregion

        #region Private Methods

        // Create an empty script.
        private ScriptState<object> CleanScript()
        {
            // Blocks on .Result. This is called from the constructor and Clear, and compiling the
            // empty script with mOptions also loads the references that later inputs depend on.
            return CSharpScript.RunAsync("", mOptions, this).Result;
        }

        // Return the contents of the actual file, if the filename is a real
        // file.  Otherwise return the filename.
        private static string CheckScriptFile(string line)
        {
            // Any input that names an existing file is run as that file's contents. A typed
            // command that happens to match a file path is therefore replaced by the file text.
            return File.Exists(line) ? File.ReadAllText(line) : line;
        }

        #endregion

        #region Scripted Functions

        /// <summary>
        /// Open the help file to the main script page.
        /// </summary>
        public string Help()
        {
            // The page fragment is appended to the versioned help index URL built in LaunchHelp.
            LaunchHelp($"#ScriptOverview.html");
            return "Launching script help file.";
        }

        /// <summary>
        /// Launch the help file to the indicated command.
        /// </summary>
        public string Help(string commandName)
        {
            // See if it's a method
            if (typeof(SBScript).GetMethods(BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance).Any(x => x.Name == commandName))
            {
                // Matches on the exact case-sensitive method name, and any overload counts.
                // Private helpers are never matched because of the binding flags.
                Launch(commandName);
                return $"Launching help file for '{commandName}'.";
            }

            // Local function, declared here but usable by both branches. A null arg gives
            // "#Commands.html#", which opens the command page without an anchor.
            void Launch(string arg)
            {
                LaunchHelp($"#Commands.html#{arg}");
            }

            // Otherwise launch the command help file
            Launch(null);
            // Reached for names that are not public methods of this class, including a null
            // commandName.
            return $"Command '{commandName}' not found.  Launching command help file.";
        }

        // Launch the specified help page.
        internal static void LaunchHelp(string arg)
        {
            // Explorer.exe is given the URL so the shell opens it in the default handler.
            Process process = new Process();
            process.StartInfo.FileName = "Explorer.exe";
            process.StartInfo.Arguments = $"https://help.example/sb/{Product.Information.Major}/index.html" + arg;
            process.Start();
        }

        /// <summary>
        /// Change units from the script.
        /// </summary>
        /// <param name="style">One of "Imperial" or "Metric"</param>
        public string SetUnits(string style)
        {
            // Every command that touches the model calls CheckCancel first, so a cancelled run
            // stops at the next command boundary.
            CheckCancel();
            // Matching ignores case. The canonical spelling from UnitStyleNames is what gets
            // stored and echoed back.
            string style2 = Unit.UnitStyleNames.FirstOrDefault(s => string.Equals(s, style, StringComparison.InvariantCultureIgnoreCase));
            if (style2 == null)
            {
                return $"Unknown unit style. Please use one of the following:" + Environment.NewLine + String.Join(Environment.NewLine, Unit.UnitStyleNames);
            }
            Unit.UnitStyle = style2;
            // Listeners are notified after the style is set. All later numeric input and output
            // goes through this style via Conv and ConvertToCurrent.
            SB.Controller.UnitsChange();
            return $"Unit style set to {style2}";
        }

        /// <summary>
        /// Select the indicated items.
        /// </summary>
        public string Select(params string[] names)
        {
            CheckCancel();
            // Names are matched without regard to case, and one name can select several items that
            // share it. Unknown names are ignored as long as at least one name matches.
            BaseData[] items = SB.Controller.Project.SelectableItems.Where(o => names.Contains(o.Name, StringComparer.InvariantCultureIgnoreCase)).ToArray();
            if (!items.Any())
            {
                // Selection is left unchanged when nothing matches.
                return "Could not find the requested items.";
            }
            SB.Controller.ChangeSelection(items);
            return "Object(s) selected.";
        }

        /// <summary>
        /// Select all the shape parts.
        /// </summary>
        public void SelectAllShapes()
        {
            CheckCancel();
            // Replaces the current selection rather than adding to it.
            SB.Controller.ChangeSelection(SB.Controller.Project.Model.ShapeParts);
        }

        /// <summary>
        /// Un-select everything.
        /// </summary>
        public void UnselectAll()
        {
            CheckCancel();
            SB.Controller.UnselectAll();
        }

        /// <summary>
        /// Delete the indicated items.
        /// </summary>
        public void Delete(params string[] names)
        {
            // Make sure they're selected
            if (Select(names) != "Object(s) selected.")
            {
                return;
            }

            // Delete them
            DeleteSelected();
        }

        /// <summary>
        /// Delete the selected items.
        /// </summary>
        public void DeleteSelected()
        {
            CheckCancel();
            // Delete(names) relies on this acting on whatever is selected. If Select finds
            // nothing, Delete(names) does not call this.
            SB.Controller.DeleteSelected();
        }

        /// <summary>
        /// Zoom to the extents of the model
        /// </summary>
        public string ZoomExtents()
        {
            CheckCancel();
            mUI.ZoomExtents();
            return "Zoomed";
        }

        /// <summary>
        /// Print helper just to display discrete values
        /// </summary>
        public string Print(IEnumerable<string> names)
        {
            return String.Join(", ", names);
        }

        /// <summary>
        /// Print helper just to display a list of values
        /// </summary>
        public string List(IEnumerable<string> names)
        {
            return String.Join(Environment.NewLine, names);
        }

        /// <summary>
        /// Save the project under a new name.
        /// </summary>
        public void SaveAs(string path)
        {
            CheckCancel();
            SB.Controller.SaveProjectAs(path);
        }
            
        /// <summary>
        /// Return a list of the current shape names.
        /// </summary>
        public List<string> Shapes() => List(SB.Controller.Project.Model.ShapeParts);

        /// <summary>
        /// Add a shape from the database.
        /// </summary>
        public string AddDatabaseShape(string name)
        {
            // From here on, numeric arguments are in the current unit style. CL and Conv convert
            // them to internal units before the shape factories run.
            CheckCancel();
            // Returns null when no shape matches, which is handled just below.
            DB_Base shape = ShapeDatabase.DB.FindShape(name, true, true);
            {
                if (shape == null)
                {
                    return CouldntFind(name);
                }
            }
            // Database shapes go through the same add path as the parametric shapes.
            return AddSection(new Return<ISection>(shape));
        }

        /// <summary>
        /// Add an angle.
        /// </summary>
        public string AddAngle(double verticalLeg, double horizontalLeg, double thickness)
            => AddParametric(AngleShape.TryConstruct, verticalLeg, horizontalLeg, thickness);

        /// <summary>
        /// Add a bent angle with lips
        /// </summary>
        public string AddBentAngleLips(double verticalLeg, double horizontalLeg, double thickness, double insideRadius, double lip)
            => AddParametric(BentAngleLipsShape.TryConstruct, verticalLeg, horizontalLeg, thickness, insideRadius, lip);

        /// <summary>
        /// Add a bent angle.
        /// </summary>
        public string AddBentAngle(double verticalLeg, double horizontalLeg, double thickness, double insideRadius)
            => AddParametric(BentAngleShape.TryConstruct, verticalLeg, horizontalLeg, thickness, insideRadius);

        /// <summary>
        /// Add a bent channel with lips.
        /// </summary>
        public string AddBentChannelLips(double depth, double width, double thickness, double insideRadius, double lip)
            => AddParametric(BentChannelLipsShape.TryConstruct, depth, width, thickness, insideRadius, lip);

        /// <summary>
        /// Add a bent channel.
        /// </summary>
        public string AddBentChannel(double depth, double width, double thickness, double insideRadius)
            => AddParametric(BentChannelShape.TryConstruct, depth, width, thickness, insideRadius);

        /// <summary>
        /// Add a bent hat.
        /// </summary>
        public string AddBentHat(double depth, double width, double opening, double thickness, double radius)
            => AddParametric(BentHatShape.TryConstruct, depth, width, opening, thickness, radius);

        /// <summary>
        /// Add a bent zee.
        /// </summary>
        public string AddBentZee(double depth, double width, double thickness, double radius)
            => AddParametric(BentZeeShape.TryConstruct, depth, width, thickness, radius);

        /// <summary>
        /// Add a channel.
        /// </summary>
        public string AddChannel(double depth, double width, double tf, double tw)
            => AddParametric(ChannelShape.TryConstruct, depth, width, tf, tw);

        /// <summary>
        /// Add a circle.
        /// </summary>
        public string AddCircle(double diameter)
            => AddParametric(CircleShape.TryConstruct, diameter);

        /// <summary>
        /// Add a double angle.
        /// </summary>
        public string AddDoubleAngle(double depth, double totalWidth, double thickness, double spacing)
            => AddParametric(DoubleAngleShape.TryConstruct, depth, totalWidth, thickness, spacing);

        /// <summary>
        /// Add a fillet.
        /// </summary>
        public string AddFillet(double radius)
            => AddParametric(FilletShape.TryConstruct, radius);

        /// <summary>
        /// Add a hat.
        /// </summary>
        public string AddHat(double depth, double width, double lip, double thickness)
            => AddParametric(HatShape.TryConstruct, depth, width, lip, thickness);

        /// <summary>
        /// Add an I.
        /// </summary>
        public string AddI(double depth, double width, double tf, double tw)
            => AddParametric(IShape.TryConstruct, depth, width, tf, tw);

        /// <summary>
        /// Add an isosceles triangle.
        /// </summary>
        public string AddIsoscelesTriangle(double depth, double width)
            => AddParametric(IsoscelesTriangleShape.TryConstruct, depth, width);

        /// <summary>
        /// Add a pipe section.
        /// </summary>
        /// <param name="radius">Radius c/c</param>
        /// <param name="thickness">Thickness</param>
        /// <param name="alpha">Arc degrees</param>
        /// <returns></returns>
        public string AddPipeSection(double radius, double thickness, double alpha)
            => AddSection(PipeSectionShape.TryConstruct(CL(radius), CL(thickness), Conv(ETUnit.Angle, alpha)));

        /// <summary>
        /// Add a pipe.
        /// </summary>
        public string AddPipe(double outsideDiameter, double insideDiameter)
            => AddParametric(PipeShape.TryConstruct, outsideDiameter, insideDiameter);

        /// <summary>
        /// Add a quarter circle.
        /// </summary>
        public string AddQuarterCircle(double radius)
            => AddParametric(QuarterCircleShape.TryConstruct, radius);

        /// <summary>
        /// Add a rectangle.
        /// </summary>
        public string AddRectangle(double depth, double width)
            => AddParametric(RectangleShape.TryConstruct, depth, width);

        /// <summary>
        /// Add rectangular tube.
        /// </summary>
        public string AddRectangularTube(double depth, double width, double thickness)
            => AddParametric(RectangularTubeShape.TryConstruct, depth, width, thickness);

        /// <summary>
        /// Add a reqular polygon.
        /// </summary>
        public string AddRegularPolygon(int numberSides, double sideLength)
            => AddSection(RegularPolygonShape.TryConstruct(numberSides, CL(sideLength)));

        /// <summary>
        /// Add a right triangle.
        /// </summary>
        public string AddRightTriangle(double depth, double width)
            => AddParametric(RightTriangleShape.TryConstruct, depth, width);

        /// <summary>
        /// Add a rolled angle.
        /// </summary>
        public string AddRolledAngle(double depth, double width, double thickness, double centerFillet, double edgeFillet)
            => AddParametric(RolledAngleShape.TryConstruct, depth, width, thickness, centerFillet, edgeFillet);

        /// <summary>
        /// Add a rolled channel.
        /// </summary>
        public string AddRolledChannel(double depth, double width, double tw, double tf1, double tf2, double centerFillet, double edgeFillet)
            => AddParametric(RolledChannelShape.TryConstruct, depth, width, tw, tf1, tf2, centerFillet, edgeFillet);
        
        /// <summary>
        /// Add a rolled double angle.
        /// </summary>
        public string AddRolledDoubleAngle(double depth, double width, double thickness, double centerFillet, double edgeFillet, double spacing)
            => AddParametric(RolledDoubleAngleShape.TryConstruct, depth, width, thickness, centerFillet, edgeFillet, spacing);

        /// <summary>
        /// Add a rolled I.
        /// </summary>
        public string AddRolledI(double depth, double width, double web, double flangeCenter, double flangeEdge, double centerFilletRadius, double edgeFilletRadius)
            => AddParametric(RolledIShape.TryConstruct, depth, width, web, flangeCenter, flangeEdge, centerFilletRadius, edgeFilletRadius);

        /// <summary>
        /// Add a rolled rectangle.
        /// </summary>
        public string AddRolledRectangle(double depth, double width, double radius)
            => AddParametric(RolledRectangleShape.TryConstruct, depth, width, radius);

        /// <summary>
        /// Add a rolled tee.
        /// </summary>
        public string AddRolledTee(double depth, double width, double topWebThickness, double bottomWebThickness, double flangeCenterThickness, double flangeEdgeThickness, double centerFillet, double flangeFillet, double webFillet)
            => AddSection(RolledTeeShape.TryConstruct(CL(depth), CL(width), CL(topWebThickness), CL(bottomWebThickness), CL(flangeCenterThickness), CL(flangeEdgeThickness), CL(centerFillet), CL(flangeFillet), CL(webFillet)));

        /// <summary>
        /// Add a rolled tube.
        /// </summary>
        public string AddRolledTube(double depth, double width, double thickness, double insideFillet, double outsideFillet)
            => AddParametric(RolledTubeShape.TryConstruct, depth, width, thickness, insideFillet, outsideFillet);

        /// <summary>
        /// Add a rolled zee.
        /// </summary>
        public string AddRolledZee(double depth, double width, double tf, double tw, double edgeFillet, double centerFillet)
            => AddParametric(RolledZeeShape.TryConstruct, depth, width, tf, tw, edgeFillet, centerFillet);

        /// <summary>
        /// Add a spandrel.
        /// </summary>
        public string AddSpandrel(double depth, double width, double stemThickness, double flangeThickness)
            => AddParametric(SpandrelShape.TryConstruct, depth, width, stemThickness, flangeThickness);

        /// <summary>
        /// Add a tapered tee.
        /// </summary>
        public string AddTaperedTee(double depth, double width, double tf, double twt, double twb)
            => AddParametric(TaperedTeeShape.TryConstruct, depth, width, tf, twt, twb);

        /// <summary>
        /// Add a tee.
        /// </summary>
        public string AddTee(double depth, double width, double tf, double tw)
            => AddParametric(TeeShape.TryConstruct, depth, width, tf, tw);

        /// <summary>
        /// Add a trapezoid.
        /// </summary>
        public string AddTrapezoid(double depth, double baseWidth, double leftOffset, double rightOffset)
            => AddParametric(TrapezoidShape.TryConstruct, depth, baseWidth, leftOffset, rightOffset);

        /// <summary>
        /// Add a zee.
        /// </summary>
        public string AddZee(double depth, double width, double tf, double tw)
            => AddParametric(ZeeShape.TryConstruct, depth, width, tf, tw);

        /// <summary>
        /// Add a bent zee with lips.
        /// </summary>
        public string AddBentZeeLips(double depth, double width, double thickness, double radius, double lip, double lipAngle)
            => AddSection(BentZeeLipsShape.TryConstruct(CL(depth), CL(width), CL(thickness), CL(radius), CL(lip), Conv(ETUnit.Angle, lipAngle)));

        /// <summary>
        /// Add a bent eave strut.
        /// </summary>
        public string AddBentEaveStrut(double depth, double topWidth, double bottomWidth, double thickness, double insideRadius, double lip, double topFlangeAngle, double bottomFlangeAngle, bool lipParallelToWeb)
            => AddSection(BentEaveStrutShape.TryConstruct(CL(depth), CL(topWidth), CL(bottomWidth), CL(thickness), CL(insideRadius), CL(lip), Conv(ETUnit.Angle, topFlangeAngle), Conv(ETUnit.Angle, bottomFlangeAngle), lipParallelToWeb));

        /// <summary>
        /// The overloads differ only in arity. Each converts every argument as a length, so shapes
        /// that take an angle or a count call AddSection directly with their own conversions.
        /// </summary>
        private string AddParametric<T>(Func<double, Return<T>> factory, double a)
            where T : ISection
        => AddSection(factory(CL(a)));

        private string AddParametric<T>(Func<double, double, Return<T>> factory, double a, double b)
            where T : ISection
        => AddSection(factory(CL(a), CL(b)));

        private string AddParametric<T>(Func<double, double, double, Return<T>> factory, double a, double b, double c)
            where T : ISection
        => AddSection(factory(CL(a), CL(b), CL(c)));

        private string AddParametric<T>(Func<double, double, double, double, Return<T>> factory, double a, double b, double c, double d)
            where T : ISection
        => AddSection(factory(CL(a), CL(b), CL(c), CL(d)));

        private string AddParametric<T>(Func<double, double, double, double, double, Return<T>> factory, double a, double b, double c, double d, double e)
            where T : ISection
        => AddSection(factory(CL(a), CL(b), CL(c), CL(d), CL(e)));

        private string AddParametric<T>(Func<double, double, double, double, double, double, Return<T>> factory, double a, double b, double c, double d, double e, double f)
            where T : ISection
        => AddSection(factory(CL(a), CL(b), CL(c), CL(d), CL(e), CL(f)));

        private string AddParametric<T>(Func<double, double, double, double, double, double, double, Return<T>> factory, double a, double b, double c, double d, double e, double f, double g)
            where T : ISection
        => AddSection(factory(CL(a), CL(b), CL(c), CL(d), CL(e), CL(f), CL(g)));

        /// <summary>
        /// Add a user-defined shape.
        /// </summary>
        public string AddShape(List<double> x, List<double> y)
        {
            CheckCancel();
            // Requires at least three points per list and lists of equal length. Points are paired
            // in order by Zip.
            if (x.Count < 3 || y.Count < 3)
            {
                return "Please specify at least three points.";
            }
            if (x.Count != y.Count)
            {
                return "Need the same number of x and y coordinates.";
            }
            if (!SB.Controller.AddShape(x.Zip(y, (xx, yy) => new Point3D(CL(xx), CL(yy)))))
            {
                return "Failed to add shape.";
            }
            // Reports the name of the part just added, taken as the last entry of ShapeParts.
            return SB.Controller.Project.Model.ShapeParts.Last().Name;
        }

        // Add a section with proper error handling.
        private string AddSection<T>(Return<T> s)
            where T : ISection
        {
            CheckCancel();
            // Factory validation messages such as bad dimensions are passed to the user unchanged.
            if (s.Error != null)
            {
                return s.Error;
            }
            // The shape is placed at the origin. The false flag is passed through to AddShape as
            // given.
            if (!SB.Controller.AddShape(s.Item, 0, 0, false))
            {
                return "Failed to add shape.";
            }
            // Returns the new part's name so a script can store it and use it in later commands
            // such as MoveBy or RotateTo.
            return SB.Controller.Project.Model.ShapeParts.Last().Name;
        }

        /// <summary>
        /// Zero the centroid of the current shape.
        /// </summary>
        public string ZeroCentroid()
        {
            CheckCancel();
            return SB.Controller.ZeroCentroid() ? "Zeroed" : "Move failed.";
        }

        /// <summary>
        /// Move the indicated shape by the specified amount.
        /// </summary>
        public string MoveBy(string shape, double dx, double dy)
        {
            var part = Find(shape);
            if (part==null)
            {
                return CouldntFind(shape);
            }
            return SB.Controller.MoveShape(part, CL(dx), CL(dy)) ? "Moved" : "Move failed";
        }

        /// <summary>
        /// Move the indicated shape to the specified location.
        /// </summary>
        public string MoveTo(string shape, double x, double y)
        {
            var part = Find(shape);
            if (part==null)
            {
                return  CouldntFind(shape);
            }
            // MoveShape takes a relative offset. The target is converted to internal units first
            // and the current location is subtracted, for example a target of 5 with a location of
            // 2 moves by 3.
            var dx = CL(x) - part.Location.X;
            var dy = CL(y) - part.Location.Y;
            return SB.Controller.MoveShape(part, dx, dy) ? "Moved" : "Move failed";
        }

        /// <summary>
        /// Rotate the indicated shape by the specified amount
        /// </summary>
        public string RotateBy(string shape, double angle)
        {
            // RotateBy adds to the current angle. RotateTo below ignores the current angle and
            // sets it outright.
            return Rotate(shape, a => a + Conv(ETUnit.Angle, angle));
        }

        /// <summary>
        /// Rotate the indicated shape to the indicated angle.
        /// </summary>
        public string RotateTo(string shape, double angle)
        {
            return Rotate(shape, a => Conv(ETUnit.Angle, angle));
        }


        private string Rotate(string shape, Func<double, double> getAngle)
        {
            var part = Find(shape);
            if (part==null)
            {
                return CouldntFind(shape);
            }
            // Edits are made on a clone and submitted as an old/new pair so the controller applies
            // the whole change as one modification. The live part is never mutated directly.
            var newPart = part.Clone();
            newPart.RotationAngle = getAngle(part.RotationAngle);
            return SB.Controller.ModifyShapes(ModificationSet.Create(part, newPart)) ? "Rotated" : "Rotate failed";
        }

        /// <summary>
        /// Rotate the selected shape(s) to horizontal.
        /// </summary>
        public string RotateToHorizontal()
        {
            CheckCancel();
            return SB.Controller.RotateToHorizontal() ? "Rotated" : "Rotate failed";
        }

        /// <summary>
        /// Rotate the selected shape(s) to vertical.
        /// </summary>
        public string RotateToVertical()
        {
            CheckCancel();
            return SB.Controller.RotateToVertical() ? "Rotated" : "Rotate failed";
        }

        /// <summary>
        /// Set the indicated shape's material to the indicated one.
        /// </summary>
        public string SetMaterial(string shape, string material)
        {
            var part = Find(shape);
            if (part==null)
            {
                return CouldntFind(shape);
            }
            var mat = MaterialDatabase.DB.FindMaterial(material);
            if (mat == null)
            {
                return CouldntFind(material);
            }
            var newPart = part.Clone();
            newPart.Material = mat;
            return SB.Controller.ModifyShapes(ModificationSet.Create(part, newPart)) ? "Modified" : "Modify failed";
        }

        /// <summary>
        /// Set the base material to the indicated one.
        /// </summary>
        public string SetBaseMaterial(string material)
        {
            CheckCancel();
            var mat = MaterialDatabase.DB.FindMaterial(material);
            if (mat == null)
            {
                return CouldntFind(material);
            }
            return SB.Controller.ChangeBaseMaterial(mat) ? "Modified" : "Modify failed";
        }
        
        /// <summary>
        /// Toggle the hole for the indicated object.
        /// </summary>
        public string ToggleHole(string shape)
        {
            CheckCancel();
            var part = Find(shape);
            if (part==null)
            {
                return CouldntFind(shape);
            }
            var newPart = part.Clone();
            newPart.IsAHole = !part.IsAHole;
            return SB.Controller.ModifyShapes(ModificationSet.Create(part, newPart)) ? "Modified" : "Modify failed";
        }

        private StructuralSectionPart Find(string shape)
        {
            CheckCancel();
            // The first name match wins when part names repeat, and case is ignored.
            return SB.Controller.Project.Model.ShapeParts.FirstOrDefault(p => SameName(p, shape));
        }

        /// <summary>
        /// Move the selected point to the indicated location.
        /// </summary>
        public string MovePointTo(double x, double y)
        {
            CheckCancel();
            var selectedTargets = SB.Controller.Project.AllProjectDimensionTargets.Where(t => t.IsSelected).ToList();
            // Exactly one dimension target may be selected. Zero targets or several targets are
            // both rejected.
            if (selectedTargets.Count != 1)
            {
                return "Please select one point.";
            }

            // Determine the current point, that's in the owner's internal coordinate system, then
            // adjusting it to whatever the new point ought to be.
            var owner = selectedTargets[0].TargetResolver as ImportedStructuralSectionPart;
            if (owner==null)
            {
                return "Selected target must be part of a Generic Section Part's boundary.";
            }
            // Mirroring, arrays and rotation are all refused. The boundary is edited in the part's
            // own local frame, which the only adjustment made here, subtracting Location, matches
            // solely when none of these transforms apply.
            if (owner.IsMirrored)
            {
                return "Turn off mirror before modifying the boundary.";
            }
            if (owner.Count1>1 || owner.Count2>1)
            {
                return "Turn off array before modifying the boundary.";
            }
            if (!owner.RotationAngle.IsZero())
            {
                return "Set rotation angle to zero before modifying the boundary.";
            }

            // Converted into the owner's local frame, where BoundaryDefinition is stored.
            var currentLocation = selectedTargets[0]?.CurrentLocation.WithSubtract(owner.Location);
            if (currentLocation==null)
            {
                return "Selected target's current location is undefined.";
            }
            // The selected point must coincide, within tolerance, with a boundary vertex of this
            // part.
            if (!owner.BoundaryDefinition.AnyAt(currentLocation, DoubleUtility.Tolerance))
            {
                return "Selected target must be part of a Generic Section Part's boundary.";
            }

            // Try to create a polygon, which will take care of a tiny bit of validation.
            var points = BoundaryDefinition();
            // Every vertex within tolerance of the old location is replaced. A null polygon means
            // the edited outline was rejected and nothing is changed.
            var polygon = Polygon3D.TryConstructPolygon3D(points);
            if (polygon == null)
            {
                return "Boundary is invalid with the new point location.";
            }

            // Create the shape and move the centroid, then adjust the location so that the overall
            // bounding box doesn't change.
            var previousCenter = polygon.Centroid.ToImmutable();
            // Imported boundaries are stored centred on their centroid. After recentring, the old
            // centroid offset is added to Location below, so vertices that were not moved stay
            // where they were in global coordinates.
            polygon.MoveCentroidTo(Point3D.Origin);

            var newOwner = new ImportedStructuralSectionPart(owner);
            newOwner.SetBoundary(polygon);
            newOwner.Location = newOwner.Location.WithAdd(previousCenter);

            // Apply the change.
            return SB.Controller.ModifyShapes(ModificationSet.Create(owner, newOwner)) ? "Boundary modified" : "Modify failed";

            IEnumerable<IPoint3D> BoundaryDefinition()
            {
                foreach (var point in owner.BoundaryDefinition)
                {
                    if (point.IsClose(currentLocation, DoubleUtility.Tolerance))
                    {
                        // x and y are converted with CL from the current unit style to internal
                        // units.
                        yield return new Point3D(CL(x), CL(y)).WithSubtract(owner.Location);
                    }
                    else
                    {
                        yield return point;
                    }
                }
            }
        }

        /// <summary>
        /// Import CAD file with original options.
        /// </summary>
        public string ImportCAD(string path)
        {
            // For backward compatibility.
            return mUI.ImportDXF(path, CadImportOptions.Default, null);
        }

        /// <summary>
        /// Import CAD file with material.
        /// </summary>
        public string ImportCAD(string path, string material)
        {
            return ImportCAD(path, material, null);
        }

        /// <summary>
        /// Import CAD file with material and layer.
        /// </summary>
        public string ImportCAD(string path, string material, string layer)
        {
            // Uses the default multiplier and arc divisions, with a chosen material and layer. A
            // null layer is passed through to ImportDXF.
            return ImportCAD(path, CadImportOptions.Default.CadMultiplier, CadImportOptions.Default.ArcDivisions, material, layer);
        }

        /// <summary>
        /// Import CAD with more options.
        /// </summary>
        public string ImportCAD(string path, double multiplier, int arcDivisions, string material, string layer)
        {
            CheckCancel();
            var mat = MaterialDatabase.DB.FindMaterial(material);
            if (mat == null)
            {
                return CouldntFind(material);
            }
            // IsValid returns an error message or null. Invalid options are reported back instead
            // of being imported.
            var options = new CadImportOptions(multiplier, arcDivisions, true, mat);
            var error = options.IsValid();
            if (error!=null)
            {
                return error;
            }
            return mUI.ImportDXF(path, options, layer);
        }

        /// <summary>
        /// Get the list of CAD files in the specified folder.
        /// </summary>
        public List<string> GetCADFiles(string folder)
        {
            CheckCancel();
            // Searches subfolders as well. DXF files are listed before DWG files.
            return MoreLinq.Enumerate("*.DXF", "*.DWG").SelectMany(x => System.IO.Directory.GetFiles(folder, x, SearchOption.AllDirectories)).ToList();
        }

        /// <summary>
        /// Generate dimensions (just like clicking in the GUI).
        /// </summary>
        public void GenerateDimensions()
        {
            CheckCancel();
            mUI.GenerateDimensions();
        }

        /// <summary>
        /// Pick a material from the material database.
        /// </summary>
        public string PickMaterial() => mUI.PickMaterial();

        /// <summary>
        /// Pick a database section.
        /// </summary>
        public string PickDatabaseSection() => mUI.PickDatabaseSection();

        /// <summary>
        /// Apply centroid load.
        /// </summary>
        public string ApplyCentroidLoad(double p, double va, double vb, double ma, double mb, double t)
        {
            return ApplyLoad(ShapeLoadCoordinates.CentroidalAxes, p, va, vb, ma, mb, t);
        }

        /// <summary>
        /// Apply shear center load.
        /// </summary>
        public string ApplyShearCenterLoad(double p, double va, double vb, double ma, double mb, double t)
        {
            return ApplyLoad(ShapeLoadCoordinates.ShearCenter, p, va, vb, ma, mb, t);
        }

        /// <summary>
        /// Apply principal load.
        /// </summary>
        public string ApplyPrincipalLoad(double p, double va, double vb, double ma, double mb, double t)
        {
            return ApplyLoad(ShapeLoadCoordinates.PrincipalAxes, p, va, vb, ma, mb, t);
        }

        /// <summary>
        /// Apply global load.
        /// </summary>
        public string ApplyGlobalLoad(double p, double va, double vb, double ma, double mb, double t)
        {
            return ApplyLoad(ShapeLoadCoordinates.GlobalAxes, p, va, vb, ma, mb, t);
        }

        /// <summary>
        /// Apply custom load.
        /// </summary>
        public string ApplyCustomLoad(double p, double va, double vb, double ma, double mb, double t, double x, double y, double angle)
        {
            return ApplyLoad(ShapeLoadCoordinates.Other, p, va, vb, ma, mb, t, x, y, angle);
        }

        private string ApplyLoad(ShapeLoadCoordinates system, double p, double va, double vb, double ma, double mb, double t)
        {
            // For the fixed coordinate systems the location and angle are zero, since only
            // UserDefinedLocation uses them.
            return ApplyLoad(system, p, va, vb, ma, mb, t, 0, 0, 0);
        }

        private string ApplyLoad(ShapeLoadCoordinates system, double p, double va, double vb, double ma, double mb, double t, double x, double y, double alpha)
        {
            CheckCancel();
            Load load = SB.Controller.Project.Load;
            // The new load is a copy of the current one, so any field not set below is kept from
            // the project load. Forces, moments, lengths and the angle are each converted from the
            // current style with their own unit.
            Load newLoad = new Load(load);
            newLoad.CoordinateSystem = system;
            newLoad.P = Conv(ETUnit.Force, p);
            newLoad.Va = Conv(ETUnit.Force, va);
            newLoad.Vb = Conv(ETUnit.Force, vb);
            newLoad.Ma = Conv(ETUnit.Moment, ma);
            newLoad.Mb = Conv(ETUnit.Moment, mb);
            newLoad.T = Conv(ETUnit.Moment, t);
            newLoad.OtherLocationX = Conv(ETUnit.Length, x);
            newLoad.OtherLocationY = Conv(ETUnit.Length, y);
            newLoad.OtherAngle = Conv(ETUnit.Angle, alpha);
            return SB.Controller.ModifyAdvLoad(load, newLoad) ? "Load applied" : "Apply load failed";
        }

        /// <summary>
        /// Perform the simple analysis.
        /// </summary>
        public Task<string> SimpleAnalysis()
        {
            return Analyze(() => SB.Controller.Project.SimplePropsInfo, () => SB.Controller.Project.SimpleSectionProperties);
        }

        /// <summary>
        /// Perform the advanced analysis.
        /// </summary>
        public Task<string> AdvancedAnalysis()
        {
            return Analyze(() => SB.Controller.Project.AdvancedInfo, () => SB.Controller.Project.AdvSectionProperties);
        }

        /// <summary>
        /// Polls once a second until the info object appears and checks for cancellation on each
        /// pass. This loop never starts the analysis; it waits forever unless something else
        /// produces the info, or until Quit is called.
        /// </summary>
        private async Task<string> Analyze(Func<TaskInfo> getInfo, Func<object> getResult)
        {
            while (true)
            {
                CheckCancel();
                if (getInfo() != null)
                {
                    // Info present with no result counts as a failure.
                    return getResult() == null ? "Analysis Failed" : "Analysis Finished";
                }
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Set the mesh refinement.
        /// </summary>
        public string SetMesh(double ratio)
        {
            CheckCancel();
            return SB.Controller.SetMeshRefinement(ratio) ? "Mesh size set" : "Setting mesh size failed.";
        }

        /// <summary>
        /// Set normal stress to elastic.
        /// </summary>
        public void SetNormalElastic()
        {
            CheckCancel();
            SB.Controller.ModifyNormalStressMethod(false);
        }

        /// <summary>
        /// Set normal stress to plastic.
        /// </summary>
        public void SetNormalPlastic()
        {
            CheckCancel();
            SB.Controller.ModifyNormalStressMethod(true);
        }

        /// <summary>
        /// Get the value of the indicated section property.
        /// </summary>
        public double GetSectionProperty(string name)
        {
            // Local function to get the value of the indicated property in the indicated object.
            double? Find(Object result)
            {
                return FindProp(result, name);
            }

            // And another one to keep everything together.
            double? FindMatProp()
            {
                return FindMaterialProp(SB.Controller.Project.Model.BaseMaterial, name);
            }
            CheckCancel();
            // Lookup order is simple properties, then advanced properties, then base material E
            // and Fy. NaN means no source has the name, or that analysis has not produced it yet.
            return Find(SB.Controller.Project.SimpleSectionProperties) ?? Find(SB.Controller.Project.AdvSectionProperties) ?? FindMatProp() ?? Double.NaN;
        }

        /// <summary>
        /// Get the value of the indicated property for the given part.
        /// </summary>
        public double GetPartProperty(string part, string property)
        {
            CheckCancel();
            // Part properties use Ix and Iy, so the upper-case forms used by scripts are mapped to
            // them before the lookup.
            static string AdjustProp(string p)
            {
                return p switch
                {
                    "IX" => "Ix",
                    "IY" => "Iy",
                    _ => p
                };
            }

            // Part names are matched with exact case here, unlike Find, which ignores case.
            var b = SB.Controller.Project.SimpleSectionProperties?.Parts?.FirstOrDefault(p => p.Name == part);
            return (b == null ? null : (FindProp(b.Properties, AdjustProp(property)) ?? FindMaterialProp(b.Material, property))) ?? Double.NaN;
        }

        // Find a property by name
        private static double? FindProp(Object result, string name)
        {
            if (result == null)
            {
                return null;
            }
            // Looks up by display name, so script names follow the table headers, with Beta1
            // appearing as B1. A property that is null on this object gives null, which lets the
            // caller fall back to the next source.
            var prop = TableProperties(result is SimpleProperties).FirstOrDefault(p => DisplayName(p) == name);
            if (prop == null)
            {
                return null;
            }
            var value = prop.GetValue(result) as double?;
            if (value == null)
            {
                return null;
            }

            var unit = prop.GetETUnit();
            // Internal value converted to the current unit style so it matches the style of the
            // script's input.
            return Unit.ConvertToCurrent(value.Value, unit);
        }

        // Find a material property
        private static double? FindMaterialProp(IMeshMaterial mat, string name)
        {
            // E is matched with exact case while Fy ignores case. Fy exists only for materials
            // that implement IYield.
            if (name == "E")
            {
                return Unit.ConvertToCurrent(mat.E, ETUnit.Stress);
            }
            if (name?.ToLowerInvariant() == "fy")
            {
                if (mat is IYield yielder)
                {
                    return Unit.ConvertToCurrent(yielder.FyMin, ETUnit.Stress);
                }
            }
            return null;
        }

        /// <summary>
        /// Return the number of nodes.
        /// </summary>
        public int Nodes()
        {
            CheckCancel();
            return SB.Controller.Project.Mesh?.Nodes.Count ?? 0;
        }

        /// <summary>
        /// Return the number of elements.
        /// </summary>
        public int Elements()
        {
            CheckCancel();
            return SB.Controller.Project.Mesh?.Elements.Count ?? 0;
        }

        /// <summary>
        /// Return the min/max normal stress
        /// </summary>
        public double NormalStress(bool max)
        {
            CheckCancel();
            MeshResult results = SB.Controller.Project.NormalStresses;
            // No results gives 0, not NaN, so a 0 from here cannot be told apart from a real zero
            // stress.
            return results == null ? 0 : results.Map(streses => max ? streses.Max : streses.Min).Map(s => Unit.ConvertToCurrent(s, ETUnit.Stress));
        }

        /// <summary>
        /// Return the min/max Tvxz stress
        /// </summary>
        public double StVenantXZ(bool max)
        {
            return MeshResult(AdvResult.StVenantTauXZ, max);
        }

        /// <summary>
        /// Return the min/max Tvyz stress
        /// </summary>
        public double StVenantYZ(bool max)
        {
            return MeshResult(AdvResult.StVenantTauYZ, max);
        }

        /// <summary>
        /// Return the min/max warping function
        /// </summary>
        public double WarpingFunction(bool max)
        {
            return MeshResult(AdvResult.WarpingFunction, max);
        }

        /// <summary>
        /// Return the min/max flexural shear stress in the X-Z plane
        /// </summary>
        public double FlexuralShearXZ(bool max)
        {
            return MeshResult(AdvResult.FlexuralShearStressXZ, max);
        }

        /// <summary>
        /// Return the min/max flexural shear stress in the Y-Z plane
        /// </summary>
        public double FlexuralShearYZ(bool max)
        {
            return MeshResult(AdvResult.FlexuralShearStressYZ, max);
        }

        /// <summary>
        /// Return the min/max combined shear stress in the X-Z plane.
        /// </summary>
        public double CombinedShearXZ(bool max)
        {
            return MeshResult(AdvResult.TotalCombinedShearStressXZ, max);
        }

        /// <summary>
        /// Return the min/max stress in the Y-Z plane
        /// </summary>
        public double CombinedShearYZ(bool max)
        {
            return MeshResult(AdvResult.TotalCombinedShearStressYZ, max);
        }

        /// <summary>
        /// Return the min/max resultant shear stress
        /// </summary>
        public double ResultantShear(bool max)
        {
            return MeshResult(AdvResult.ResultantShearStress, max);
        }

        // Return the min/max value in the indicated mesh result.
        private double MeshResult(AdvResult r, bool max)
        {
            CheckCancel();
            ShapeMeshResults ranges = SB.Controller.Project.MeshResults;
            // As with NormalStress, a missing result gives 0. These values are returned without
            // any unit conversion.
            return ranges == null ? 0 : ranges[r].Map(mr => max ? mr.Max : mr.Min);
        }

        /// <summary>
        /// Print the shape analysis results to the console.
        /// </summary>
        public string PrintResults()
        {
            CheckCancel();
            return mUI.QuickResults();
        }

        /// <summary>
        /// Export shape results to file
        /// </summary>
        public void ExportResults()
        {
            CheckCancel();
            mUI.ExportResults(null);
        }

        /// <summary>
        /// Export shape results to file with given path
        /// </summary>
        public void ExportResults(String path)
        {
            CheckCancel();
            mUI.ExportResults(path);
        }

        /// <summary>
        /// Add the basic report
        /// </summary>
        public void AddBasicReport()
        {
            CheckCancel();
            mUI.AddBasicReport();
        }

        /// <summary>
        /// Add the given table to the report, if possible.
        /// </summary>
        public string AddTable(string title)
        {
            CheckCancel();
            IReportTable table = SB.Controller.ActiveTextReport.AvailableTables.FirstOrDefault(t => String.Equals(t.Title, title, StringComparison.InvariantCultureIgnoreCase));
            if (table == null)
            {
                return CouldntFind(title);
            }

            // A table already in the report, matched by exact title, is removed and then added
            // again.
            IReportTable current = SB.Controller.ActiveTextReport.IncludedTables.FirstOrDefault(t => t.Title == table.Title);
            if (current != null)
            {
                SB.Controller.ActiveReportRemoveTable(current);
            }
            return SB.Controller.ActiveReportAddTable(table) ? $"{title} added to report." : $"Failed to add {title} to report.";
        }

        /// <summary>
        /// Export the current report to the specified file name.
        /// </summary>
        public string ExportReport(string path)
        {
            CheckCancel();
            return mUI.ExportReport(path);
        }

        /// <summary>
        /// Append the results to the given file.
        /// </summary>
        public string AppendResults(string path)
        {
            static string WithUnit(string name, string unit) => !String.IsNullOrWhiteSpace(unit) ? $"{name} ({unit})" : name;
            static string TabJoin(IEnumerable<string> values) => String.Join("\t", values);

            // Local function to append text
            void Append(string text)
            {
                File.AppendAllText(path, text);
            }

            // Get the results in the desired order
            string TableHeader(bool simple)
            {
                return TabJoin(TableProperties(simple).Select(prop => WithUnit(DisplayName(prop), Unit.showUnit(prop.GetETUnit()))));
            }

            // Get tabular data for the given object
            string TableRow(Object result)
            {
                return TabJoin(TableProperties(result is SimpleProperties).Select(prop => prop.DisplayValue(result, false)));
            }

            CheckCancel();
            try
            {
                // Append the header
                if (!File.Exists(path))
                {
                    // The header is written only when the file is new, and is joined in the same
                    // column order as TableRow: simple columns first, then advanced. Later appends
                    // assume the columns of the existing file still match.
                    File.WriteAllText(path, $"Shape\t{TableHeader(true)}\t{TableHeader(false)}");
                }

                // Append the row
                Append("\n" + SB.Controller.CurrentFileName + "\t");
                var simple = SB.Controller.Project.SimpleSectionProperties;
                if (simple != null)
                {
                    Append(TableRow(simple) + "\t");
                    var advanced = SB.Controller.Project.AdvSectionProperties;
                    if (advanced != null)
                    {
                        // When the advanced results are missing, the row ends after the simple
                        // columns with a trailing tab.
                        Append(TableRow(advanced));
                    }
                    return "Section properties written.";
                }
                return "No section properties available.";
            }
            catch (Exception e)
            {
                return "Failed to write section properties: " + e.Message;
            }
        }

        // Return the table properties on-demand.
        private static IEnumerable<PropertyInfo> TableProperties(bool simple)
        {
            // Only double and nullable double properties are included. Advanced properties that
            // duplicate simple ones are filtered out by UniqueAdvProp, so header order and row
            // order come from the same sequence.
            return (simple ? typeof(SimpleProperties) : typeof(AdvancedShapeProperties)).BrowsableProperties().Where(prop => prop.PropertyType==typeof(double) || prop.PropertyType==typeof(double?)).Where(prop => simple || ProjectExtensions.UniqueAdvProp(prop));
        }

        // Return the display name of a table property.
        private static string DisplayName(PropertyInfo info)
        {
            // Beta1 is special-cased to B1. Lookup by name and the file headers both depend on
            // this mapping.
            return info.Name == "Beta1" ? "B1" : ReflectionUtility.PropertyDisplayName(info);
        }

        #endregion

        #region Private Methods

        private static double CL(double l)
        {
            return Conv(ETUnit.Length, l);
        }

        private static double Conv(ETUnit u, double a)
        {
            return Unit.ToInternal(u, a);
        }

        private static string CouldntFind(string name)
        {
            return $"Could not find {name}.";
        }

        private void CheckCancel()
        {
            // Throws OperationCanceledException into the script, which Evaluate turns into the
            // result message.
            mCancel?.Token.ThrowIfCancellationRequested();
        }

        private static List<string> List(IReadOnlyList<BaseData> items)
        {
            return items.Select(x => x.Name).ToList();
        }

        private static bool SameName(BaseData a, string b)
        {
            return String.Compare(a.Name, b, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        #endregion

        #region Private Data

        private readonly IScriptUI mUI;
        private ScriptState<object> mScript;
        private System.Threading.CancellationTokenSource mCancel;

        // Global options for the script
        private static readonly ScriptOptions mOptions = ScriptOptions.Default.AddReferences(Assembly.GetExecutingAssembly()).WithImports("IXRARIX.ShapeBuilder.Management", "System", "System.Linq", "System.IO", "System.Collections.Generic");

        #endregion
    }
}
