/*
 * Holds one cross-section project (shape parts, a load, mesh settings, dimensions, text
 * annotations and seven fixed dimension targets) and sends every edit through paired Start/Finish
 * helpers. Start clears the cached analysis results from the affected stage down, and Finish
 * restarts the analysis pipeline at that stage when there was no error. The internal *Done methods
 * receive stage results, clear that stage and everything after it, store the result, refresh
 * reports and send a Change to the messenger given to the constructor. The Get*Input methods hand
 * the pipeline clones of project state. Write and Read serialize the whole project with the
 * version number at both ends. A single incrementing counter issues IDs for the load, parts,
 * targets, dimensions and annotations.
 */
#region +    Using Statements    +
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Data.Reporting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Data.Report;
#endregion

namespace IXRARIX.ShapeBuilder.Data
{
    /// <summary>
    /// Implements the project interfaces over one mutable model. Most public edits return a Change
    /// whose ErrorMsg is null on success. Results are held per pipeline stage in the m* result
    /// fields, which the Delete* chain clears.
    /// </summary>
    public class ShapeProject : IReadOnlyProject, IReadReference, IDimensionTargetResolver, IProject<Change>, IProject
    {
        /// <summary>
        /// Builds an empty project. NextID pre-increments, so the load takes ID 1 and the seven
        /// fixed targets take 2 to 8. The targets are created before the report manager and
        /// pipeline, which both receive this half-built project. The final DeleteAllResults leaves
        /// every result field null, so every *Info and result accessor starts out null.
        /// </summary>
        public ShapeProject(Action<Change> analysisMessenger)
        {
            // The project must get created intially with a new ShapeGen
            mNextID = 0;
            mShapeModel = new StructuralSection();
            mCopyPasteShapes = null;
            mLoad = new Load();
            mLoad.PrivateProjectSetID(NextID);
            // Seeded from the shared default, which SetMeshRefinement also overwrites, so a new
            // project starts with the last ratio accepted in any project.
            mMeshRatio = SBSettings.DefaultMeshRatio;
            mWantPlastic = false;
            mDimensions = new List<SBDimension>();
            mAnnotations = new List<TextAnnotation>();
            mTargetPoints = new TargetDictionary<SpecialPoints>();

            // Setup Target Positions
            SetupDimensionTargets();

            mReportManager = new ReportManager(this);
            mPipeline = new AnalysisPipeline(this);
            // Called once by TaskDone for each finished pipeline stage.
            mAnalysisMessenger = analysisMessenger;

            mAutoFlatten = true; // Default
            mMeshOptions = MesherOptions.Default;
            DeleteAllResults();
        }

        #region +   Basic ID Support   +
        /// <summary>
        /// Each read of this property uses up an ID: after construction mNextID is 8, so the next
        /// call returns 9. Reading it for inspection therefore changes state.
        /// </summary>
        private int NextID => ++mNextID;

        /// <summary>
        /// Gives fresh IDs only to parts and part children whose ID is negative. Existing IDs are
        /// kept, so references stored by ID in dimensions and saved files stay valid.
        /// </summary>
        private void AssignIDs()
        {
            // Assign all shape and shape feature IDs
            var partData = mShapeModel
                            .ShapeParts
                            .SelectMany(p => p.Children)
                            .ToList();
            // Parts are appended after all children, so in one pass the children are numbered
            // before their parents.
            partData.AddRange(mShapeModel.ShapeParts);

            // Update the parts
            foreach (var baby in partData.Where(baby => baby.ID < 0))
            {
                baby.PrivateProjectSetID(NextID);
            }
        }
        #endregion

        #region +  Change Functions & Properties  +
        /// <summary>
        /// Tells the pipeline that everything changed, then drops every cached result from
        /// flattening down. This must be paired with FinishModelChange.
        /// </summary>
        private void StartModelChange()
        {
            mPipeline.OnAllLevelChange();
            DeleteAllResults();
        }

        /// <summary>
        /// On success, numbers newly added parts, drops dimensions whose targets vanished,
        /// refreshes reports and restarts the whole pipeline. On an error none of this runs, so the
        /// results cleared by StartModelChange stay null until a later change or RestartAllWork.
        /// </summary>
        private Change FinishModelChange(string error)
        {
            if (error == null)
            {
                AssignIDs();
                RemoveOrphanedDimensions();
                mReportManager.OnChange();

                //Restart Analysis 
                mPipeline.StartAtBegining(); 
            }

            // ShapeBuilder does need to knw about this change
            return new Change(ChangeType.Data, error);
        }

        /// <summary>
        /// Keeps the flattening and simple-property results, because GetMeshingInput reads both.
        /// Drops the mesh and every stage after it.
        /// </summary>
        private void StartMeshChange()
        {
            mPipeline.OnMeshChange();
            DeleteFromMesh();
        }

        /// <summary>
        /// Restarts from meshing only on success. On an error the mesh and later results stay
        /// cleared.
        /// </summary>
        private Change FinishMeshChange(string error)
        {
            if (error == null)
            {
                mReportManager.OnChange();
                mPipeline.StartAtMesh();
            }

            // ShapeBuilder does care about this change
            return new Change(ChangeType.Data, error);
        }

        /// <summary>
        /// Clears the advanced, normal-stress and shear-flow results but keeps the mesh, since only
        /// those later stages read the load.
        /// </summary>
        private void StartLoadChange()
        {
            mPipeline.OnLoadLevelChange();
            DeleteFromAdvanced();
        }

        /// <summary>
        /// With an empty model the pipeline is not restarted even on success, so the load-stage
        /// results simply stay null.
        /// </summary>
        private Change FinishLoadChange(string error)
        {
            if (error == null)
            {
                mReportManager.OnChange();
                if (mShapeModel.ShapeParts.Any())
                    mPipeline.StartAtLoads();
            }

            // ShapeBuilder does care about this change
            return new Change(ChangeType.Data, error);
        }
        #endregion

        #region +  Properties  +

        /// <summary>Flag to indicate whether unrotation should be done automatically.  Or the user will rotate themselves.</summary>
        public bool AutoFlatten => mAutoFlatten;

        /// <summary>
        /// Fixed to +Y. Nothing in this class changes it.
        /// </summary>
        public Cartesian VerticalDirection => Cartesian.Y;

        #endregion

        #region +  External Changes  +

        /// <summary>
        /// Flattening reads mAutoFlatten through GetFlatteningInput, so the flag is set inside a
        /// full model change and the pipeline restarts from the beginning.
        /// </summary>
        public Change ToggleAutoFlatten(bool value)
        {
            // Restart Analysis 
            StartModelChange();
            mAutoFlatten = value;

            return FinishModelChange(null);
        }


        /// <summary>Delete the selected objects</summary>
        /// <returns>Error messages</returns>
        public Change RemoveSelectedItems()
        {
            // A full model change, with its pipeline restart, happens only when a shape part is
            // selected. Removing only annotations or dimensions just refreshes the reports.
            bool haveShapeSelection = this.HaveSelectedShapes();
            if (haveShapeSelection) { StartModelChange(); }

            // Remove Annotations, Going backwards so don't mess up anything
            for (int i = mAnnotations.Count - 1; 0 <= i; i--)
            {
                var ann = mAnnotations[i];
                if (!ann.IsSelected) continue;

                ann.PrivateProjectSetID(-1);
                mAnnotations.Remove(ann);
            }

            // Removed shape features -- selected only
            mShapeModel.RemoveSelectedParts();

            // Remove Dimensions (make sure they are not valid for whatever reason)
            for (int i = mDimensions.Count - 1; 0 <= i; i--)
            {
                var dim = mDimensions[i];
                // A dimension is removed when it is selected or when IsValid returns a message.
                // For example, an unselected dimension whose IsValid reports a problem is dropped
                // here as well.
                if (!dim.IsSelected && dim.IsValid() == null) continue;

                dim.PrivateProjectSetID(-1);
                mDimensions.Remove(dim);
            }

            // Finish up and report
            if (haveShapeSelection)
                FinishModelChange(null);
            else
                mReportManager.OnChange();

            return new Change(ChangeType.Data);
        }
        #endregion

        #region +  Selection  +

        /// <summary>Do any of the objects have Selected == true</summary>
        public bool HaveSelection => this.SelectedItems.Any();

