/*
 * Holds one cross-section model together with its load, mesh settings, plastic-stress flag, text
 * annotations and dimensions, and keeps a staged background analysis in step with edits to them.
 * Each editing method brackets its work with a Start/Finish pair for the level it touches. Start
 * stops the pipeline and discards cached results from that stage onward. Finish, only on success,
 * refreshes reports and restarts the pipeline from that stage; the model-level Finish also assigns
 * IDs and drops orphaned dimensions. The pipeline pulls cloned inputs through the internal
 * Get...Input methods and returns results through the ...Done methods, which store them and post a
 * Change to the GUI messenger. Write and Read persist the state in one fixed field order, framed
 * by a version marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Core.Calculators;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Report;
using IXRARIX.Data.Reporting;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Data.Reporting;

namespace IXRARIX.ShapeBuilder.Data
{
	/// <summary>
	/// Class containing all of the information about the project, including sections and calculations
	/// </summary>
	public class ShapeProject : IReadOnlyProject, IReadReference, IDimensionTargetResolver, IProject<Change>, IProject
	{
		// IDs
		private int mNextID;

		// Model
		private StructuralSection mShapeModel;
		/// <summary>
		/// Holds the selected part objects themselves at copy time, not clones; PasteCopiedShapes
		/// clones them when pasting. Null or empty means nothing is available to paste, and the
		/// field is not serialized.
		/// </summary>
		[NonSerialized] private List<StructuralSectionPart> mCopyPasteShapes;

		// Load
		private Load mLoad;

		// Mesh
		private double mMeshRatio;

		// Analysis
		private bool mWantPlastic;

		// Annotations
		private List<SBDimension> mDimensions;
		/// <summary>
		/// Holds only plain text annotations. SBDimension instances go to mDimensions instead,
		/// because AddAnnotation and RemoveAnnotation choose the list by runtime type.
		/// </summary>
		private List<TextAnnotation> mAnnotations;

		// This is stored for both serialization and to manage the IDs
		private readonly TargetDictionary<SpecialPoints> mTargetPoints;

		// manages project outputs in a presentable form
		[NonSerialized] private ReportManager mReportManager;

		// Manages the sequencing of the analysis and execution of the tasks
		private readonly AnalysisPipeline mPipeline;

		// So we can send messages to the GUI when the pipeline finishes
		[NonSerialized] private Action<Change> mAnalysisMessenger;

		// The task results
		[NonSerialized] private FlattenResult mFlatten;
		/// <summary>
		/// A null in any of these result fields means that stage has not finished since it was last
		/// invalidated. The Delete* cascade nulls them in pipeline order: flatten, simple, mesh,
		/// advanced, normal, shear flow.
		/// </summary>
		[NonSerialized] private SimpleResult mSimpleProps;
		[NonSerialized] private MeshingResult mMesh;
		[NonSerialized] private AdvancedResult mAdvanced;
		[NonSerialized] private NormalStressResult mNormal;
		[NonSerialized] private ShearFlowResult mShearFlow;

		/// <summary>
		/// Passed into FlattenInput. Changing it through ToggleAutoFlatten counts as a full
		/// model-level change.
		/// </summary>
		private bool mAutoFlatten;
		/// <summary>
		/// Replaced only when MesherOptions.IsValid reports no error. Files older than the
		/// mesher-options version load MesherOptions.Default.
		/// </summary>
		private MesherOptions mMeshOptions;

		// Constructors
		public ShapeProject(Action<Change> analysisMessenger)
		{
			// NextID pre-increments, so the first ID handed out is 1. Here the load gets 1 and the
			// seven special dimension targets created by SetupDimensionTargets get 2 through 8.
			mNextID = 0;
			mShapeModel = new StructuralSection();
			mCopyPasteShapes = null;

			mLoad = new Load();
			mLoad.PrivateProjectSetID(NextID);

			// Starts from the global default, which SetMeshRefinement overwrites on every accepted
			// ratio, so the next new project starts from the last accepted value.
			mMeshRatio = SBSettings.DefaultMeshRatio;
			mWantPlastic = false;

			mDimensions = new List<SBDimension>();
			mAnnotations = new List<TextAnnotation>();
			mTargetPoints = new TargetDictionary<SpecialPoints>();
			// Must run after mTargetPoints exists and after the load has taken its ID, because
			// every target draws a new value from NextID.
			SetupDimensionTargets();

			mReportManager = new ReportManager(this);

			// Setup the analysis managers
			mPipeline = new AnalysisPipeline(this);
			// TaskDone invokes this delegate without a null check, so the constructor needs a
			// non-null messenger.
			mAnalysisMessenger = analysisMessenger;

			mAutoFlatten = true;
			mMeshOptions = MesherOptions.Default;

			// Manages the shape and analysis
			DeleteAllResults();
		}

		/// <summary>
		/// Reading this property has a side effect: each read increments the counter and returns
		/// the new value, so every evaluation consumes one ID. Evaluating it in a watch or log
		/// statement would skip IDs.
		/// </summary>
		private int NextID
		{
			get { return ++mNextID; }
		}

		/// <summary>
		/// Gives a fresh ID to every part and child whose ID is negative, which marks it as
		/// unassigned. Children are listed before their top-level parts, so they receive the lower
		/// numbers. For example, with mNextID at 10, a new part with two new children ends up with
		/// children 11 and 12 and the part 13.
		/// </summary>
		private void AssignIDs()
		{
			var nextIDAssignee = mShapeModel.ShapeParts
				.SelectMany(p => p.Children)
				.ToList();
			nextIDAssignee.AddRange(mShapeModel.ShapeParts);

			foreach (var baby in nextIDAssignee.Where(i => i.ID < 0))
				baby.PrivateProjectSetID(NextID);
		}

		/// <summary>
		/// Halts every pipeline level, then clears all cached results. If the matching
		/// FinishModelChange gets an error, nothing restarts, so results stay empty until a later
		/// successful change or RestartAllWork.
		/// </summary>
		private void StartModelChange()
		{
			// we are basically going all the way back to the beginning, so restart the analysis
			mPipeline.OnAllLevelChange();
			DeleteAllResults();
		}

		/// <summary>
		/// Always returns a Data change that carries the error. Only on success does it number new
		/// parts, drop dimensions whose targets no longer exist, refresh reports and restart the
		/// pipeline from flattening.
		/// </summary>
		private Change FinishModelChange(string error)
		{
			if (error == null)
			{
				// new shape parts get added
				AssignIDs();
				RemoveOrphanedDimensions();

				// Inform the report manager we changed
				mReportManager.OnChange();

				// Start the analysis again
				mPipeline.StartAtBegining();
			}

			return new Change(ChangeType.Data, error);
		}

		/// <summary>
		/// DeleteFromMesh nulls the mesh, advanced, normal and shear-flow results. Flattened
		/// geometry and simple properties survive, so a restart from the mesh stage can reuse them.
		/// </summary>
		private void StartMeshChange()
		{
			mPipeline.OnMeshChange();
			DeleteFromMesh();
		}

		private Change FinishMeshChange(string error)
		{
			if (error == null)
			{
				// Inform the report manager we changed
				mReportManager.OnChange();

				// Start the analysis again
				mPipeline.StartAtMesh();
			}

			return new Change(ChangeType.Data, error);
		}


		/// <summary>
		/// Clears advanced, normal and shear-flow results only. Flatten, simple properties and mesh
		/// stay cached for the restart at the load stage.
		/// </summary>
		private void StartLoadChange()
		{
			mPipeline.OnLoadLevelChange();
			DeleteFromAdvanced();
		}

		/// <summary>
		/// With no shape parts, the pipeline is left stopped even on success, so a load edit on an
		/// empty model starts no analysis.
		/// </summary>
		private Change FinishLoadChange(string error)
		{
			if (error == null)
			{
				// Inform the report manager we changed
				mReportManager.OnChange();

				if (mShapeModel.ShapeParts.Any())
				{
					// Start the analysis again
					mPipeline.StartAtLoads();
				}
			}

			return new Change(ChangeType.Data, error);
		}

		public bool AutoFlatten { get { return mAutoFlatten; } }

		public Cartesian VerticalDirection { get { return Cartesian.Z; } }

		/// <summary>
		/// Always finishes with a null error, so the pipeline restarts from flattening even when
		/// the value did not change.
		/// </summary>
		public Change ToggleAutoFlatten(bool value)
		{
			StartModelChange();
			mAutoFlatten = value;
			return FinishModelChange(null);
		}

		/// <summary>
		/// Analysis is reset only when shapes are selected. Removing only annotations or dimensions
		/// just refreshes reports.
		/// </summary>
		public Change RemoveSelectedItems()
		{
			var haveShapes = this.HaveSelectedShapes();
			if (haveShapes)
				StartModelChange();

			// Iterates backwards so that removing the current item leaves the indices still to be
			// visited unchanged.
			for (var i = mAnnotations.Count - 1; i >= 0; --i)
			{
				var anno = mAnnotations[i];
				if (anno.IsSelected)
				{
					anno.PrivateProjectSetID(-1);
					mAnnotations.Remove(anno);
				}
			}

			// Parts are removed before the dimension loop, so a dimension's IsValid check sees the
			// post-removal model, and dimensions that became invalid are removed together with the
			// selected ones.
			mShapeModel.RemoveSelectedParts();

			for (var i = mDimensions.Count - 1; i >= 0; --i)
			{
				var dim = mDimensions[i];
				if (dim.IsSelected || dim.IsValid() != null)
				{
					dim.PrivateProjectSetID(-1);
					mDimensions.Remove(dim);
				}
			}

			// The Finish result is discarded, so the returned Change never carries an error from
			// it.
			if (haveShapes)
				FinishModelChange(null);
			else
				mReportManager.OnChange();

			return new Change(ChangeType.Data);
		}

		public bool HaveSelection	{	get { return SelectedItems.Any(); }	}

		public IEnumerable<BaseData> SelectedItems
		{ get { return SelectableItems.Where(i => i.IsSelected); } }

		public Change UnselectAllData()
		{
			// These four selection methods pass a freshly built SelectableItems list to the shared
			// SBSelection instance and chain mReportManager.OnChange through Tee.
			return SBSelection.Instance.UnselectAllData(SelectableItems).Tee(mReportManager.OnChange);
		}
		public Change InvertSelection()
		{
			return SBSelection.Instance.InvertSelection(SelectableItems).Tee(mReportManager.OnChange);
		}

		public Change ChangeSelection(IEnumerable<BaseData> list, bool isCtrlKeyDown)
		{
			return SBSelection.Instance.ChangeSelection(SelectableItems, list, isCtrlKeyDown).Tee(mReportManager.OnChange);
		}

		public Change ChangeSelection(BaseData item, bool isCtrlKeyDown, bool isShiftKeyDown)
		{
			return SBSelection.Instance.ChangeSelection(SelectableItems, item, isCtrlKeyDown, isShiftKeyDown).Tee(mReportManager.OnChange);
		}

		public Change SelectNextShape(bool previous)
		{
			InternalSelectNextShape(previous);
			mReportManager.OnChange();
			return new Change(ChangeType.Selection);
		}

		/// <summary>
		/// Walks the parts in order, or reversed when previous is set, looking for the first
		/// unselected part after a selected one. The second pass lets the search wrap around.
		/// Example with parts A, B, C and only C selected: the first pass sets found at C; the
		/// second pass reaches A, which is unselected, and selects it. If nothing is selected, or
		/// every part is, both passes fall through and the first part in walk order is selected.
		/// </summary>
		private void InternalSelectNextShape(bool previous)
		{
			IEnumerable<StructuralSectionPart> items = this.Model.ShapeParts;

			if (previous)
				items = items.Reverse();
			int i = 1;
			bool found = false;
			do
			{
				foreach (var s in items)
				{
					if (found && s.IsSelected == false)
					{
						ChangeSelection(s, false, false);
						return;
					}
					found |= s.IsSelected;
				}
			} while (++i <= 2);

			var first = items.FirstOrDefault();

			if (first != null)
				ChangeSelection(first, false, false);
		}

		/// <summary>
		/// Builds a new list on every access, in this order: parts, dimension targets, annotations,
		/// dimensions. Repeated calls inside a loop each rebuild it.
		/// </summary>
		public IReadOnlyList<BaseData> SelectableItems =>
			((IEnumerable<BaseData>)mShapeModel.ShapeParts)
				.Concat(AllProjectDimensionTargets)
				.Concat(mAnnotations)
				.Concat(mDimensions)
				.ToList();

		public IReadOnlyModel Model { get { return mShapeModel; } }

		/// <summary>
		/// Selection happens between Start and Finish, and it relies on the new part being the last
		/// entry of ShapeParts. The part only gets its ID inside FinishModelChange. SelectionToo is
		/// set only when no error occurred.
		/// </summary>
		public Change AddShape(ISection section, double x, double y, bool zeroIfFirst)
		{
			StartModelChange();
			var error = mShapeModel.AddShapePart(section, x, y, zeroIfFirst);

			if (error == null)
			{
				// Select the new section that was just created
				var added = mShapeModel.ShapeParts.Last();
				ChangeSelection(added, false, false);
			}

			var change = FinishModelChange(error);
			change.SelectionToo = change.HasError == false;
			return change;
		}

		public Change AddShape(IEnumerable<IPoint3D> boundary)
		{
			StartModelChange();
			var error = mShapeModel.AddShape(boundary);

			if (error == null)
			{
				// Select the new section that was just created
				ChangeSelection(mShapeModel.ShapeParts.Last(), false, false);
			}

			var change = FinishModelChange(error);
			change.SelectionToo = change.HasError == false;
			return change;
		}

		/// <summary>
		/// Clears the current selection first and does not select the added parts.
		/// PasteCopiedShapes goes through this method.
		/// </summary>
		public Change AddShapes(IEnumerable<StructuralSectionPart> parts)
		{
			StartModelChange();
			UnselectAllData();

			var error = mShapeModel.AddShapes(parts);
			return FinishModelChange(error);
		}

		public Change ModifyShape(StructuralSectionPart shape, StructuralSectionPart template)
		{
			StartModelChange();
			var error = mShapeModel.ModifyShapePart(shape, template);
			return FinishModelChange(error);
		}

		public Change ModifyShapes(ModificationSet<StructuralSectionPart> shapes)
		{
			StartModelChange();
			var error = mShapeModel.ModifyShapeParts(shapes);
			return FinishModelChange(error);
		}

		public Change ModifyShape(ParametricStructuralSectionPart shape, BaseParametricShape template)
		{
			StartModelChange();
			var error = mShapeModel.ModifyShapePart(shape, template);
			return FinishModelChange(error);
		}

		public Change ModifyShapes(IEnumerable<Tuple<ParametricStructuralSectionPart, BaseParametricShape>> shapes)
		{
			StartModelChange();
			var error = mShapeModel.ModifyShapeParts(shapes);
			return FinishModelChange(error);
		}

		public Change ModifyShape(DatabaseSectionPart shape, DB_Base template)
		{
			StartModelChange();
			var error = mShapeModel.ModifyShapePart(shape, template);
			return FinishModelChange(error);
		}

		public Change MoveShape(StructuralSectionPart shape, double dx, double dy)
		{
			StartModelChange();
			var error = mShapeModel.MoveShapePart(shape, dx, dy);
			return FinishModelChange(error);
		}

		/// <summary>
		/// As with AddShapes, the whole selection is cleared before the parts move.
		/// </summary>
		public Change MoveShapes(IEnumerable<StructuralSectionPart> parts, double dx, double dy)
		{
			StartModelChange();
			UnselectAllData();
			var error = mShapeModel.MoveShapes(parts, dx, dy);
			return FinishModelChange(error);
		}

		public Change SnapSelected(SnapMethod snapMethod)
		{
			StartModelChange();
			var error = mShapeModel.SnapSelected(snapMethod);
			return FinishModelChange(error);
		}

		public Change AlignSelected(AlignmentMethod alignmentMethod)
		{
			StartModelChange();
			var error = mShapeModel.AlignSelected(alignmentMethod);
			return FinishModelChange(error);
		}

		public Change MoveSelected(MovementMethod movementMethod, bool large, double bump)
		{
			StartModelChange();
			var error = mShapeModel.MoveSelected(movementMethod, large, bump);
			return FinishModelChange(error);
		}

		public Change SpaceEvenly(SpacingMethod spacingMethod)
		{
			StartModelChange();
			var error = mShapeModel.SpaceEvenly(spacingMethod);
			return FinishModelChange(error);
		}

		/// <summary>
		/// Acts only on the first selected part and rotates it about its own Location; reverse
		/// negates alpha. With no selection, the pipeline is not touched and an error Change is
		/// returned.
		/// </summary>
		public Change RotateSelectedShape(bool reverse, double alpha)
		{
			var part = mShapeModel.ShapeParts.FirstOrDefault(s => s.IsSelected);

			if (part != null)
			{
				if (reverse)
					alpha *= -1;
				return RotateShape(part, alpha, part.Location);
			}
			else
				return new Change(ChangeType.Data, "No shape was selected to rotate");
		}

		public Change RotateShape(StructuralSectionPart shape, double alpha, IPoint3D pointOfRotation)
		{
			StartModelChange();
			var error = mShapeModel.RotateShapeAboutPoint(shape, alpha, pointOfRotation);
			return FinishModelChange(error);
		}

		public Change RotateAboutPoint(double alpha, IPoint3D pointOfRotation)
		{
			StartModelChange();
			var error = mShapeModel.RotateAboutPoint(alpha, pointOfRotation);
			return FinishModelChange(error);
		}

		/// <summary>
		/// The centroid is read before StartModelChange clears the cached results.
		/// </summary>
		public Change RotateToHorizontal()
		{
			var centroid = this.Centroid();
			StartModelChange();
			var error = mShapeModel.RotateToHorizontal(AllProjectDimensionTargets, centroid);
			return FinishModelChange(error);
		}

		public Change RotateToVertical()
		{
			var centroid = this.Centroid();
			StartModelChange();
			var error = mShapeModel.RotateToVertical(AllProjectDimensionTargets, centroid);
			return FinishModelChange(error);
		}

		public Change RemoveShape(StructuralSectionPart shape)
		{
			StartModelChange();
			var error = mShapeModel.RemoveShapePart(shape);
			return FinishModelChange(error);
		}

		public Change MergeSelectedShapes()
		{
			StartModelChange();
			var error = mShapeModel.MergeSelectedShapes();
			return FinishModelChange(error);
		}

		public Change IntersectSelectedShapes()
		{
			StartModelChange();
			var error = mShapeModel.IntersectSelectedShapes();
			return FinishModelChange(error);
		}

		public Change SubtractSelectedShapes()
		{
			StartModelChange();
			var error = mShapeModel.SubtractSelectedShapes();
			return FinishModelChange(error);
		}

		public Change SplitSelectedShapes(double offset, bool splitHorizontally)
		{
			StartModelChange();
			var error = mShapeModel.SplitSelectedShapes(offset, splitHorizontally);
			return FinishModelChange(error);
		}

		/// <summary>
		/// Each selected part is replaced through ModifyShapePart with a clone whose hole flag is
		/// flipped. The loop stops at the first error, and parts already changed stay changed.
		/// </summary>
		public Change ToggleSelectedShapeHole()
		{
			StartModelChange();
			string error = null;

			foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
			{
				var newPart = part.Clone();
				newPart.IsAHole = !newPart.IsAHole;
				error = mShapeModel.ModifyShapePart(part, newPart);
				if (error != null)
					break;
			}

			return FinishModelChange(error);
		}

		/// <summary>
		/// Unlike the hole and mirror toggles, this does not call Start/FinishModelChange. Results
		/// are kept, the pipeline is not restarted, no IDs are assigned and reports are not
		/// refreshed; only a Data change is returned.
		/// </summary>
		public Change ToggleSelectedShapeLock()
		{
			string error = null;

			foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
			{
				var newPart = part.Clone();
				newPart.IsLocked = !newPart.IsLocked;

				error = mShapeModel.ModifyShapePart(part, newPart);
				if (error != null)
					break;
			}

			return new Change(ChangeType.Data, error);
		}

		public Change MirrorSelectedShapes()
		{
			StartModelChange();
			string error = null;

			foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
			{
				var newPart = part.Clone();
				newPart.IsMirrored = !newPart.IsMirrored;

				error = mShapeModel.ModifyShapePart(part, newPart);
				if (error != null)
					break;
			}

			return FinishModelChange(error);
		}

		public Change FlipSelectedShapes()
		{
			StartModelChange();
			string error = null;

			// Mirror and rotate by 180 degrees
			foreach (var part in mShapeModel.ShapeParts.Where(p => p.IsSelected))
			{
				var newPart = part.Clone();
				// RotationAngle is in radians here, since adding Math.PI gives the half turn.
				newPart.RotationAngle += Math.PI;
				newPart.IsMirrored = !newPart.IsMirrored;

				error = mShapeModel.ModifyShapePart(part, newPart);
				if (error != null)
					break;
			}

			return FinishModelChange(error);
		}

		public Change GenerateShapeArray()
		{
			StartModelChange();
			var error = mShapeModel.GenerateShapeArray();
			return FinishModelChange(error);
		}

		public Change GeneratePolarShapeArray()
		{
			StartModelChange();
			var error = mShapeModel.GeneratePolarShapeArray();
			return FinishModelChange(error);
		}

		public Change ExplodeShapeArray()
		{
			StartModelChange();
			var error = mShapeModel.ExplodeShapeArray();
			return FinishModelChange(error);
		}

		/// <summary>
		/// Shifts every shape by the negated centroid. For example, a centroid at (3, -2) becomes
		/// MoveAllShapes(-3, 2), which puts the centroid at the origin. While the centroid is
		/// unknown, the method returns a message and leaves the pipeline alone.
		/// </summary>
		public Change ZeroTheCentroid()
		{
			var c = this.Centroid();

			if (c == null)
				return new Change(ChangeType.Data, "Centroid location is unknown, wait for results to process.");

			StartModelChange();
			var error = mShapeModel.MoveAllShapes(-c.X, -c.Y);
			return FinishModelChange(error);
		}


		/// <summary>
		/// Handled as a load-level change, so flatten, simple properties and mesh are kept.
		/// </summary>
		public Change ModifyShearFlowLocations(ShearFlowLocations shearFlowLocations)
		{
			StartLoadChange();
			var error = mShapeModel.ModifyShearFlowLocations(shearFlowLocations);
			return FinishLoadChange(error);
		}

		public Change ChangeBaseMaterial(Material material)
		{
			StartModelChange();
			var error = mShapeModel.ChangeBaseMaterial(material);
			return FinishModelChange(error);
		}

		/// <summary>
		/// The buffer is reset first, so copying with nothing selected empties it and
		/// HaveCopyPasteShapes becomes false.
		/// </summary>
		public void CopySelectedShapes()
		{
			mCopyPasteShapes = null;
			if (this.HaveSelectedShapes())
			{
				mCopyPasteShapes = new List<StructuralSectionPart>();
				foreach (StructuralSectionPart part in this.Model.ShapeParts)
				{
					if (part.IsSelected)
						mCopyPasteShapes.Add(part);
				}
			}
		}

		/// <summary>
		/// Returns true if there are copied shapes in the clipboard
		/// </summary>
		public bool HaveCopyPasteShapes { get { return mCopyPasteShapes?.Count > 0; } }

		/// <summary>
		/// Every copy is offset right by half the widest copied shape and down by half the tallest.
		/// Example: widths 4 and 6 with heights 2 and 8 give offsets 3 and 4, so a part at (1, 1)
		/// pastes at (4, -3). Each copy's name gets "!" appended.
		/// </summary>
		public Change PasteCopiedShapes()
		{
			if (HaveCopyPasteShapes)
			{
				var addedShapes = new List<StructuralSectionPart>();
				var halfWidth = mCopyPasteShapes.Max(s => s.MaximumLengthX) / 2;
				var halfHeight = mCopyPasteShapes.Max(s => s.MaximumLengthY) / 2;
				foreach (var p in mCopyPasteShapes)
				{
					var copy = p.Clone();
					copy.Name = copy.Name + "!";
					copy.Location = new Point3D(p.Location.X + halfWidth, p.Location.Y - halfHeight);
					addedShapes.Add(copy);
				}
				return AddShapes(addedShapes);
			}

			return new Change(ChangeType.Data);
		}

		public double MeshRefinementRatio { get { return mMeshRatio; } }

		/// <summary>
		/// Returns 0 until simple properties exist. After that, it is derived from the refinement
		/// ratio and the section area by MeshingThread.
		/// </summary>
		public double MaxElementArea
		{
			get
			{
				if (SimpleSectionProperties == null)
					return 0;

				return MeshingThread.CalculateMaxAreaFromRatio(mMeshRatio, SimpleSectionProperties.Area);
			}
		}


		/// <summary>
		/// StartMeshChange runs before validation, so a rejected ratio still clears the mesh
		/// results and leaves the pipeline stopped. The accepted range is 0 to 10, both ends
		/// included.
		/// </summary>
		public Change SetMeshRefinement(double ratio)
		{
			StartMeshChange();

			var error = "Mesh refinement ratio must be between 0 and 10";

			if (ratio >= 0 && ratio <= 10)
			{
				error = null;
				mMeshRatio = ratio;
				SBSettings.DefaultMeshRatio = ratio;
			}

			return FinishMeshChange(error);
		}

		public MesherOptions MeshOptions { get { return mMeshOptions; } }

		public Change SetMesherOptions(MesherOptions newOptions)
		{
			StartMeshChange();

			// IsValid returns null or an empty string for acceptable options.
			var error = newOptions.IsValid();

			if (string.IsNullOrEmpty(error))
				mMeshOptions = newOptions;

			return FinishMeshChange(error);
		}

		#region Loadings


		public Load Load { get { return mLoad; } }

		/// <summary>
		/// Copies the template's values into original through PrivateProjectAssignment, so original
		/// remains the same object; when it is mLoad, existing references to the load stay valid.
		/// </summary>
		public Change ModifyLoad(Load original, Load template)
		{
			Debugging.AssertObject(original, "original passed to ModifyAdvLoad");
			Debugging.AssertObject(template, "template passed to ModifyAdvLoad");

			StartLoadChange();
			var error = template.IsValid();
			if (error == null)
				original.PrivateProjectAssignment(template);

			return FinishLoadChange(error);
		}

		public bool WantPlastic { get { return mWantPlastic; } }

		/// <summary>
		/// Load-level change; the flag reaches the analysis through NormalStressInput.
		/// </summary>
		public Change ModifyNormalStressMethod(bool wantPlastic)
		{
			StartLoadChange();
			mWantPlastic = wantPlastic;
			return FinishLoadChange(null);
		}

		#endregion

		#region Dimensions


		public IReadOnlyList<TextAnnotation> Annotations { get { return mAnnotations; } }
		public IReadOnlyList<SBDimension> Dimensions { get { return mDimensions; } }


		/// <summary>
		/// Only dimensions get their font reset; plain annotations are untouched.
		/// </summary>
		public void UpdatePreferenceItems()
		{
			foreach (var dim in mDimensions)
				dim.SetDefaultFont();
		}

		/// <summary>
		/// Resolves only the seven special targets; any other target, such as one belonging to a
		/// part, returns null. Corners come from the model extents: with a minimum of (0, 0) and a
		/// maximum of (10, 5), UpperLeft is (0, 5) and LowerRight is (10, 0). Centroid, PNA and
		/// shear center come from the project's result helpers and may be null.
		/// </summary>
		public IPoint3D GetTargetLocation(DimensionTarget target)
		{
			if (mTargetPoints.ContainsKey(target))
			{
				var bb = mShapeModel.Extents();
				switch (mTargetPoints[target])
				{
					case SpecialPoints.UpperLeft:
						return new Point3D(bb.MinimumPoint.X, bb.MaximumPoint.Y);

					case SpecialPoints.UpperRight:
						return bb.MaximumPoint;

					case SpecialPoints.LowerLeft:
						return bb.MinimumPoint;

					case SpecialPoints.LowerRight:
						return new Point3D(bb.MaximumPoint.X, bb.MinimumPoint.Y);

					case SpecialPoints.Centroid:
						return this.Centroid();

					case SpecialPoints.PNA:
						return this.PNA();

					case SpecialPoints.ShearCenter:
						return this.ShearCenter();
				}
			}

			return null;
		}

		/// <summary>
		/// Each returns the first target mapped to that kind. After Read, the mapping is whatever
		/// the file contained.
		/// </summary>
		public DimensionTarget CentroidTarget { get { return mTargetPoints.FirstKeyForValue(SpecialPoints.Centroid); } }
		public DimensionTarget PNATarget { get { return mTargetPoints.FirstKeyForValue(SpecialPoints.PNA); } }
		public DimensionTarget ShearCenterTarget { get { return mTargetPoints.FirstKeyForValue(SpecialPoints.ShearCenter); } }

		/// <summary>
		/// The integer values are written in Write and cast back in Read, so reordering or
		/// inserting members changes the meaning of saved files.
		/// </summary>
		private enum SpecialPoints : int {
			UpperLeft,
			UpperRight,
			LowerLeft,
			LowerRight,
			Centroid,
			PNA,
			ShearCenter
		}

		// Call this post from constructor
		private void SetupDimensionTargets()
		{
			// Clearing first means a repeat call replaces all seven targets with new objects and
			// IDs. RemoveOrphanedDimensions would then treat dimensions on the old targets as
			// orphans.
			mTargetPoints.Clear();

			var upperLeft = new DimensionTarget(this);
			upperLeft.PrivateProjectSetID(NextID);
			mTargetPoints.Add(upperLeft, SpecialPoints.UpperLeft);

			var upperRight = new DimensionTarget(this);
			upperRight.PrivateProjectSetID(NextID);
			mTargetPoints.Add(upperRight, SpecialPoints.UpperRight);

			var lowerLeft = new DimensionTarget(this);
			lowerLeft.PrivateProjectSetID(NextID);
			mTargetPoints.Add(lowerLeft, SpecialPoints.LowerLeft);

			var lowerRight = new DimensionTarget(this);
			lowerRight.PrivateProjectSetID(NextID);
			mTargetPoints.Add(lowerRight, SpecialPoints.LowerRight);

			var centroid = new DimensionTarget(this);
			centroid.PrivateProjectSetID(NextID);
			mTargetPoints.Add(centroid, SpecialPoints.Centroid);

			var pna = new DimensionTarget(this);
			pna.PrivateProjectSetID(NextID);
			mTargetPoints.Add(pna, SpecialPoints.PNA);

			var shearCenter = new DimensionTarget(this);
			shearCenter.PrivateProjectSetID(NextID);
			mTargetPoints.Add(shearCenter, SpecialPoints.ShearCenter);

		}

		/// <summary>
		/// Replaces earlier auto-created dimensions with six new ones: overall width along the
		/// bottom, overall height along the right side, and the centroid's offsets from the left,
		/// right, bottom and top. AddAnnotation does not validate SBDimension instances, so each
		/// ErrorMsg here is null and the chain runs to the end. The pipeline is not touched.
		/// </summary>
		public Change GenerateTypicalDimensions()
		{
			// remove all auto create dimensions
			RemoveAutoDimensions();

			// this uses the internal method of adding dimensions and checking for validity
			string error;
			var lowerLeft = mTargetPoints.FirstKeyForValue(SpecialPoints.LowerLeft);
			var lowerRight = mTargetPoints.FirstKeyForValue(SpecialPoints.LowerRight);
			var upperRight = mTargetPoints.FirstKeyForValue(SpecialPoints.UpperRight);

			// one for the total height and width
			var dim1 = new SBDimension(Dimension.Measure.X, lowerLeft, lowerRight, null, true);
			// Moves the width dimension's text down by the default offset; the height dimension's
			// text is moved right instead.
			dim1.MoveTextBy(0, -Dimension.DefaultPerpendicularOffset, 0);
			error = AddAnnotation(dim1).ErrorMsg;
			if (error == null)
			{
				var dim2 = new SBDimension(Dimension.Measure.Y, upperRight, lowerRight, null, true);
				dim2.MoveTextBy(Dimension.DefaultPerpendicularOffset, 0, 0);
				error = AddAnnotation(dim2).ErrorMsg;
			}

			if (error == null)
			{
				var center = mTargetPoints.FirstKeyForValue(SpecialPoints.Centroid);

				var dim3 = new SBDimension(Dimension.Measure.X, lowerLeft, center, null, true);
				error = AddAnnotation(dim3).ErrorMsg;
				if (error == null)
				{
					var dim4 = new SBDimension(Dimension.Measure.X, center, lowerRight, null, true);
					error = AddAnnotation(dim4).ErrorMsg;
					if (error == null)
					{
						// Measures the vertical gap between the centroid and the bottom edge; dim6
						// measures the gap from the top edge to the centroid.
						var dim5 = new SBDimension(Dimension.Measure.Y, center, lowerRight, null, true);
						error = AddAnnotation(dim5).ErrorMsg;
						if (error == null)
						{
							var dim6 = new SBDimension(Dimension.Measure.Y, upperRight, center, null, true);
							error = AddAnnotation(dim6).ErrorMsg;
						}
					}
				}
			}

			return new Change(ChangeType.Data, error);
		}

		/// <summary>
		/// An angle needs three selected targets, with the center being the second one picked. The
		/// other measures need two. Any exception becomes an error message in the returned Change.
		/// </summary>
		public Change CreateDimensionFromSelectedTargets(Dimension.Measure type)
		{
			string error;
			try
			{
				if (Dimension.Measure.Angle == type)
				{
					error = "Please select three points or corners for creating an angle dimension, with center point 2nd.";
					var center = CenterDimensionTarget;
					if (center != null)
						error = CreateDimensionFromSelected(type, center);
				}
				else
				{
					error = "Please select two points or corners before creating a dimension.";
					if (this.HaveTwoSelectedDimensionTargets())
						error = CreateDimensionFromSelected(type);
				}
			}
			catch (Exception e)
			{
				error = "Failed to Add Dimension: " + e.Message;
			}

			return new Change(ChangeType.Data, error);
		}

		public Change AddDimension(DimensionTarget start, DimensionTarget center, DimensionTarget end)
		{
			var dim = new SBDimension(Dimension.Measure.Angle, start, end, center, false);
			// Validates first, and only calls AddAnnotation when IsValid returns null, because
			// AddAnnotation does not validate dimensions itself.
			var error = dim.IsValid() ?? AddAnnotation(dim).ErrorMsg;

			return new Change(ChangeType.Data, error);
		}

		// should be null if it does not exist
		private DimensionTarget CenterDimensionTarget
		{
			get
			{
				// Orders the selected targets by SelectionTime, so index 1 is the second one
				// picked. For example, picking P, Q, R makes Q the center.
				DimensionTarget center = null;
				if (this.HaveThreeSelectedDimensionTargets())
				{
					center = AllProjectDimensionTargets.Where(d => d.IsSelected).OrderBy(d => d.SelectionTime).ToList()[1];
				}

				return center;
			}
		}

		private string CreateDimensionFromSelected(Dimension.Measure type, DimensionTarget center = null)
		{
			string error = null;
			DimensionTarget first = null, second = null;
			double firstX = 0, secondX = 0, firstY = 0, secondY = 0;

			// Takes the first two selected targets in AllProjectDimensionTargets order, skipping
			// the center. If fewer than two are found, nothing is added and null is returned.
			foreach (var target in AllProjectDimensionTargets)
			{
				// ignore the center if it is in the list
				if (target == center)
					continue;

				if (target.IsSelected == false)
					continue;

				if (first == null)
				{
					first = target;
					firstX = target.CurrentLocation.X;
					firstY = target.CurrentLocation.Y;
				}
				else
				{
					second = target;
					secondX = target.CurrentLocation.X;
					secondY = target.CurrentLocation.Y;
					break;
				}
			}

			if (second != null)
			{
				// order first to second, starting point on the left, or on the bottom in case of two element with the same x values
				// while the x dimension benefits from left to right movement, so that it is on the bottom
				// The y dimension has a better visual experience with a lower to upper movement, so that the text is in the middle
				bool keepOrder = true;
				// Angle and Y dimensions order by Y, lower point first; X dimensions order by X,
				// left point first. Example for X: first at x=5 and second at x=2 gives keepOrder
				// false, so the dimension runs from second to first.
				if (Dimension.Measure.X != type)
					keepOrder = firstY <= secondY;
				else if (firstX > secondX)
					keepOrder = false;

				SBDimension dim = null;
				if (keepOrder)
				{
					dim = new SBDimension(type, first, second, center, false);
				}
				else
				{
					dim = new SBDimension(type, second, first, center, false);
				}

				error = dim.IsValid();

				if (error == null)
					error = AddAnnotation(dim).ErrorMsg;
			}

			return error;
		}


		// overloaded
		public Change AddAnnotation(TextAnnotation annotation)
		{
			Debugging.AssertObject(annotation, "annotation");

			var change = new Change(ChangeType.Data);

			// Dimensions skip IsValid and selection and only receive an ID. Plain annotations are
			// validated, get an ID and are selected with no modifier keys. Reports refresh in both
			// branches, even when validation fails.
			if (annotation is SBDimension dim)
			{
				Debugging.CheckCondition(!mDimensions.Contains(dim));

				dim.PrivateProjectSetID(NextID);
				mDimensions.Add(dim);
			}
			else
			{
				change.ErrorMsg = annotation.IsValid();
				if (change.ErrorMsg == null)
				{
					Debugging.CheckCondition(!mAnnotations.Contains(annotation));

					annotation.PrivateProjectSetID(NextID);
					mAnnotations.Add(annotation);
					
					ChangeSelection(annotation, false, false);
					change.SelectionToo = true;
				}
			}

			mReportManager.OnChange();
			return change;
		}

		public Change AddAnnotation(IPoint3D location)
		{
			// With no location given, the centroid is used when known, otherwise the origin.
			if (location == null)
			{
				//Give anywhere
				location = IXRARIX.Core.Geometry.Point3D.Origin;

				var c = this.Centroid();
				if (c != null)
					location = c;
			}

			var annotation = new TextAnnotation(location, "Replace with your text. \nDrag to position. \nChange font in Modify tab...");
			return AddAnnotation(annotation);
		}

		public Change ModifyAnnotation(TextAnnotation original, TextAnnotation template)
		{
			Debugging.AssertObject(original, "originalTextAnnotation");

			var error = template.IsValid();
			if (error == null)
				original.PrivateProjectAssignment(template);

			// Annotation edits refresh reports but never touch the analysis pipeline.
			mReportManager.OnChange();

			return new Change(ChangeType.Data, error);
		}

		public string MoveAnnotation(TextAnnotation original, double dx, double dy)
		{
			Debugging.AssertObject(original, "originalTextAnnotation");

			// any real change at all
			if (Math.Abs(dx) > DoubleUtility.Tolerance || Math.Abs(dy) > DoubleUtility.Tolerance)
			{
				var id = original.ID;
				original.PrivateProjectSetID(-1);
				original.MoveTextBy(dx, dy, 0);
				original.PrivateProjectSetID(id);
			}

			mReportManager.OnChange();

			return null;
		}

		public string RemoveAnnotation(TextAnnotation original)
		{
			Debugging.AssertObject(original, "originalTextAnnotation");

			// The list is chosen by runtime type. The method returns null even if the item was in
			// neither list.
			original.PrivateProjectSetID(-1);

			if (original is SBDimension dim)
				mDimensions.Remove(dim);
			else
				mAnnotations.Remove(original);

			mReportManager.OnChange();

			return null;
		}

		public IReadOnlyList<DimensionTarget> AllProjectDimensionTargets
		{
			get
			{
				// Builds a new list each time, with part targets first and then the seven special
				// targets.
				return mShapeModel.ShapeParts.SelectMany(p => p.DimensionTargets)
					.Concat(mTargetPoints.Keys)
					.ToList();
			}
		}

		// This is called at the end of any operation that could possibly remove some of the objects
		// that were targeted by some of the project dimensions
		private void RemoveOrphanedDimensions()
		{
			// Remove all Dimensions if there is no active shapes in the project
			if (mShapeModel.ShapeParts.Count() == 0)
			{
				// With no parts left, every dimension is dropped, including those that only use
				// special targets such as the centroid.
				mDimensions.Clear();
			}
			else if (mDimensions != null && mDimensions.Count > 0)
			{
				// A target is orphaned when some dimension uses it but it is no longer in the
				// current list. Every dimension that touches an orphan is removed. For example, a
				// dimension from a deleted part's corner to the centroid goes, while one from the
				// centroid to LowerLeft stays.
				var allCurrent = AllProjectDimensionTargets;
				var usedTargets = mDimensions.SelectMany(dim => dim.Targets).Distinct();
				var orphans = usedTargets.Except(allCurrent);

				mDimensions.RemoveAll(dim => dim.Targets.Intersect(orphans).Any());
			}
		}

		private void RemoveAutoDimensions()
		{
			// Only dimensions flagged as auto-created are removed; ones the user made stay.
			mDimensions.RemoveAll(d => d.IsAutoCreated);
		}

		#endregion

		#region Save and Load


		public void Write(BinaryWriter stream)
		{
			// The same marker is written at both ends of the block. Read checks the first with
			// CheckVersion and the last with DoubleCheckVersion, and the field order in between
			// must match Read exactly.
			stream.Write(20250915);

			stream.Write(mNextID);

			mShapeModel.Write(stream);

			stream.Write(mMeshRatio);

			mLoad.Write(stream);

			// Save the Dimension Targets
			stream.Write(mTargetPoints.Count);
			foreach (var target in mTargetPoints.Keys)
			{
				target.Write(stream);
				// Each target is followed by its SpecialPoints kind as an int.
				stream.Write((int)mTargetPoints[target]);
			}

			// Save Dimensions (SBDimensions) list
			RemoveOrphanedDimensions();
			// Dimension and annotation counts are written as 16-bit values to match ReadInt16 in
			// Read, which limits each list to 32767 entries in the file format.
			stream.Write((short)mDimensions.Count);
			foreach (var dim in mDimensions)
			{
				dim.Write(stream);
			}

			// Save Annotations (TextAnnotation) list
			stream.Write((short)mAnnotations.Count);
			foreach (var anno in mAnnotations)
			{
				anno.Write(stream);
			}

			mReportManager.Write(stream);

			stream.Write(mAutoFlatten);

			mMeshOptions.Write(stream);

			stream.Write(mWantPlastic);

			stream.Write(20250915);
		}

		public string Read(BinaryReader stream)
		{
			// Clears all cached results but does not restart the pipeline; callers must start the
			// work themselves.
			DeleteAllResults();

			// Read VersionNumber
			var check = ReadFile.CheckVersion(stream, "ShapeProject", 20250915);

			// Restoring the counter before anything else keeps later NextID values above every
			// saved ID.
			mNextID = stream.ReadInt32();

			mShapeModel.Read(stream, this);

			// For older files, bytes of fields that are no longer kept are read and discarded here
			// and further down, so the stream stays aligned with the old layout.
			if (check < 20171230)
			{
				// The load comparator was used to be serialized, but it isn't anymore
				stream.ReadInt32();
			}

			mMeshRatio = stream.ReadDouble();

			mLoad.Read(stream, this);

			if (check < 20171230)
			{
				// The AdvMeshCompareTolerances was used to be serialized, but it isn't anymore
				stream.ReadInt32();
			}

			if (check < 20171108)
			{
				// We used to have a ConcreteAnalysisManager, but no longer
				var temp = ReadFile.CheckVersion(stream, "ConcreteAnalysisManager", 20250915);
				ReadFile.EatTheStream(stream, temp);
			}

			// Read The Dimension Targets
			var count = stream.ReadInt32();

			// Clean up any loaded targets and recreate the special ones (this is a 1:1 match)
			mTargetPoints.Clear();

			// The TargetDictionary should load fine as we will load each as a DimensionTarget
			for (var i = 0; i < count; i++)
			{
				var target = new DimensionTarget(stream, this, this);
				var name = (SpecialPoints)stream.ReadInt32();

				mTargetPoints.Add(target, name);
			}

			// Load Dimensions (SBDimensions)
			mDimensions = new List<SBDimension>();
			mAnnotations = new List<TextAnnotation>();
			var dimCount = stream.ReadInt16();
			for (var i = 0; i < dimCount; i++)
			{
				var dim = new SBDimension();
				dim.Read(stream, this);
				//Below builds the list regardless if the dimensions are valid
				mDimensions.Add(dim);
			}

			// Load Annotations (TextAnnotations)
			var annotationCount = stream.ReadInt16();
			for (var i = 0; i < annotationCount; i++)
			{
				var anno = new TextAnnotation();
				anno.Read(stream, this);
				//This builds the list regardless if the annotations are valid
				mAnnotations.Add(anno);
			}

			if (check < 20171108)
			{
				// We used to have the old report manager that could save off a finalized version of a report. This
				// was only saved off until the models were changed and it was essentially useless at that time
				stream.ReadInt16();
			}

			// Older files that carry no reports end up with none.
			mReportManager.ClearProjectReports();

			if (check >= 20171227)
			{
				mReportManager.Read(stream);
			}

			// Files older than these versions get auto flattening on and the default mesher
			// options.
			mAutoFlatten = (check >= 20180123) ? stream.ReadBoolean() : true;
			mMeshOptions = (check >= 20180123) ? new MesherOptions(stream) : MesherOptions.Default;

			// The && makes ReadBoolean run only for files that actually contain the flag, so the
			// operands must stay in this order.
			mWantPlastic = check >= 20250915 && stream.ReadBoolean();

			ReadFile.DoubleCheckVersion(stream, check);

			// Gives IDs to any parts or children that are still negative after loading.
			AssignIDs();

			return null;
		}

		#endregion

		#region IReadReference Implementation


		public T FindObjectByID<T>(int id) where T : class, IID
		{

			// Searches the model first, then dimensions, then annotations, then special targets;
			// the first match wins. A match of the wrong type returns null and fails a debug
			// assertion. SingleOrDefault throws if two special targets share an ID.
			object val = mShapeModel.FindObjectByID<T>(id);

			if (val == null)
			{
				// Otherwise, check the other types
				foreach (var dim in mDimensions)
				{
					if (dim.ID == id)
					{
						val = dim;
						break;
					}
				}

				if (val == null)
				{
					foreach (var anno in mAnnotations)
					{
						if (anno.ID == id)
						{
							val = anno;
							break;
						}
					}
				}

				if (val == null)
				{
					val = mTargetPoints.Keys.SingleOrDefault(p => p.ID == id);
				}
			}

			var retValue = val as T;

			Debugging.AssertCondition(val == null || retValue != null, "object is wrong type?");

			return retValue;
		}

		public T ReadProjectID<T>(BinaryReader stream) where T : class, IID
		{
			// Resolves the ID immediately, so the referenced object must already be loaded.
			var id = stream.ReadInt32();
			return FindObjectByID<T>(id);
		}

		public IEnumerable<T> ObjectsByType<T>() where T : class, IID
		{
			var all = new List<IID>();

			all.AddRange(mShapeModel.ShapeParts);
			all.AddRange(mShapeModel.ShapeParts.SelectMany(p => p.Children));

			all.AddRange(mDimensions);
			all.AddRange(mAnnotations);
			all.AddRange(mTargetPoints.Keys);

			// Matches the exact runtime type, not subclasses. For example,
			// ObjectsByType<TextAnnotation>() does not return SBDimension instances.
			return all.Where(obj => obj.GetType() == typeof(T)).Select(obj => (T)obj).ToList();
		}

		/// <summary>
		/// Notes that the given object is in use by this model
		/// </summary>
		/// <param name="obj">the object being used</param>
		public void SetObject(IID obj)
		{
		}

		/// <summary>
		/// Records a warning that has been created during the IO
		/// </summary>
		/// <param name="msg">the message</param>
		public void SetWarning(string msg)
		{
		}

		#endregion

		#region IReportManipulator Implementation


		public IProgramTextReport ActiveTextReport { get { return mReportManager.ActiveTextReport; } }

		public Change CreateFullProjectReport()
		{
			mReportManager.CreateReport(new FullReport(this));
			return new Change(ChangeType.ReportManipulation);
		}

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
		/// The Change is handed to the report manager, which may alter it before it is returned.
		/// </summary>
		public Change ActiveReportRenameSelectedTable(string tableName)
		{
			var change = new Change(ChangeType.ReportManipulation);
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

		public Change UnitsChange()
		{
			mReportManager.OnChange();

			// This change used to be just ChangeType.Data, but that just causes the whole program to get a bit
			// wonky. This has the main program implement any handling it wants, without getting the program
			// confused
			return new Change(ChangeType.Window);
		}

		#endregion

		#region Pipeline Results

		/// <summary>
		/// Each of these is null until its stage finishes, and again after that stage is
		/// invalidated.
		/// </summary>
		public IReadOnlyList<IMeshArea> FlattenedModel { get { return mFlatten?.Results; } }
		public SimpleProperties SimpleSectionProperties { get { return mSimpleProps?.Results; } }
		public Mesh Mesh { get { return mMesh?.Results; } }
		public IReadOnlyList<ElementInfo> ElementInfo { get { return mMesh?.ElementInfo; } }
		public AdvancedShapeProperties AdvSectionProperties { get { return mAdvanced?.Properties; } }
		public ShapeMeshResults MeshResults { get { return mAdvanced?.MeshResults; } }
		public MeshResult NormalStresses { get { return mNormal?.Results; } }
		public IReadOnlyList<ShearFlowPart> ShearFlow { get { return mShearFlow?.Results; } }

		public EventTaskProgress Progress { get { return mPipeline.ProgressReporter; } }
		public TaskInfo FlattenInfo { get { return mFlatten?.TaskInfo; } }
		public TaskInfo SimplePropsInfo { get { return mSimpleProps?.TaskInfo; } }
		public TaskInfo MeshInfo { get { return mMesh?.TaskInfo; } }
		public TaskInfo AdvancedInfo { get { return mAdvanced?.TaskInfo; } }
		public TaskInfo NormalStressInfo { get { return mNormal?.TaskInfo; } }
		public TaskInfo ShearFlowInfo { get { return mShearFlow?.TaskInfo; } }

		#endregion

		#region Results Managers

		/// <summary>
		/// Deletes all the results that are currently included in the model that need to be manually deleted
		/// </summary>
		private void DeleteAllResults()
		{
			// Each Delete* nulls its own stage and then calls the next one, so clearing any stage
			// clears every later one. For example, DeleteFromAdvanced clears advanced, normal and
			// shear-flow results.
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
			mMesh = null;
			DeleteFromAdvanced();
		}

		private void DeleteFromAdvanced()
		{
			mAdvanced = null;
			DeleteFromNormal();
		}

		private void DeleteFromNormal()
		{
			mNormal = null;
			DeleteFromShearFlow();
		}

		private void DeleteFromShearFlow()
		{
			mShearFlow = null;
		}

		#endregion

		#region Pipeline Interface

		internal FlattenInput GetFlatteningInput()
		{
			// The pipeline must call each input builder only after the earlier stages' Done
			// methods have stored their results. GetFlat and GetFlatParts dereference the flatten
			// result, and the other inputs read the simple and mesh results.
			return new FlattenInput(GetParts(), mAutoFlatten);
		}
		internal SimpleInput GetSimpleInput()
		{
			return new SimpleInput(GetParts(), GetFlat(), GetFlatParts(), mShapeModel.BaseMaterial);
		}
		internal MeshingInput GetMeshingInput()
		{
			return new MeshingInput(GetFlat(), SimpleSectionProperties, mMeshRatio, mMeshOptions);
		}
		internal AdvancedInput GetAdvancedInput()
		{
			return new AdvancedInput(GetLoad(), GetFlat(), SimpleSectionProperties, Mesh);
		}
		internal NormalStressInput GetNormalInput()
		{
			// The shear center is read when the input is built, from results already stored.
			return new NormalStressInput(mShapeModel.BaseMaterial, mMesh?.ElementInfo, Mesh, SimpleSectionProperties, GetLoad(), 
				this.ShearCenter(), mWantPlastic);
		}
		internal ShearFlowInput GetShearFlowInput()
		{
			return new ShearFlowInput(GetLoad(), GetFlatParts(), mShapeModel.ShearFlowLocations, Mesh, mMesh?.ElementInfo, mShapeModel.BaseMaterial, SimpleSectionProperties);
		}

		private IEnumerable<StructuralSectionPart> GetParts()
		{
			// This copy is required to protect against parallel access of the SDL when we parallelize conversion
			// of parts to flattened meshes
			return this.Model.ShapeParts.Select(part => part.Clone());
		}
		private IEnumerable<IMeshArea> GetFlat()
		{
			// This copy is required to protect against parallel access of the SDL when we parallelize conversion
			// of parts to flattened meshes
			return FlattenedModel.Select(part => part.Clone());
		}
		private IEnumerable<FlatPart> GetFlatParts()
		{
			// This copy is required to protect against parallel access of the SDL when we parallelize conversion
			// of parts to flattened meshes
			return mFlatten.Parts.Select(part => new FlatPart(part.Name, part.Flat.Select(x => x.Clone()), part.Material));
		}

		private Load GetLoad()
		{
			// This copy is required to protect against parallel access
			return new Load(mLoad);
		}

		// Setter, or done method, with messaging
		internal void FlatteningDone(FlattenResult result)
		{
			// Each Done clears its own stage and everything after it before storing the new
			// result, so no later result from an earlier run is left alongside it.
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
		private void Done<T>(ref T data, T newResult, Action delete, ChangeType change) where T : IPipelineResult
		{
			delete();

			data = newResult;
			TaskDone(newResult, change);
		}
		/// <summary>
		/// The Change carries the heading of the task's error, if there is one; a null result
		/// produces a Change with no message.
		/// </summary>
		private void TaskDone(IPipelineResult result, ChangeType type)
		{
			// let the report manager know we changed
			mReportManager?.OnChange();

			var change = new Change(type);
			var heading = result?.TaskInfo?.Error?.Heading;

			change.ErrorMsg = result != null ? heading : null;
			mAnalysisMessenger(change);
		}

		// Resetting work
		public void RestartAllWork()
		{
			// Remove everything below this start
			DeleteAllResults();
			// Clears every result and then restarts from flattening, even if the model has not
			// changed.
			mPipeline.StartAtBegining();
		}

		/// <summary>
		/// Halts the pipeline but keeps the cached results; BlastAllWork also clears them.
		/// </summary>
		public void StopAllWork()
		{
			// Basically eliminate everything, but don't start up again
			mPipeline.OnAllLevelChange();
		}

		public void BlastAllWork()
		{
			StopAllWork();
			DeleteAllResults();
		}

		// Cleanup work and restart the pipeline at the appropriate location
		public void JumpToDesign(IProject other)
		{
			JumpAll(other);
		}

		public void JumpAll(IProject _other)
		{
			// Throws InvalidCastException when the other project is not a ShapeProject. After
			// clearing its own work, this project takes all six result fields from the other
			// project. When every stage has TaskInfo, the pipeline is told the analysis is done;
			// otherwise the work restarts from the beginning.
			var other = (ShapeProject)_other;
			BlastAllWork();
			mFlatten = other.mFlatten;
			mSimpleProps = other.mSimpleProps;
			mMesh = other.mMesh;
			mAdvanced = other.mAdvanced;
			mNormal = other.mNormal;
			mShearFlow = other.mShearFlow;

			if (FlattenInfo != null && SimplePropsInfo != null && MeshInfo != null && 
				AdvancedInfo != null && NormalStressInfo != null && ShearFlowInfo != null)
			{
				// Tell the pipeline it can stand down at the end of its callback
				mPipeline.AssumeAnalysisDone();
			}
			else
				RestartAllWork();
		}

		#endregion
	}
}