        /// <summary>Selected objects.</summary>
        public IEnumerable<BaseData> SelectedItems => this.SelectableItems.Where(i => i.IsSelected);

        /// <summary>Uncheck all the Selection Boxes.</summary>
        public Change UnselectAllData()
        {
            // The selection rules live in the SBSelection singleton and work over the full
            // SelectableItems list. The report manager is notified through Tee before the Change
            // is returned.
            return SBSelection.Instance
                              .UnselectAllData(this.SelectableItems)
                              .Tee(mReportManager.OnChange);
        }

        /// <remarks>This will not take into account protected item selection, because of BuildDatabase.</remarks>
        public Change InvertSelection()
        {
            return SBSelection.Instance
                              .InvertSelection(this.SelectableItems)
                              .Tee(mReportManager.OnChange);
        }

        /// <summary>
        /// isCtrlKeyDown is passed through unchanged to SBSelection, which decides how the given
        /// items combine with the current selection.
        /// </summary>
        public Change ChangeSelection(IEnumerable<BaseData> list, bool isCtrlKeyDown)
        {
            return SBSelection.Instance
                              .ChangeSelection(this.SelectableItems, list, isCtrlKeyDown)
                              .Tee(mReportManager.OnChange);
        }

        /// <summary>
        /// Same as the list overload for a single item, adding the shift-key state.
        /// </summary>
        public Change ChangeSelection(BaseData item, bool isCtrlKeyDown, bool isShiftKeyDown)
        {
            return SBSelection.Instance
                              .ChangeSelection(this.SelectableItems, item, isCtrlKeyDown, isShiftKeyDown)
                              .Tee(mReportManager.OnChange);
        }

        public Change SelectNextShape(bool previous)
        {
            this.InternalSelectNextShape(previous);
            mReportManager.OnChange();
            // This change type is important, because it can add a new shape to the selection without deselecting
            //  the active shape(s).  If we treat this change as ChangeType.Data, it'll remove the selection extra
            return new Change(ChangeType.Selection);
        }

        /// <summary>
        /// Example with parts A, B, C and B selected, going forward: B sets foundSelection, and C
        /// is the next unselected part, so C is chosen. If C were selected, the first pass ends
        /// without a match and the second pass chooses A. If every part is selected, or none is,
        /// both passes end without a match and the code falls through to the first part (the last
        /// part when previous is true).
        /// </summary>
        private void InternalSelectNextShape(bool previous)
        {
            // Typed as IEnumerable so that Reverse binds to Enumerable.Reverse, which returns a
            // reversed sequence. It does not reorder the model's own collection in place.
            var list = (IEnumerable<StructuralSectionPart>)this.Model.ShapeParts;
            if (previous) list = list.Reverse();

            // Loop twice, so if the end or beginning is selected, we'll start again from the beginning on the second loop
            bool foundSelection = false;
            for (int i = 1; i <= 2; i++)
            {
                foreach (var l in list)
                {
                    // We've already found the selection we're looking to replace
                    //  check to make sure it is not the last one selected,
                    //  if not, replace the next one that's not selected with 
                    //  selection.
                    if (foundSelection && !l.IsSelected)
                    {
                        // Returning here skips the fallback below.
                        ChangeSelection(l, false, false);
                        return;
                    }

                    // Set this to true if we're at the end of a forward or a reverse search,
                    //  then we'll replace the first one in the list, or the last one in the list
                    foundSelection |= l.IsSelected;
                }
            }

            // Nothing is selected or we never found it
            var first = list.FirstOrDefault();
            // With no parts, nothing changes.
            if (first != null)
            {
                ChangeSelection(first, false, false);
            }
        }

        /// <summary>
        /// Rebuilt on each access in this order: parts, then part and fixed dimension targets, then
        /// annotations, then dimensions. Callers that read it repeatedly pay for a new list each
        /// time.
        /// </summary>
        public IReadOnlyList<BaseData> SelectableItems =>
            mShapeModel.ShapeParts
                       .Concat<BaseData>(this.AllProjectDimensionTargets)
                       .Concat(mAnnotations)
                       .Concat(mDimensions)
                       .ToList();
        #endregion

        #region +  Shape Management (not properties)  +
        /// <summary>
        /// Exposes the model read-only. Edits go through the Change-returning methods.
        /// </summary>
        public IReadOnlyModel Model => mShapeModel;

        /// <summary>
        /// On success the model appends the new part, so Last() is that part, and it is selected
        /// before FinishModelChange restarts the pipeline. SelectionToo tells the caller that the
        /// selection changed as well.
        /// </summary>
        public Change AddShape(IXRARIX.Data.Shapes.ISection section, double x, double y, bool zeroIfFirst)
        {
            StartModelChange();

            // This will make a fresh shape
            string error = mShapeModel.AddShapePart(section, x, y, zeroIfFirst);

            // Select it
            if (error == null)
            {
                // Get the latest shape and select it
                var part = mShapeModel.ShapeParts.Last();
                // ChangeSelection also refreshes the reports through Tee.
                ChangeSelection(part, false, false);
            }

            // Finish up and care about the changes
            var retValue = FinishModelChange(error);
            retValue.SelectionToo = !retValue.HasError;
            return retValue;
        }

        /// <summary>
        /// Same flow as the section overload, but the part comes from a boundary point list.
        /// </summary>
        public Change AddShape(IEnumerable<IPoint3D> boundary)
        {
            StartModelChange();

            // This will make a fresh shape
            string error = mShapeModel.AddShape(boundary);

            // Select it
            if (error == null)
            {
                // Get the latest shape and select it
                var part = mShapeModel.ShapeParts.Last();
                ChangeSelection(part, false, false);
            }

            // Finish up and care about the changes
            var retValue =  FinishModelChange(error);
            retValue.SelectionToo = !retValue.HasError;
            return retValue;
        }

        /// <summary>
        /// Clears the selection before adding, so the new parts do not join an existing selection.
        /// This overload does not select the new parts.
        /// </summary>
        public Change AddShapes(IEnumerable<StructuralSectionPart> parts)
        {
            // This will make a fresh shape
            StartModelChange();
            UnselectAllData();
            string error = mShapeModel.AddShapes(parts);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// ModifyShapePart applies the template's values to the existing part and returns an error
        /// message or null.
        /// </summary>
        public Change ModifyShape(StructuralSectionPart shape, StructuralSectionPart template)
        {
            // This will make a fresh shape
            StartModelChange();
            string error = mShapeModel.ModifyShapePart(shape, template);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Applies a whole modification set in one model change, so the pipeline restarts once
        /// rather than once per part.
        /// </summary>
        public Change ModifyShapes(ModificationSet<StructuralSectionPart> shapes)
        {
            // This will make a fresh set of shapes
            StartModelChange();
            string error = mShapeModel.ModifyShapeParts(shapes);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Overload for parametric parts, whose template is a parametric shape rather than another
        /// part.
        /// </summary>
        public Change ModifyShape(ParametricStructuralSectionPart shape, IXRARIX.Data.Shapes.Parametric.BaseParametricShape template)
        {
            // This will make a fresh set of shapes
            StartModelChange();
            string error = mShapeModel.ModifyShapePart(shape, template);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Each tuple pairs an existing parametric part with its new parametric template.
        /// </summary>
        public Change ModifyShapes(IEnumerable<Tuple<ParametricStructuralSectionPart, IXRARIX.Data.Shapes.Parametric.BaseParametricShape>> shapes)
        {
            // This will make a fresh set of shapes
            StartModelChange();
            string error = mShapeModel.ModifyShapeParts(shapes);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Overload for parts built from a database section.
        /// </summary>
        public Change ModifyShape(DatabaseSectionPart shape, IXRARIX.Data.Shapes.Database.DB_Base template)
        {
            // This will make a fresh set of shapes
            StartModelChange();
            string error = mShapeModel.ModifyShapePart(shape, template);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// dx and dy are offsets from the current position, not a target location.
        /// </summary>
        public Change MoveShape(StructuralSectionPart shape, double dx, double dy)
        {
            // This will start the move is the shape can be moved
            StartModelChange();
            string error = mShapeModel.MoveShapePart(shape, dx, dy);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Unselects everything first, then moves the given parts by the same offset.
        /// </summary>
        public Change MoveShapes(IEnumerable<StructuralSectionPart> parts, double dx, double dy)
        {
            // This will start the move is the shape can be moved
            StartModelChange();
            UnselectAllData();
            string error = mShapeModel.MoveShapes(parts, dx, dy);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// The model works on its own selected parts. The project only wraps the call in a model
        /// change.
        /// </summary>
        public Change SnapSelected(SnapMethod snapMethod)
        {
            StartModelChange();
            string error = mShapeModel.SnapSelected(snapMethod);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// As with SnapSelected, the model decides which parts move and how.
        /// </summary>
        public Change AlignSelected(AlignmentMethod alignmentMethod)
        {
            StartModelChange();
            string error = mShapeModel.AlignSelected(alignmentMethod);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// large and bump are passed straight to the model, which chooses the step size.
        /// </summary>
        public Change MoveSelected(MovementMethod movementMethod, bool large, double bump)
        {
            // This will start the move is the shape can be moved
            StartModelChange();
            string error = mShapeModel.MoveSelected(movementMethod, large, bump);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Spacing is computed by the model over the selected parts.
        /// </summary>
        public Change SpaceEvenly(SpacingMethod spacingMethod)
        {
            StartModelChange();
            string error = mShapeModel.SpaceEvenly(spacingMethod);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Only the first selected part in model order is rotated, about its own Location. With
        /// reverse true, alpha 0.5 becomes -0.5. When nothing is selected, an error is returned
        /// without touching the pipeline or the results.
        /// </summary>
        public Change RotateSelectedShape(bool reverse, double alpha)
        {
            var shape = mShapeModel.ShapeParts.FirstOrDefault(s => s.IsSelected);
            if (shape != null)
            {
                if (reverse)
                    alpha *= -1.0;

                return RotateShape(shape, alpha, shape.Location);
            }

            return new Change(ChangeType.Data, "No shape was selected to rotate");
        }

        /// <summary>
        /// Rotates about any point, not only the part's location.
        /// </summary>
        public Change RotateShape(StructuralSectionPart shape, double alpha, IPoint3D pointOfRotation)
        {
            StartModelChange();
            string error = mShapeModel.RotateShapeAboutPoint(shape, alpha, pointOfRotation);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// The model chooses which parts rotate about the point.
        /// </summary>
        public Change RotateAboutPoint(double alpha, IPoint3D pointOfRotation)
        {
            // This will back up the shape(s) and then move them
            StartModelChange();
            string error = mShapeModel.RotateAboutPoint(alpha, pointOfRotation);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// The centroid is read before StartModelChange, which clears every cached analysis result.
        /// The model receives all targets and that centroid.
        /// </summary>
        public Change RotateToHorizontal()
        {
            var centroid = this.Centroid();
            StartModelChange();
            string error = mShapeModel.RotateToHorizontal(this.AllProjectDimensionTargets, centroid);
            return FinishModelChange(error);
        }

        /// <summary>
        /// Mirrors RotateToHorizontal, including reading the centroid before the results are
        /// cleared.
        /// </summary>
        public Change RotateToVertical()
        {
            var centroid = this.Centroid();
            StartModelChange();
            string error = mShapeModel.RotateToVertical(this.AllProjectDimensionTargets, centroid);
            return FinishModelChange(error);
        }

        public Change RemoveShape(StructuralSectionPart shape)
        {
            // This will build a model without the shape. If it doesn't throw or leave
            //  the model empty, the change will go through.
            StartModelChange();
            string error = mShapeModel.RemoveShapePart(shape);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// The Boolean operations below act on the model's current selection, and each is wrapped
        /// in a full model change.
        /// </summary>
        public Change MergeSelectedShapes()
        {
            StartModelChange();
            string error = mShapeModel.MergeSelectedShapes();

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        public Change IntersectSelectedShapes()
        {
            StartModelChange();
            string error = mShapeModel.IntersectSelectedShapes();

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        public Change SubtractSelectedShapes()
        {
            StartModelChange();
            string error = mShapeModel.SubtractSelectedShapes();

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// offset and splitHorizontally are passed to the model, which decides where the cut lies.
        /// </summary>
        public Change SplitSelectedShapes(double offset, bool splitHorizontally)
        {
            StartModelChange();
            string error = mShapeModel.SplitSelectedShapes(offset, splitHorizontally);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Each selected part gets a cloned template with the hole flag flipped, applied through
        /// ModifyShapePart. The loop stops at the first error. Parts handled earlier keep their
        /// change, since nothing here rolls them back.
        /// </summary>
        public Change ToggleSelectedShapeHole()
        {
            StartModelChange();

            // For each selected shape, try to toggle "isAHole"
            string error = null;
            foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
            {
                var template = part.Clone();
                template.IsAHole = !template.IsAHole;
                error = mShapeModel.ModifyShapePart(part, template);
                if (error != null) break;
            }

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Unlike the other toggles, this is not wrapped in Start/FinishModelChange. The pipeline
        /// is not restarted, results are kept, IDs are not reassigned and reports are not
        /// refreshed.
        /// </summary>
        public Change ToggleSelectedShapeLock()
        {
            // For each selected shape, try to toggle "isLocked"
            string error = null;
            foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
            {
                var template = part.Clone();
                template.IsLocked = !template.IsLocked;
                error = mShapeModel.ModifyShapePart(part, template);
                if (error != null) break;
            }

            // Finish up and care about the changes
            return new Change(ChangeType.Data, error);
        }

        /// <summary>
        /// Same per-part loop and stop-at-first-error rule as ToggleSelectedShapeHole.
        /// </summary>
        public Change MirrorSelectedShapes()
        {
            StartModelChange();

            // For each selected shape, try to toggle "isMirrored"
            string error = null;
            foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
            {
                var template = part.Clone();
                template.IsMirrored = !template.IsMirrored;
                error = mShapeModel.ModifyShapePart(part, template);
                if (error != null) break;
            }

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Adds PI to RotationAngle, so the angle is in radians and is not wrapped: 0.3 becomes
        /// about 3.44, and a second flip gives about 6.58. Mirroring is toggled in the same
        /// template.
        /// </summary>
        public Change FlipSelectedShapes()
        {
            StartModelChange();

            // For each selected shape, try to rotate by 180 degrees and toggle "isMirrored"
            string error = null;
            foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
            {
                var template = part.Clone();
                template.RotationAngle += System.Math.PI;
                template.IsMirrored = !template.IsMirrored;

                error = mShapeModel.ModifyShapePart(part, template);
                if (error != null) break;
            }

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// The model builds the array from its own settings and selection.
        /// </summary>
        public Change GenerateShapeArray()
        {
            StartModelChange();
            string error = mShapeModel.GenerateShapeArray();

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        public Change GeneratePolarShapeArray()
        {
            StartModelChange();
            string error = mShapeModel.GeneratePolarShapeArray();

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Reverses a generated array back into separate parts inside the model.
        /// </summary>
        public Change ExplodeShapeArray()
        {
            StartModelChange();
            string error = mShapeModel.ExplodeShapeArray();

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Moves every shape by the negative centroid. A centroid of (2.5, -1) moves all parts by
        /// (-2.5, 1), which puts the centroid at the origin. When the centroid is unknown, the
        /// error is returned before any change starts, so the results are kept.
        /// </summary>
        public Change ZeroTheCentroid()
        {
            var centroid = this.Centroid();
            if (centroid == null) 
                return new Change(ChangeType.Data, "Centroid location is unknown, wait for results to process.");

            StartModelChange();
            string error = mShapeModel.MoveAllShapes(-centroid.X, -centroid.Y);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Shear-flow locations are read only by GetShearFlowInput, so a load-level change is
        /// enough and the mesh is kept.
        /// </summary>
        public Change ModifyShearFlowLocations(ShearFlowLocations shearFlowLocations)
        {

            StartLoadChange();
            // For each shape, try to update the shear flow locations
            string error = mShapeModel.ModifyShearFlowLocations(shearFlowLocations);

            return FinishLoadChange(error);
        }

        /// <summary>
        /// The base material feeds the simple, normal-stress and shear-flow inputs, so the whole
        /// pipeline restarts.
        /// </summary>
        public Change ChangeBaseMaterial(IXRARIX.Data.Materials.Material material)
        {
            StartModelChange();

            string error = mShapeModel.ChangeBaseMaterial(material);

            // Finish up and care about the changes
            return FinishModelChange(error);
        }

        /// <summary>
        /// Stores references to the selected parts themselves. Cloning waits until
        /// PasteCopiedShapes. With no selection the buffer becomes null, so HaveCopyPasteShapes
        /// turns false.
        /// </summary>
        public void CopySelectedShapes()
        {
            mCopyPasteShapes = null;
            if (this.HaveSelectedShapes())
            {
                mCopyPasteShapes = new List<StructuralSectionPart>();
                foreach( var part in Model.ShapeParts)
                {
                    if( part.IsSelected)
                    {
                        mCopyPasteShapes.Add( part );
                    }
                }
            }
        }

        /// <summary>
        /// The null-conditional comparison is false when the buffer is null.
        /// </summary>
        public bool HaveCopyPasteShapes => (mCopyPasteShapes?.Count > 0);

        /// <summary>
        /// Copies are offset right by half the largest X length and down by half the largest Y
        /// length. With maxima of 4 and 6, a part at (1, 1) is pasted at (3, -2). The buffer is not
        /// changed, so pasting again puts new copies at the same spot. Each name gets "!" appended.
        /// </summary>
        public Change PasteCopiedShapes()
        {
            if (this.HaveCopyPasteShapes)
            {
                var parts = new List<StructuralSectionPart>();
                double xOffset = mCopyPasteShapes.Max(s => s.MaximumLengthX) / 2;
                double yOffset = mCopyPasteShapes.Max(s => s.MaximumLengthY) / 2;
                foreach (StructuralSectionPart part in mCopyPasteShapes)
                {
                    StructuralSectionPart newTemplate = part.Clone();                    
                    newTemplate.Name = newTemplate.Name + "!";
                    // Only X and Y are carried over into the new location.
                    newTemplate.Location = new Point3D(part.Location.X + xOffset, part.Location.Y - yOffset);
                    parts.Add(newTemplate);
                }
                return AddShapes(parts);
            }
            return new Change(ChangeType.Data);
        }

        #endregion

        #region +  Mesh Management  +

       /// <summary>
       /// Always within 0 to 10, because SetMeshRefinement rejects anything else.
       /// </summary>
       public double MeshRefinementRatio => mMeshRatio;

        /// <summary>
        /// Returns 0 until the simple properties exist. After that the value is derived from the
        /// ratio and the section area by MeshingThread.
        /// </summary>
        public double MaxElementArea
        {
            // Element Area is kind of outdated terminology, but it 
            // really orrigates from the maximum element area we want
            get
            {
                if (this.SimpleSectionProperties == null)
                    return 0;

                return MeshingThread.CalculateMaxAreaFromRatio(mMeshRatio, this.SimpleSectionProperties.Area);
            }
        }

        /// <summary>
        /// Accepts 0 through 10 inclusive and also stores the value as the shared default. A ratio
        /// of 12 returns the error message, and because the mesh results were already cleared, they
        /// stay empty until a valid change.
        /// </summary>
        public Change SetMeshRefinement(double ratio)
        {
            StartMeshChange();

            string error = null;
            if (ratio >= 0 && ratio <= 10)
            {
                mMeshRatio = ratio;
                SBSettings.DefaultMeshRatio = ratio;
            }
            else
            {
                error = "Mesh refinement ratio must be between 0 and 10";
            }

            // Finish up and care about the changes
            return FinishMeshChange(error);
        }

        public MesherOptions MeshOptions => mMeshOptions;

        /// <summary>
        /// The new options replace the old ones only when IsValid returns null or an empty string.
        /// </summary>
        public Change SetMesherOptions(MesherOptions newOptions)
        {
            // Start the mesh change
            StartMeshChange();

            // Set the new options
            string error = newOptions.IsValid();
            if (string.IsNullOrEmpty(error))
            {
                mMeshOptions = newOptions;
            }

            // Finish up and care about the changes
            return FinishMeshChange(error);
        }
        #endregion

        #region +  External Load Commands  +

        /// <summary>
        /// Returns the live load object. Edits should go through ModifyLoad so that the pipeline
        /// restarts.
        /// </summary>
        public Load Load => mLoad;

        /// <summary>
        /// Copies the template's values into the existing load object, so the load keeps its
        /// identity and ID. An invalid template leaves the load untouched but still clears the
        /// load-level results.
        /// </summary>
        public Change ModifyLoad(Load original, Load template)
        {
            Debugging.AssertObject(original, "original passed to ModifyAdvLoad");
            Debugging.AssertObject(template, "template passed to ModifyAdvLoad");

            // Start the load change
            StartLoadChange();

            // This will modify the load if its value applicable
            string error = template.IsValid();
            if (error == null) { original.PrivateProjectAssignment(template); }

            // Finish up and care about the changes
            return FinishLoadChange(error);
        }

        /// <summary>
        /// Read by GetNormalInput to choose plastic or elastic normal stresses.
        /// </summary>
        public bool WantPlastic => mWantPlastic;

        /// <summary>
        /// The flag is read only by the normal-stress stage, so a load-level restart is enough.
        /// </summary>
        public Change ModifyNormalStressMethod(bool wantPlastic)
        {
            // This will start the load change is the load can be changed
            StartLoadChange();

            mWantPlastic = wantPlastic;

            // Finish up and care about the changes
            return FinishLoadChange(null);
        }
        #endregion

        #region +  Dimensions & Annotations  +

        /// <summary>
        /// Holds only plain text annotations. Dimensions are kept in their own list.
        /// </summary>
        public IReadOnlyList<TextAnnotation> Annotations => this.mAnnotations;

        public IReadOnlyList<SBDimension> Dimensions => this.mDimensions;

        /// <summary>
        /// Resets the font only on dimensions, not on text annotations.
        /// </summary>
        public void UpdatePreferenceItems()
        {
            foreach (var dim in mDimensions)
            {
                dim.SetDefaultFont();
            }
        }

        /// <summary>
        /// Resolves only the seven fixed targets. Targets owned by parts are not in mTargetPoints,
        /// so they return null here. Corners come from the model extents: with minimum (0,0) and
        /// maximum (10,4), UpperLeft is (0,4,0) and LowerRight is (10,0,0).
        /// </summary>
        public IPoint3D GetTargetLocation(DimensionTarget target)
        {
            if (mTargetPoints.ContainsKey(target))
            {
                var limits = mShapeModel.Extents();
                switch (mTargetPoints[target])
                {
                    case SpecialPoints.UpperLeft:
                        return new Point3D(limits.MinimumPoint.X, limits.MaximumPoint.Y, 0);
                    case SpecialPoints.UpperRight:
                        return limits.MaximumPoint;
                    case SpecialPoints.LowerLeft:
                        return limits.MinimumPoint;
                    case SpecialPoints.LowerRight:
                        return new Point3D(limits.MaximumPoint.X, limits.MinimumPoint.Y, 0);
                    case SpecialPoints.Centroid:
                        // These three come from analysis helpers, so they depend on the results
                        // that are currently cached.
                        return this.Centroid();
                    case SpecialPoints.PNA:
                        return this.PNA();
                    case SpecialPoints.ShearCenter:
                        return this.ShearCenter();
                    default:
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Each SpecialPoints value maps to exactly one target set up in SetupDimensionTargets or
        /// read from file.
        /// </summary>
        public DimensionTarget CentroidTarget => mTargetPoints.FirstKeyForValue(SpecialPoints.Centroid);

        public DimensionTarget PNATarget => mTargetPoints.FirstKeyForValue(SpecialPoints.PNA);

        public DimensionTarget ShearCenterTarget => mTargetPoints.FirstKeyForValue(SpecialPoints.ShearCenter);

        /// <summary>
        /// Creates one target per SpecialPoints value, each taking the next ID. Called from the
        /// constructor, this gives IDs 2 to 8. Read replaces these targets with the ones saved in
        /// the file.
        /// </summary>
        private void SetupDimensionTargets()
        {
            mTargetPoints.Clear();
            // Setup Target Positions
            var t1 = new DimensionTarget(this);
            t1.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t1, SpecialPoints.UpperLeft);

            var t2 = new DimensionTarget(this);
            t2.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t2, SpecialPoints.UpperRight);

            var t3 = new DimensionTarget(this);
            t3.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t3, SpecialPoints.LowerLeft);

            var t4 = new DimensionTarget(this);
            t4.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t4, SpecialPoints.LowerRight);

            var t5 = new DimensionTarget(this);
            t5.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t5, SpecialPoints.Centroid);

            var t6 = new DimensionTarget(this);
            t6.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t6, SpecialPoints.PNA);

            var t7 = new DimensionTarget(this);
            t7.PrivateProjectSetID(NextID);
            mTargetPoints.Add(t7, SpecialPoints.ShearCenter);
        }

        /// <summary>
        /// Removes earlier auto-created dimensions first, so regenerating does not duplicate them.
        /// Despite the variable names, ul is the lower-left target, ur the lower-right and lr the
        /// upper-right. The first horizontal dimension therefore runs along the bottom edge and the
        /// vertical one up the right edge, and the four centroid dimensions split those spans. Each
        /// dimension is added only if the previous one raised no error.
        /// </summary>
        public Change GenerateTypicalDimensions()
        {
            RemoveAutoDimensions();
            var ul = mTargetPoints.FirstKeyForValue(SpecialPoints.LowerLeft);
            var ur = mTargetPoints.FirstKeyForValue(SpecialPoints.LowerRight);
            var lr = mTargetPoints.FirstKeyForValue(SpecialPoints.UpperRight);

            // Make Dimensions
            var horizontalTarget = new SBDimension(Dimension.Measure.Horizontal, ul, ur, null, true);
            // Give an initial offset
            horizontalTarget.MoveTextBy(0, -Dimension.DefaultPerpendicularOffset, 0);
            var retVal = AddAnnotation(horizontalTarget).ErrorMsg;

            if (retVal == null)
            {
                var verticalTarget = new SBDimension(Dimension.Measure.Vertical, lr, ur, null, true);
                // Give an initial offset
                verticalTarget.MoveTextBy(Dimension.DefaultPerpendicularOffset, 0, 0);
                retVal = AddAnnotation(verticalTarget).ErrorMsg;

                if (retVal == null)
                {
                    var c = mTargetPoints.FirstKeyForValue(SpecialPoints.Centroid);
                    var centroidHoriz = new SBDimension(Dimension.Measure.Horizontal, ul, c, null, true);
                    retVal = AddAnnotation(centroidHoriz).ErrorMsg;

                    if (retVal == null)
                    {
                        var centroidHorizExt = new SBDimension(Dimension.Measure.Horizontal, c, ur, null, true);
                        retVal = AddAnnotation(centroidHorizExt).ErrorMsg;
                        if (retVal == null)
                        {
                            var centroidVert = new SBDimension(Dimension.Measure.Vertical, c, ur, null, true);
                            retVal = AddAnnotation(centroidVert).ErrorMsg;
                            if (retVal == null)
                            {
                                var centroidVertExt = new SBDimension(Dimension.Measure.Vertical, lr, c, null, true);
                                retVal = AddAnnotation(centroidVertExt).ErrorMsg;
                            }
                        }
                    }
                }
            }

            return new Change(ChangeType.Data, retVal);
        }

        /// <summary>
        /// The guidance message is preset and is replaced by the result, which is null on success.
        /// Any exception from building the dimension becomes the Change's error message instead of
        /// propagating.
        /// </summary>
        public Change CreateDimensionFromSelectedTargets(Dimension.Measure type)
        {
            string msg;
            try
            {
                if (type == Dimension.Measure.Angular)
                {
                    msg = "Please select three points or corners for creating an angle dimension, with center point 2nd.";
                    var center = this.CenterDimensionTarget;
                    if (center != null)
                    {
                        msg = this.CreateDimensionFromSelected(type, center);
                    }
                }
                else
                {
                    msg = "Please select two points or corners before creating a dimension.";
                    if (this.HaveTwoSelectedDimensionTargets())
                    {
                        msg = this.CreateDimensionFromSelected(type);
                    }
                }
            }
            catch (Exception e)
            {
                msg = $"Failed to Add Dimension: {e.Message}";
            }

            return new Change(ChangeType.Data, msg);
        }

        /// <summary>
        /// IsValid is checked first, and through ?? AddAnnotation runs only when validation
        /// returned null.
        /// </summary>
        public Change AddDimension(DimensionTarget start, DimensionTarget center, DimensionTarget end)
        {
            var dim = new SBDimension(Dimension.Measure.Angular, start, end, center, false);
            var msg = dim.IsValid() ?? AddAnnotation(dim).ErrorMsg;

            return new Change(ChangeType.Data, msg);
        }

        /// <summary>
        /// Takes the second target in selection order. With selection times 5, 2 and 9, the order
        /// is 2, 5, 9, so the target selected at time 5 is the centre. Returns null unless exactly
        /// the three-target check passes.
        /// </summary>
        private DimensionTarget CenterDimensionTarget
        {
            get
            {
                DimensionTarget centerDimTarget = null;
                if (this.HaveThreeSelectedDimensionTargets())
                {
                    centerDimTarget = this.AllProjectDimensionTargets
                                          .Where(d => d.IsSelected)
                                          .OrderBy(d => d.SelectionTime)
                                          .ToList()[1];
                }
                return centerDimTarget;
            }
        }

        /// <summary>
        /// Takes the first two selected targets in AllProjectDimensionTargets order, not selection
        /// order, and skips the centre. If fewer than two are found, it returns null without adding
        /// anything.
        /// </summary>
        private string CreateDimensionFromSelected(Dimension.Measure type, DimensionTarget center = null)
        {
            string msg = null;
            DimensionTarget start = null;
            DimensionTarget end = null;
            double firstX = 0, secondX = 0, firstY = 0, secondY = 0;

            foreach (var dimTarget in this.AllProjectDimensionTargets)
            {
                if (!ReferenceEquals(dimTarget, center) && dimTarget.IsSelected)
                {
                    if (start == null)
                    {
                        start = dimTarget;
                        firstX = dimTarget.CurrentLocation.X;
                        firstY = dimTarget.CurrentLocation.Y;
                    }
                    else
                    {
                        end = dimTarget;
                        secondX = dimTarget.CurrentLocation.X;
                        secondY = dimTarget.CurrentLocation.Y;
                        break;
                    }
                }
            }

            // For a horizontal dimension from (5,1) to (2,3), firstX > secondX swaps the ends so
            // it starts at (2,3). A vertical dimension between the same points keeps its order,
            // since 1 <= 3.
            if (end != null)
            {
                bool fromLeftToRight = true;
                // A non-horizontal dimension runs from the lower point to the upper, a horizontal
                // one from the left point to the right.
                if (Dimension.Measure.Horizontal != type)
                {
                    fromLeftToRight = firstY <= secondY;
                }
                else if (firstX > secondX)
                {
                    fromLeftToRight = false;
                }
                SBDimension dim = null;
                if (fromLeftToRight)
                {
                    dim = new SBDimension(type, start, end, center, false);
                }
                else
                {
                    dim = new SBDimension(type, end, start, center, false);
                }
                msg = dim.IsValid();
                if (msg == null)
                {
                    msg = AddAnnotation(dim).ErrorMsg;
                }
            }
            return msg;
        }


        /// <summary>
        /// Dimensions get an ID and are appended without a validity check or a selection change.
        /// Plain annotations must pass IsValid, and are then numbered, appended and selected, with
        /// SelectionToo set. Reports are refreshed in both cases.
        /// </summary>
        public Change AddAnnotation(TextAnnotation annotation)
        {
            Debugging.AssertObject(annotation, nameof(annotation));

            Change ret = new Change(ChangeType.Data);
            if (annotation is SBDimension dim)
            {
                // Adding the same instance twice is checked only through Debugging.
                Debugging.CheckCondition(!mDimensions.Contains(dim));
                dim.PrivateProjectSetID(NextID);
                mDimensions.Add(dim);
            }
            else
            {
                // Boiler plate Edits
                ret.ErrorMsg = annotation.IsValid();
                if (ret.ErrorMsg == null)
                {
                    Debugging.CheckCondition(!mAnnotations.Contains(annotation));
                    annotation.PrivateProjectSetID(NextID);
                    mAnnotations.Add(annotation);
                    ChangeSelection(annotation, false, false);
                    ret.SelectionToo = true;
                }
            }

            mReportManager.OnChange();
            return ret;
        }

        /// <summary>
        /// With no location given, the new annotation goes to the centroid when it is known and to
        /// the origin otherwise.
        /// </summary>
        public Change AddAnnotation(IPoint3D location)
        {
            if (location == null)
            {
                location = Point3D.Origin;
                var centroid = this.Centroid();
                // If it's a new project or a unit change, the centroid may not be available yet.
                if (centroid != null)
                {
                    location = centroid;
                }
            }
            var annotation = new TextAnnotation(location, "Replace with your text. \nDrag to position. \nChange font in Modify tab...");

            return AddAnnotation(annotation);
        }

        /// <summary>
        /// Copies the template's values into the existing annotation, keeping its identity and ID.
        /// Reports are refreshed even when the template is rejected.
        /// </summary>
        public Change ModifyAnnotation(TextAnnotation original, TextAnnotation template)
        {
            Debugging.AssertObject(original, "originalTextAnnotation");
            // Boiler plate stuff
            string errorMsg = template.IsValid();
            if (errorMsg == null)
            {
                original.PrivateProjectAssignment(template);
            }

            mReportManager.OnChange();
            return new Change(ChangeType.Data, errorMsg);
        }

        /// <summary>
        /// Movements within DoubleUtility.Tolerance on both axes are ignored. The ID is set to -1
        /// only for the duration of the move and then restored, so the annotation keeps its
        /// original ID. Always returns null.
        /// </summary>
        public string MoveAnnotation(TextAnnotation original, double dx, double dy)
        {
            Debugging.AssertObject(original, "originalTextAnnotation");
            if (System.Math.Abs(dx) > DoubleUtility.Tolerance || System.Math.Abs(dy) > DoubleUtility.Tolerance)
            {
                var id = original.ID;
                original.PrivateProjectSetID(-1);
                original.MoveTextBy(dx, dy, 0);
                original.PrivateProjectSetID(id);
            }

            // Make sure the report is up to date
            mReportManager.OnChange();
            // Return null on success
            return null;
        }

        /// <summary>
        /// Uses the runtime type to pick the list, so a dimension passed as a TextAnnotation is
        /// still removed from mDimensions. The ID becomes -1 whether or not the item was in a list.
        /// </summary>
        public string RemoveAnnotation(TextAnnotation original)
        {
            Debugging.AssertObject(original, "originalTextAnnotation");
            original.PrivateProjectSetID(-1);
            if (original is SBDimension dim)
            {
                mDimensions.Remove(dim);
            }
            else
            {
                mAnnotations.Remove(original);
            }
            mReportManager.OnChange();
            //Return null on success
            return null;
        }

        /// <summary>
        /// Part-owned targets come first, followed by the seven fixed targets. A new list is built
        /// on each call.
        /// </summary>
        public IReadOnlyList<DimensionTarget> AllProjectDimensionTargets
        {
            get
            {
                return mShapeModel.ShapeParts
                                  .SelectMany(p => p.DimensionTargets)
                                  .Concat(mTargetPoints.Keys)
                                  .ToList();
            }
        }

        /// <summary>
        /// With no parts left, every dimension is dropped, even those on fixed targets. Otherwise,
        /// any dimension that references a target no longer in the project is removed. For example,
        /// deleting a part removes its corner targets, and so also every dimension attached to
        /// them.
        /// </summary>
        private void RemoveOrphanedDimensions()
        {
            if (mShapeModel.ShapeParts.Count() == 0)
            {
                // Empty model, so clear the dimensions and return
                mDimensions.Clear();
                return;
            }

            if (mDimensions != null && mDimensions.Count > 0)
            {
                var projectTargets = this.AllProjectDimensionTargets;

                var dimTargs = mDimensions.SelectMany(d => d.Targets)
                                          .Distinct();
                var orphans = dimTargs.Except(projectTargets);
                mDimensions.RemoveAll(d => orphans.Intersect(d.Targets).Any());
            }
        }

        /// <summary>
        /// Removes only dimensions flagged as auto-created. User dimensions stay.
        /// </summary>
        private void RemoveAutoDimensions()
        {
            mDimensions.RemoveAll(d => d.IsAutoCreated);
        }

        #endregion

        #region +  Read & Write  +

        /// <summary>
        /// The field order here must match Read exactly. The version is written first and last so
        /// that Read can check the stream ends where expected. Orphaned dimensions are pruned
        /// before saving, which also changes the live project.
        /// </summary>
        public void Write(BinaryWriter stream)
        {
            stream.Write(CURRENT_VERSION);
            stream.Write(mNextID);
            mShapeModel.Write(stream);
            stream.Write(mMeshRatio);
            mLoad.Write(stream);

            // Special Points
            stream.Write(mTargetPoints.Count);
            foreach (var t in mTargetPoints.Keys)
            {
                t.Write(stream);
                stream.Write((int)mTargetPoints[t]);
            }

            RemoveOrphanedDimensions();
            // Counts are written as Int16, so the format holds at most 32767 dimensions and 32767
            // annotations.
            stream.Write((Int16)mDimensions.Count);
            foreach (var d in mDimensions)
            {
                d.Write(stream);
            }

            stream.Write((Int16)mAnnotations.Count);
            foreach (var a in mAnnotations)
            {
                a.Write(stream);
            }

            // Report
            mReportManager.Write(stream);

            // Some Changes in 2018
            stream.Write(mAutoFlatten);
            mMeshOptions.Write(stream);
            stream.Write(mWantPlastic);

            // Make sure the end of the project is included
            stream.Write(CURRENT_VERSION);
        }

        /// <summary>
        /// Reads fields in Write's order, gating older layouts by version. A file at version
        /// 20180101 skips the shape-generator integers and the old analysis-manager block, but does
        /// read the report. Because it is below 20180123, it gets AutoFlatten true and the default
        /// mesher options, and because it is below 20250915, WantPlastic false. Always returns
        /// null.
        /// </summary>
        public string Read(BinaryReader stream)
        {
            DeleteAllResults();

            int version = Core.Interfaces.ReadFile.CheckVersion(stream, nameof(ShapeProject), CURRENT_VERSION);

            mNextID = stream.ReadInt32();
            mShapeModel.Read(stream, this);
            // Files older than 20171230 have an extra integer after the model and another after
            // the load. Both are read and discarded.
            if (version < 20171230) stream.ReadInt32(); //signature for shape Generator
            mMeshRatio = stream.ReadDouble();
            mLoad.Read(stream, this);
            if (version < 20171230) stream.ReadInt32(); //signature for shape Generator

            if (version < 20171108)
            {
                // Thread Manager is not saved at Root level anymore
                int baggageVersion = Core.Interfaces.ReadFile.CheckVersion(stream, "ConcreteAnalysisManager", CURRENT_VERSION);
                // The old analysis-manager block is skipped using its own embedded version.
                Core.Interfaces.ReadFile.EatTheStream(stream, baggageVersion);
            }

            // Special Parts
            int cnt = stream.ReadInt32();
            // Read the target and special point pairs for the target dictionary
            mTargetPoints.Clear();
            // The fixed targets saved in the file replace those made in the constructor.
            // SpecialPoints values are stored as integers, so the enum order must stay stable.
            for (int i = 0; i < cnt; i++)
            {
                var t = new DimensionTarget(stream, this, this);
                var p = (SpecialPoints)stream.ReadInt32();
                mTargetPoints.Add(t, p);
            }

            // Dimensions and annotations
            mDimensions = new List<SBDimension>();
            mAnnotations = new List<TextAnnotation>();

            // Targets and the model are restored before the dimensions and annotations, which
            // receive this project as their reader context.
            Int16 numDims = stream.ReadInt16();
            for (int i = 0; i < numDims; i++)
            {
                var d = new SBDimension();
                d.Read(stream, this);
                mDimensions.Add(d);
            }

            Int16 numAnns = stream.ReadInt16();
            for (int i = 0; i < numAnns; i++)
            {
                var a = new TextAnnotation();
                a.Read(stream, this);
                mAnnotations.Add(a);
            }
            if (version < 20171108) stream.ReadInt16(); //Annotation file number
            // Reports are cleared before reading, so files older than 20171227 open with no
            // project reports.
            mReportManager.ClearProjectReports();

            if (version >= 20171227)
            {
                mReportManager.Read(stream);
            }

            // Look to see if the project has these booleans
            mAutoFlatten = version >= 20180123 ? stream.ReadBoolean() : true;
            mMeshOptions = version >= 20180123 ? new MesherOptions(stream) : MesherOptions.Default;

            // Include the want plastic or elastic boolean
            mWantPlastic = version >= 20250915 && stream.ReadBoolean();

            // Make sure the end of the project is included
            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
            // mNextID was restored from the file, so parts still lacking an ID are numbered after
            // every saved ID.
            AssignIDs();
            return null;
        }

        /// <summary>
        /// Searches the model, then dimensions, then annotations, then fixed targets, and the first
        /// match wins. Returns null when nothing has the ID. SingleOrDefault throws if two fixed
        /// targets share an ID.
        /// </summary>
        public T FindObjectByID<T>(int id) where T : class, IID
        {
            // Check the shapes, special points, and dimensions
            object obj = mShapeModel.FindObjectByID<T>(id);
            if (obj == null)
            {
                // Look in the dimensions
                foreach (var dim in mDimensions)
                {
                    if (dim.ID == id)
                    {
                        obj = dim;
                        break;
                    }
                }
            }
            if (obj == null)
            {
                foreach (var ann in mAnnotations)
                {
                    if (ann.ID == id)
                    {
                        obj = ann;
                        break;
                    }
                }
            }
            if (obj == null)
            {
                obj = mTargetPoints.Keys.SingleOrDefault(p => p.ID == id);
            }
            var retValue = obj as T;
            Debugging.AssertCondition(obj == null || retValue != null, "object is wrong type?");

            return retValue;
        }

        /// <summary>
        /// Reads a 32-bit ID from the stream and resolves it with FindObjectByID, so the object
        /// must already be in the project.
        /// </summary>
        public T ReadProjectID<T>(BinaryReader stream) where T : class, IID
        {
            int id = stream.ReadInt32();
            return FindObjectByID<T>(id);
        }

        /// <summary>
        /// Matches exact runtime types only. For example, ObjectsByType&lt;TextAnnotation&gt;()
        /// leaves out SBDimension instances, and an interface type matches nothing. Only the fixed
        /// targets are searched, not those owned by parts.
        /// </summary>
        public IEnumerable<T> ObjectsByType<T>() where T : class, IID
        {
            return mShapeModel.ShapeParts
            .Concat<IID>(mShapeModel.ShapeParts.SelectMany(p => p.Children))
			.Concat(mDimensions)
			.Concat(mAnnotations)
			.Concat(mTargetPoints.Keys)
			.Where(obj => obj.GetType() == typeof(T))
			.Select(obj => (T)obj)
			.ToList();
        }

        /// <summary>
        /// Has no effect on the project.
        /// </summary>
        public void SetObject(IID obj)
        { 
            //called during report activation
        }

        /// <summary>
        /// Has no effect on the project.
        /// </summary>
        public void SetWarning(string msg)
        {
			//called during report activation
        }

        #endregion

        #region +  Reporting  +

        public IProgramTextReport ActiveTextReport => mReportManager.ActiveTextReport;

        /// <summary>
        /// Each report is built over this project and handed to the report manager.
        /// </summary>
        public Change CreateFullProjectReport()
        {
            mReportManager.CreateReport(new FullReport(this));
            return new Change(ChangeType.ReportManipulation);
        }

        /// <summary>
        /// A null result is passed through to the basic report unchanged.
        /// </summary>
        public Change CreateBasicProjectReport(ResultDisplay? result)
        {
            mReportManager.CreateReport(new BasicReport(this, result));
            return new Change(ChangeType.ReportManipulation);
        }

        public Change SetActiveReportTable(string tableName)
        {
            mReportManager.ActiveReportSelectTable(tableName);
            return new Change(ChangeType.ReportTableSelection);
        }

        /// <summary>
        /// The change object goes to the report manager before it is returned, so anything the
        /// manager sets on it reaches the caller.
        /// </summary>
        public Change ActiveReportRenameSelectedTable(string tableName)
        {
            Change change = new Change(ChangeType.ReportManipulation);
            mReportManager.ActiveReportRenameSelectedTable(tableName, change);
            return change;
        }

        public Change ActiveReportRearrangeTables(IReadOnlyList<IReportTable> includedTables)
        {
            mReportManager.ActiveReportRearrangeTables(includedTables);
            return new Change(ChangeType.ReportManipulation);
        }

        public Change ActiveReportAddTable(IReportTable table)
        {
            mReportManager.ActiveReportAddTable(table);
            return new Change(ChangeType.ReportManipulation);
        }

        public Change ActiveReportRemoveTable(IReportTable table)
        {
            mReportManager.ActiveReportRemoveTable(table);
            return new Change(ChangeType.ReportManipulation);
        }

        public Change ActiveReportWidthType(TableWidthType value)
        {
            mReportManager.ActiveReportWidthType(value);
            return new Change(ChangeType.ReportManipulation);
        }

        public Change ActiveReportGroupID(int value)
        {
            mReportManager.ActiveReportGroupID(value);
            return new Change(ChangeType.ReportManipulation);
        }

        public Change ActiveReportShowDescriptions(bool value)
        {
            mReportManager.ActiveReportShowDescriptions(value);
            return new Change(ChangeType.ReportManipulation);
        }

        /// <summary>
        /// Only the reports are refreshed, and no analysis restarts. The Window change type lets
        /// the caller redraw.
        /// </summary>
        public Change UnitsChange()
        {
            mReportManager.OnChange();
            return new Change(ChangeType.Window);
        }

        #endregion

        #region +  Analysis Commands  +

        /// <summary>
        /// These accessors return null until their stage has finished, and again after any Delete*
        /// call reaches that stage.
        /// </summary>
        public IReadOnlyList<IMeshArea> FlattenedModel => mFlatten?.Results;

        public SimpleProperties SimpleSectionProperties => mSimpleProps?.Results;

        public Mesh Mesh => mMesh?.Results;

        public IReadOnlyList<ElementInfo> ElementInfo => mMesh?.ElementInfo;

        public IXRARIX.FEA.ShapeAnalysis.AdvancedShapeProperties AdvSectionProperties => mAdvanced?.Properties;

        public IXRARIX.FEA.ShapeAnalysis.ShapeMeshResults MeshResults => mAdvanced?.MeshResults;

        public Core.Engineering.MeshResults.MeshResult NormalStresses => mNormal?.Results;

        public IReadOnlyList<ShearFlowPart> ShearFlow => mShearFlow?.Results;

        public EventTaskProgress Progress => mPipeline.ProgressReporter;

        public TaskInfo FlattenInfo => mFlatten?.TaskInfo;

        public TaskInfo SimplePropsInfo => mSimpleProps?.TaskInfo;

        public TaskInfo MeshInfo => mMesh?.TaskInfo;

        public TaskInfo AdvancedInfo => mAdvanced?.TaskInfo;

        public TaskInfo NormalStressInfo => mNormal?.TaskInfo;

        public TaskInfo ShearFlowInfo => mShearFlow?.TaskInfo;

        /// <summary>
        /// The Delete* methods form a chain: flatten, simple, mesh, advanced, normal, shear flow.
        /// Each clears its own stage and every later one. DeleteFromMesh, for example, keeps
        /// flattening and simple properties but clears the other four.
        /// </summary>
        private void DeleteAllResults()
        {
            // Basic Section Properties
            mFlatten = null;

            DeleteFromSimple();
        }

        private void DeleteFromSimple()
        {
            mSimpleProps = null;

            DeleteFromMesh();
        }

        private void DeleteFromMesh()
        {
            // Mesh Inputs
            mMesh = null;

            DeleteFromAdvanced();
        }

        private void DeleteFromAdvanced()
        {
            // Advanced Anaylsis Inputs
            mAdvanced = null;

            DeleteFromNormal();
        }

        private void DeleteFromNormal()
        {
            // Normal Stress Results
            mNormal = null;
            // Shear flow comes after normal stress in the chain, so clearing the normal stresses
            // also clears the shear flow.
            DeleteFromShearFlow();
        }

        private void DeleteFromShearFlow()
        {
            // Shear Flow Results
            mShearFlow = null;
        }

        #region +  Private Input Commands  +

        /// <summary>
        /// Each input is built from clones, so a running stage works on copies and not on the live
        /// model or load.
        /// </summary>
        internal FlattenInput GetFlatteningInput() =>
            new FlattenInput(GetParts(), this.mAutoFlatten);
        

        /// <summary>
        /// Needs the flattening result, because GetFlat and GetFlatParts read mFlatten.
        /// </summary>
        internal SimpleInput GetSimpleInput() =>
            new SimpleInput(GetParts(), GetFlat(), GetFlatParts(), this.mShapeModel.BaseMaterial);
        

        /// <summary>
        /// Needs both the flattened model and the simple properties, which is why a mesh-level
        /// change keeps them.
        /// </summary>
        internal MeshingInput GetMeshingInput() => 
            new MeshingInput(GetFlat(), SimpleSectionProperties, mMeshRatio, mMeshOptions);
        

        internal AdvancedInput GetAdvancedInput() => 
            new AdvancedInput(GetLoad(), GetFlat(), SimpleSectionProperties, Mesh);

        /// <summary>
        /// Also carries the shear centre and the plastic flag, so a change to either should restart
        /// this stage.
        /// </summary>
        internal NormalStressInput GetNormalInput() =>
            new NormalStressInput(this.mShapeModel.BaseMaterial, this.mMesh?.ElementInfo, 
                                  this.Mesh, this.SimpleSectionProperties, 
                                  this.GetLoad(), this.ShearCenter(), this.mWantPlastic);

        internal ShearFlowInput GetShearFlowInput() =>
            new ShearFlowInput(GetLoad(), GetFlatParts(), this.mShapeModel.ShearFlowLocations,
                               this.Mesh, this.mMesh?.ElementInfo, this.mShapeModel.BaseMaterial,
                               this.SimpleSectionProperties);

        private IEnumerable<StructuralSectionPart> GetParts() =>
            this.mShapeModel.ShapeParts
                            .Select(part => part.Clone());

        private IEnumerable<IMeshArea> GetFlat() =>
            this.FlattenedModel
                .Select(part => part.Clone());


        /// <summary>
        /// Reads mFlatten.Parts without a null check, so it may run only after flattening has
        /// produced a result.
        /// </summary>
        private IEnumerable<FlatPart> GetFlatParts() =>
            this.mFlatten.Parts
                .Select(part => new FlatPart(part.Name, part.Flat.Select(x => x.Clone()), part.Material));
        

        /// <summary>
        /// Copies mLoad, so later ModifyLoad calls do not alter a load already handed to the
        /// pipeline.
        /// </summary>
        private Load GetLoad() => 
            new Load(this.mLoad);

        #endregion


        #region +  Analysis Done Commands  +
        /// <summary>
        /// Each handler clears its own stage and everything after it before storing, so a new mesh,
        /// for example, drops advanced, normal and shear results computed from an older mesh.
        /// </summary>
        internal void FlatteningDone(FlattenResult result)
        {
            Done(ref mFlatten, result, DeleteAllResults, ChangeType.FlatteningDone);
        }

        internal void SimpleDone(SimpleResult result)
        {
            Done(ref mSimpleProps, result, DeleteFromSimple, ChangeType.SimpleAnalysisDone);
        }

        internal void MeshingDone(MeshingResult result)
        {
            Done(ref mMesh, result, DeleteFromMesh, ChangeType.MeshingDone);
        }

        internal void AdvancedDone(AdvancedResult result)
        {
            Done(ref mAdvanced, result, DeleteFromAdvanced, ChangeType.AdvancedAnalysisDone);
        }

        internal void NormalDone(NormalStressResult result)
        {
            Done(ref mNormal, result, DeleteFromNormal, ChangeType.NormalStressDone);
        }

        internal void ShearFlowDone(ShearFlowResult result)
        {
            Done(ref mShearFlow, result, DeleteFromShearFlow, ChangeType.ShearFlowDone);
        }

        /// <summary>
        /// The order matters. delete() nulls the field passed by ref along with later stages, then
        /// the new result is stored, and only then are reports and the messenger told.
        /// </summary>
        void Done<T>(ref T data, T newResult, Action delete, ChangeType change) where T: IPipelineResult
        {
            delete();
            data = newResult;
            TaskDone(newResult, change);
        }

        /// <summary>
        /// The error message is the heading of the task's error, or null when the result, its
        /// TaskInfo or its error is missing.
        /// </summary>
        private void TaskDone(IPipelineResult result, ChangeType type)
        {
            // Update any reports
            mReportManager?.OnChange();

            // Tell the interface that the problem is done
            Change theAnswer = new Change(type)
            {
                ErrorMsg = result?.TaskInfo?.Error?.Heading
            };
            mAnalysisMessenger(theAnswer);
        }
        #endregion

        #region +  Analysis Manipulation  +

        /// <summary>
        /// Clears every result and runs the full pipeline again.
        /// </summary>
        public void RestartAllWork()
        {
            DeleteAllResults();
            mPipeline.StartAtBegining();
        }

        /// <summary>
        /// Only notifies the pipeline. Cached results are kept.
        /// </summary>
        public void StopAllWork()
        {
            mPipeline.OnAllLevelChange();
        }

        /// <summary>
        /// Stops first, so no stage finishes into the freshly cleared fields, then clears every
        /// result.
        /// </summary>
        public void BlastAllWork()
        {
            // Turn off any work ahead of time
            StopAllWork();
            DeleteAllResults();
        }

        #endregion


        /// <summary>
        /// This will be used when being overwritten by another project
        /// </summary>
        /// <param name="other">The other shape project.</param>
        public void JumpToDesign(IProject other) => JumpAll(other);
       

        /// <summary>
        /// This will take over the results of the other project at each level of work, or restart all work
        /// </summary>
        /// <param name="_other">The shape project whose results are taken over</param>
        public void JumpAll(IProject _other)
        {
            // The cast throws for any project that is not a ShapeProject. The other project's
            // result objects are assigned to this project.
            var other = (ShapeProject)_other;
            BlastAllWork();

            this.mFlatten = other.mFlatten;
            this.mSimpleProps = other.mSimpleProps;
            this.mMesh = other.mMesh;
            this.mAdvanced = other.mAdvanced;
            this.mNormal = other.mNormal;
            this.mShearFlow = other.mShearFlow;

            // See if we can skip any calculations
            if (FlattenInfo != null && SimplePropsInfo != null &&
                MeshInfo != null && AdvancedInfo != null &&
                NormalStressInfo != null && ShearFlowInfo != null)
            {
                //we are done all work
                mPipeline.AssumeAnalysisDone();
            }
            else
            {
                // Resart work and warn that there're no results yet
                RestartAllWork();
            }
        }

        #region +  Active Pipeline  +
        //Private Class to keep track of active pipeline
        private readonly AnalysisPipeline mPipeline;
        /// <summary>
        /// Receives one Change per finished stage from TaskDone.
        /// </summary>
        private Action<Change> mAnalysisMessenger;
        #endregion
        #endregion

        #region +  Private Member Data  +
        /// <summary>
        /// Holds the last ID handed out. It is saved and restored so that IDs keep increasing
        /// across sessions.
        /// </summary>
        private int mNextID;

        /// <summary>
        /// The live model that every shape edit goes through.
        /// </summary>
        private StructuralSection mShapeModel;
        //for copy-paste function
        private List<StructuralSectionPart> mCopyPasteShapes;

        private Load mLoad;
        private double mMeshRatio;
        private bool mWantPlastic;

        //Added for annotations support (dimensions are a type of annotation)
        private List<SBDimension> mDimensions;
        private List<TextAnnotation> mAnnotations;
        //Targets and points they represent
        private readonly TargetDictionary<SpecialPoints> mTargetPoints;
        /// <summary>
        /// Written to file as integers by Write and read back by Read, so reordering or inserting
        /// members would change the meaning of saved files.
        /// </summary>
        private enum SpecialPoints
        {
            UpperLeft,
            UpperRight,
            LowerLeft,
            LowerRight,
            Centroid,
            PNA,
            ShearCenter
        }


        //Report Manager
        private ReportManager mReportManager;

        //Private members for analysis management
        private FlattenResult mFlatten;
        private SimpleResult mSimpleProps;
        private MeshingResult mMesh;
        private AdvancedResult mAdvanced;
        private NormalStressResult mNormal;
        private ShearFlowResult mShearFlow;

        private bool mAutoFlatten;
        private MesherOptions mMeshOptions;

        /// <summary>
        /// Written at both ends of each saved project. Read compares file versions numerically
        /// against thresholds such as 20250915, so a new field needs a larger value here and a
        /// matching gate in Read.
        /// </summary>
        private const int CURRENT_VERSION = 20250915;
        #endregion
    }
}
