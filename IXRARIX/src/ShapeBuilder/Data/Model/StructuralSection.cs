/*
 * Keeps an ordered list of section parts, a base material and shear flow locations, and edits them
 * through methods that return null on success or an error message. New parts go through
 * AddShapePart, which validates them, appends them, renames on a name clash and repairs the base
 * material. Removal first sets the ID of the part and its children to -1. Merge, intersect,
 * subtract and split build new polygons with the flattener or the polygon clipper, turn each into
 * a rectangle or imported part with CreateImportOrRectangle, add them, and only then remove the
 * originals. Move, rotate, snap, align and spacing act mostly on selected parts and go through
 * MoveShapePart or RotateShapeAboutPoint, which leave locked parts alone. Write and Read store the
 * parts, base material and shear flow between two copies of a version marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.ShapeBuilder.Data.Flattening;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Shapes;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Data.Model
{
	/// <summary> Structural Shape contains shape definition and analysis results. </summary>
	public class StructuralSection : IReadOnlyModel
	{
		/// <summary>
		/// Order matters: the first part is the fallback base material, parts are written in this
		/// order, and FindObjectByID returns the first ID match.
		/// </summary>
		private readonly List<StructuralSectionPart> mSectionParts;
		/// <summary>
		/// Starts as Steel.Default. FixUpBaseMaterial keeps it equal to some part's material
		/// whenever parts exist, and ChangeBaseMaterial only accepts a material that parts already
		/// use.
		/// </summary>
		private Material mBaseMaterial;
		/// <summary>
		/// None until set. Read loads it only for stream versions from 20181114.
		/// </summary>
		private ShearFlowLocations mShearFlowLocations;

		public StructuralSection()
		{
			mSectionParts = new List<StructuralSectionPart>();
			mBaseMaterial = Steel.Default;
			mShearFlowLocations = ShearFlowLocations.None;
		}

		/// <summary>
		/// The text is looked up in the material database when a parametric shape is added; if
		/// nothing is found, Steel.Default is used.
		/// </summary>
		public static readonly StringPreference ParametricMaterial =
			new StringPreference( "Def. Parametric Material", "IXRARIX\\Steel\\ASTM A36", null );

		/// <summary>
		/// Returns the live list behind a read-only interface, so callers see later additions and
		/// removals.
		/// </summary>
		public IReadOnlyList<StructuralSectionPart> ShapeParts
		{
			get { return mSectionParts; }
		}

		public Material BaseMaterial
		{
			get { return mBaseMaterial; }
		}

		public ShearFlowLocations ShearFlowLocations
		{
			get { return mShearFlowLocations; }
		}

		/// <summary>
		/// The new locations are stored even when they are invalid; the returned IsValid message
		/// only reports the problem after the replacement has happened.
		/// </summary>
		public string ModifyShearFlowLocations( ShearFlowLocations locations )
		{
			Debugging.AssertObject( locations, "locations sent to ModifyShearFlowLocations" );
			mShearFlowLocations = locations;
			return mShearFlowLocations.IsValid();
		}

		/// <summary>
		/// Counts up from 1 and returns the first "baseName n" that no part uses. For example, with
		/// parts "I 1" and "I 2" it returns "I 3". It never returns baseName alone.
		/// </summary>
		public string GetUniqueShapeName( string baseName )
		{
			Debugging.AssertString( baseName, "baseName must be defined" );

			for (int i = 1; ; i++)
			{
				string name = baseName + " " + i.ToString();
				bool foundAll = true;
				foreach (var part in mSectionParts)
				{
					if (name == part.Name)
					{
						foundAll = false;
						break;
					}
				}

				if (foundAll)
				{
					return name;
				}
			}
		}

		/// <summary>
		/// Chooses the part class from the runtime type of the section. Parametric parts take their
		/// material from the ParametricMaterial preference. The location is set before adding, but
		/// zeroIfFirst can still move the part to the origin when the section is empty.
		/// </summary>
		public string AddShapePart( ISection section, double x, double y, bool zeroIfFirst )
		{
			StructuralSectionPart shape = null;
			if (section is BaseParametricShape parametricSection)
			{
				shape = new ParametricStructuralSectionPart( GetUniqueShapeName( parametricSection.Name ),
				                                             parametricSection,
				                                             MaterialDatabase.DB.FindMaterial( ParametricMaterial.Text ) ?? Steel.Default );
			}
			else if (section is DB_Base db)
			{
				shape = new DatabaseSectionPart( GetUniqueShapeName( db.Name ), db );
			}

			if (shape == null)
			{
				// Any other ISection type is rejected and nothing is added.
				return "Unknown shape type in AddShapePart";
			}

			shape.Location = new Point3D( x, y, 0 );
			return AddShapePart( shape, zeroIfFirst );
		}

		/// <summary>
		/// Checks run in order: the part's own IsValid, then the geometry check. Only when both
		/// pass does the section change, so a failing part leaves everything as it was. Renaming
		/// and material repair run after the append so they see the new part in the list.
		/// </summary>
		public string AddShapePart( StructuralSectionPart shape, bool zeroCentroid = false )
		{
			Debugging.AssertObject( shape, "shape" );
			Debugging.AssertCondition( !mSectionParts.Contains( shape ), "shape already added" );

			string error = shape.IsValid();
			if (error == null)
			{
				error = CheckShapeGeometry( shape );
				if (error == null)
				{
					// The origin reset applies only to the first part placed in an empty section.
					if (zeroCentroid && !mSectionParts.Any())
					{
						shape.Location = Point3D.Origin;
					}

					mSectionParts.Add( shape );
					EnsureUniqueNames( shape );
					FixUpBaseMaterial();
				}
			}

			return error;
		}

		/// <summary>
		/// Database parts without real geometry are refused; every other kind of part passes.
		/// </summary>
		private string CheckShapeGeometry( StructuralSectionPart shape )
		{
			if ((shape is DatabaseSectionPart db) && !db.HasRealGeometry)
			{
				return "Analysis Blobs without geometry cannot be added to a ShapeBuilder project";
			}

			return null;
		}

		/// <summary>
		/// Clockwise corners are reversed so the boundary ends up counterclockwise;
		/// CreateImportOrRectangle reads clockwise ordering as a hole. The part always starts as
		/// "Part 1", and EnsureUniqueNames renames it if that name is taken.
		/// </summary>
		public string AddShape( IEnumerable<IPoint3D> points )
		{
			Debugging.AssertObject( points, "points sent to AddShape" );
			Polygon3D polygon = Polygon3D.TryConstructPolygon3D( points );
			if (polygon == null)
			{
				return "Points do not form a valid boundary.";
			}

			if (polygon.HasClockwiseOrdering)
			{
				polygon.ReverseCorners();
			}

			var part = new ImportedStructuralSectionPart( "Part 1", polygon, BaseMaterial );
			return AddShapePart( part );
		}

		/// <summary>
		/// Stops at the first failing part; parts added before it stay in the section.
		/// </summary>
		public string AddShapes( IEnumerable<StructuralSectionPart> parts )
		{
			string error = null;
			foreach (var part in parts)
			{
				error = AddShapePart( part );
				if (error != null)
				{
					break;
				}
			}

			return error;
		}

		/// <summary>
		/// The part must be present. IDs are cleared before the part leaves the list. Removing the
		/// part whose material was the base switches the base to the first remaining part. This
		/// method only returns null.
		/// </summary>
		public string RemoveShapePart( StructuralSectionPart originalShape )
		{
			Debugging.AssertObject( originalShape, "originalShape" );
			Debugging.CheckCondition( mSectionParts.Contains( originalShape ) );

			originalShape.PrivateProjectSetID( -1 );
			foreach (var child in originalShape.Children)
			{
				child.PrivateProjectSetID( -1 );
			}

			mSectionParts.Remove( originalShape );

			FixUpBaseMaterial();
			return null;
		}

		/// <summary>
		/// The original object is kept and takes the template's values, so references to it stay
		/// valid. Renaming and material repair follow because the name or material may have
		/// changed.
		/// </summary>
		public string ModifyShapePart( StructuralSectionPart originalShape, StructuralSectionPart shapeTemplate )
		{
			Debugging.AssertObject( originalShape, "originalShape" );
			Debugging.AssertObject( shapeTemplate, "shapeTemplate" );
			Debugging.CheckCondition( mSectionParts.Contains( originalShape ) );

			string error = shapeTemplate.IsValid();
			if (error == null)
			{
				originalShape.PrivateProjectAssignment( shapeTemplate );
				EnsureUniqueNames( originalShape );
				FixUpBaseMaterial();
			}

			return error;
		}

		public string ModifyShapeParts( ModificationSet<StructuralSectionPart> shapes )
		{
			Debugging.AssertObject( shapes, "shapes" );
			// Select is lazy and FirstOrDefault stops at the first error, so pairs after a failure
			// are not applied; pairs before it remain applied.
			return shapes.Select( pair => ModifyShapePart( pair.Original, pair.Template ) ).FirstOrDefault( error => error != null );
		}

		/// <summary>
		/// The change is tried on a copy, so a failing change or a thrown IXRARIXException leaves
		/// the original untouched; only a valid copy is assigned. Unlike the general overload, this
		/// one neither renames nor repairs the base material.
		/// </summary>
		public string ModifyShapePart( ParametricStructuralSectionPart originalShape,
		                               BaseParametricShape shapeTemplate )
		{
			Debugging.AssertObject( originalShape, "originalShape" );
			Debugging.AssertObject( shapeTemplate, "shapeTemplate" );

			string error = shapeTemplate.ValidateDimensions();
			if (error == null)
			{
				try
				{
					var tempOriginalShape = new ParametricStructuralSectionPart( originalShape );
					tempOriginalShape.ChangeParametricShape( shapeTemplate );
					error = tempOriginalShape.IsValid();
					if (error == null)
					{
						originalShape.PrivateProjectAssignment( tempOriginalShape );
					}
				}
				catch (IXRARIXException exception)
				{
					error = "Change results in an ill-defined parametric shape.";
					Log.Error( exception == null ? error : error + " " + exception.Message );
				}
			}

			return error;
		}

		/// <summary>
		/// Lazy evaluation: the pairs after the first error are not applied.
		/// </summary>
		public string ModifyShapeParts( IEnumerable<Tuple<ParametricStructuralSectionPart, BaseParametricShape>> shapes )
		{
			Debugging.AssertObject( shapes, "shapes sent to ModifyShapeParts" );
			return shapes.Select( pair => ModifyShapePart( pair.Item1, pair.Item2 ) ).FirstOrDefault( error => error != null );
		}

		/// <summary>
		/// Uses the same copy-then-assign pattern as the parametric overload, so an invalid result
		/// never reaches the original.
		/// </summary>
		public string ModifyShapePart( DatabaseSectionPart originalShape, DB_Base shapeTemplate )
		{
			Debugging.AssertObject( originalShape, "originalShape" );
			Debugging.AssertObject( shapeTemplate, "shapeTemplate" );

			string error = shapeTemplate.IsValid();
			if (error == null)
			{
				var tempOriginalShape = new DatabaseSectionPart( originalShape );
				tempOriginalShape.ChangeDataBaseShape( shapeTemplate );
				error = tempOriginalShape.IsValid();
				if (error == null)
				{
					originalShape.PrivateProjectAssignment( tempOriginalShape );
				}
			}

			return error;
		}

		/// <summary>
		/// Does nothing when both shifts are within DoubleUtility.Tolerance or the part is locked,
		/// and returns null in every case. Z is reset to 0.
		/// </summary>
		public string MoveShapePart( StructuralSectionPart originalShape, double dx, double dy )
		{
			Debugging.AssertObject( originalShape, "originalShape sent to MoveShapePart" );
			Debugging.AssertCondition( mSectionParts.Contains( originalShape ), "Tried to move an unknown shape" );

			if (Math.Abs( dx ) > DoubleUtility.Tolerance || Math.Abs( dy ) > DoubleUtility.Tolerance)
			{
				if (!originalShape.IsLocked)
				{
					// The ID check stays suppressed while the part is selected and moved, and is
					// switched back on afterwards.
					originalShape.PrivateProjectSuppressIDCheck( true );
					originalShape.PrivateProjectSelect( BaseData.SelectAction.Set );
					originalShape.Location = new Point3D( originalShape.Location.X + dx, originalShape.Location.Y + dy, 0.0 );
					originalShape.PrivateProjectSuppressIDCheck( false );
				}
			}

			return null;
		}

		/// <summary>
		/// MoveShapePart only returns null, so every part in the sequence is moved.
		/// </summary>
		public string MoveShapes( IEnumerable<StructuralSectionPart> parts, double dx, double dy )
		{
			string error = null;
			foreach (var part in parts)
			{
				error = MoveShapePart( part, dx, dy );
				if (error != null)
				{
					break;
				}
			}

			return error;
		}

		/// <summary>
		/// Turns the parts so the line through the two selected targets becomes parallel to the X
		/// axis.
		/// </summary>
		public string RotateToHorizontal( IEnumerable<DimensionTarget> targets, IPoint3D centroid )
		{
			return RotateToAlign( Vector3D.GlobalX, targets, centroid );
		}

		/// <summary>
		/// Turns the parts so the line through the two selected targets becomes parallel to the Y
		/// axis.
		/// </summary>
		public string RotateToVertical( IEnumerable<DimensionTarget> targets, IPoint3D centroid )
		{
			return RotateToAlign( Vector3D.GlobalY, targets, centroid );
		}

		/// <summary>
		/// Needs exactly two selected targets. The angle between v and the line has no sign here.
		/// The method turns a copy of the line by +angle, and if that copy is not parallel to v it
		/// uses -angle instead. The parts then turn about the centroid, or about the origin when
		/// the centroid is null.
		/// </summary>
		private string RotateToAlign( IVector3D v, IEnumerable<DimensionTarget> targets, IPoint3D centroid )
		{
			var selectedDimensionTargets = targets.Where( t => t.IsSelected ).ToList();
			if (selectedDimensionTargets.Count != 2)
			{
				return "Please select two points.";
			}

			Line3D line = new Line3D( selectedDimensionTargets[0].CurrentLocation, selectedDimensionTargets[1].CurrentLocation );
			// When the line points against v it is reversed, so the angle to v never exceeds a
			// quarter turn.
			if (v.Dot( line ) < 0)
			{
				line = new Line3D( line.EndPoint, line.StartPoint );
			}

			double angle = v.Angle( line );
			line.RotateAbout( line.StartPoint, angle, Vector3D.GlobalZ );
			if (!line.IsParallel( v ))
			{
				angle *= -1;
			}

			return RotateAboutPoint( angle, centroid ?? Point3D.Origin );
		}

		/// <summary>
		/// Rotates the selected parts, or every part when none are selected, and stops at the first
		/// error.
		/// </summary>
		public string RotateAboutPoint( double alpha, IPoint3D pointOfRotation )
		{
			IEnumerable<StructuralSectionPart> parts = ShapeParts.Where( p => p.IsSelected );
			if (!parts.Any())
			{
				parts = ShapeParts;
			}

			foreach (var part in parts)
			{
				string error = RotateShapeAboutPoint( part, alpha, pointOfRotation );
				if (error != null)
				{
					return error;
				}
			}

			return null;
		}

		/// <summary>
		/// The part must be present. Locked parts and a zero angle return null with no change.
		/// </summary>
		public string RotateShapeAboutPoint( StructuralSectionPart originalShape, double alpha, IPoint3D pointOfRotation )
		{
			Debugging.AssertObject( originalShape, "originalShape" );
			Debugging.CheckCondition( mSectionParts.Contains( originalShape ) );

			if (originalShape.IsLocked)
			{
				return null;
			}

			if (alpha.NotZero())
			{
				originalShape.PrivateProjectSuppressIDCheck( true );
				// The part turns by alpha about its own location, and that location is orbited
				// about the pivot. A part sitting at the pivot only turns. A mirrored part's angle
				// runs the other way.
				double beta = originalShape.RotationAngle + (originalShape.IsMirrored ? -alpha : alpha);
				originalShape.RotationAngle = beta;
				if (!originalShape.Location.IsSameLocation( pointOfRotation ))
				{
					var newLocation = new Point3D( originalShape.Location );
					newLocation.RotateAbout( pointOfRotation, alpha, Vector3D.GlobalZ );
					originalShape.Location = newLocation;
				}

				originalShape.PrivateProjectSuppressIDCheck( false );
			}

			return null;
		}

		/// <summary>
		/// Walks the list backwards so that removing an item does not shift the indices still to be
		/// visited. The base material is repaired only when something was removed.
		/// </summary>
		public bool RemoveSelectedParts()
		{
			bool removed = false;
			for (int i = mSectionParts.Count - 1; i >= 0; i--)
			{
				var part = mSectionParts[i];
				if (part.IsSelected)
				{
					part.PrivateProjectSetID( -1 );
					foreach (var child in part.Children)
					{
						child.PrivateProjectSetID( -1 );
					}

					mSectionParts.Remove( part );
					removed = true;
				}
			}

			if (removed)
			{
				FixUpBaseMaterial();
			}

			return removed;
		}

		/// <summary>
		/// The selected parts must share one material, and there must be at least two. Each
		/// flattened area becomes a boundary part named after the area, and each of its holes
		/// becomes a part named with the area name plus 1, 2, and so on. The originals are removed
		/// only after every new part is added, so an error partway through leaves the new parts
		/// added beside the originals.
		/// </summary>
		public string MergeSelectedShapes()
		{
			var originalParts = new List<StructuralSectionPart>();
			Material material = null;
			foreach (var part in mSectionParts)
			{
				if (!part.IsSelected)
				{
					continue;
				}

				originalParts.Add( part );
				if (material == null)
				{
					material = part.Material;
				}
				else if (!part.Material.IsSameMaterial( material ))
				{
					return "Only shapes of the same material may be merged.";
				}
			}

			if (originalParts.Count <= 1)
			{
				return "Please select at least two shapes to merge.";
			}

			// On a flattening error the section is unchanged.
			var flattenedAreas = AutoFlattener.Flatten( originalParts );
			if (flattenedAreas.Error != null)
			{
				return flattenedAreas.Error;
			}

			foreach (var area in flattenedAreas.Item)
			{
				var shape = CreateImportOrRectangle( area.Name, area.Boundary, material );
				string error = AddShapePart( shape );
				if (error != null)
				{
					return error;
				}

				int number = 0;
				foreach (var hole in area.Holes)
				{
					shape = CreateImportOrRectangle( area.Name + (++number), hole, material );
					error = AddShapePart( shape );
					if (error != null)
					{
						return error;
					}
				}
			}

			foreach (var part in originalParts)
			{
				string error = RemoveShapePart( part );
				if (error != null)
				{
					return error;
				}
			}

			return null;
		}

		/// <summary>
		/// For a rectangle, this first builds a parametric rectangle from corners 0, 1 and 2 and
		/// keeps it only if its boundary matches the polygon. Otherwise it retries starting from
		/// corner 1, which swaps the side used for the angle and width. If that still does not
		/// match, or MakeShape returns null, an imported part made from the polygon as given is
		/// returned. A rectangle's hole status comes from clockwise winding.
		/// </summary>
		public static StructuralSectionPart CreateImportOrRectangle( string name, IPolygon3D polygon, Material material )
		{
			Debugging.AssertString( name, "name in CreateImportOrRectangle" );
			Debugging.AssertObject( polygon, "polygon in CreateImportOrRectangle" );
			Debugging.AssertObject( material, "material in CreateImportOrRectangle" );

			ParametricStructuralSectionPart part = null;
			if (polygon.IsARectangle())
			{
				//confirm that the width and height are correct.
				bool isHole = polygon.HasClockwiseOrdering;

				var p0 = polygon.Corner( 0 );
				var p1 = polygon.Corner( 1 );
				var p2 = polygon.Corner( 2 );
				var center = polygon.Centroid;

				part = MakeShape( name, material, isHole, p0, p1, p2, center );
				if ((part != null) && !(polygon.IsSameLocation( part.Geometry.First().Boundary )))
				{
					// Corner 3 becomes the third point of the retry: corners 1, 2, 3.
					p0 = polygon.Corner( 3 );
					part = MakeShape( name, material, isHole, p1, p2, p0, center );
					if ((part != null) && !(polygon.IsSameLocation( part.Geometry.First().Boundary )))
					{
						part = null;
					}
				}
			}

			return part ?? new ImportedStructuralSectionPart( name, polygon, material );
		}

		/// <summary>
		/// The side p1 to p2 gives the rotation angle and one length, and the side p2 to p3 gives
		/// the other. Both must exceed 0.01, or null is returned. For example, corners (0,0),
		/// (4,0), (4,2) with centroid (2,1) give RectangleShape(2, 4), no rotation, and location
		/// (2,1).
		/// </summary>
		private static ParametricStructuralSectionPart MakeShape( string name, Material material, bool isHole,
		                                                          IPoint3D p1, IPoint3D p2, IPoint3D p3, IPoint3D ctr )
		{
			var line01 = new Line3D( p1, p2 );
			double angle = line01.Angle( Vector3D.GlobalX );

			var line12 = new Line3D( p2, p3 );

			var lenX = line01.Length;
			var lenY = line12.Length;
			if (lenY > 0.01 && lenX > 0.01)
			{
				RectangleShape rs = new RectangleShape( lenY, lenX );
				var part = new ParametricStructuralSectionPart( name, rs, material );
				part.IsAHole = isHole;

				if (angle.NotZero())
				{
					part.RotationAngle = angle;
				}

				part.Location = ctr;

				return part;
			}

			return null;
		}

		/// <summary>
		/// Needs exactly two selected parts with one material, one geometry each and the same hole
		/// setting. The material check runs during the scan, so a mixed selection reports the
		/// material message whatever the count. When the clipper reports failure, nothing changes
		/// and null is returned.
		/// </summary>
		public string IntersectSelectedShapes()
		{
			List<StructuralSectionPart> toSearch = new List<StructuralSectionPart>();
			IMaterial material = null;
			foreach (var part in mSectionParts)
			{
				if (part.IsSelected)
				{
					toSearch.Add( part );
					if (material == null)
					{
						material = part.Material;
					}
					else if (!part.Material.IsSameMaterial( material ))
					{
						return "Only shapes of the same material may be intersected.";
					}
				}
			}

			if (toSearch.Count != 2)
			{
				return "Please select at exactly two shapes to intersect.";
			}

			StructuralSectionPart partA = toSearch.First();
			StructuralSectionPart partB = toSearch.Last();

			if (partA.Geometry.Count() > 1 || partB.Geometry.Count() > 1)
			{
				return "Only single-boundary parts may be intersected.";
			}

			if (partA.IsAHole != partB.IsAHole)
			{
				return "Only parts with the same 'hole' setting can be intersected";
			}

			var material2 = partA.Material;
			var isHole = partA.IsAHole;

			var a = partA.Geometry.First().Boundary;
			var b = partB.Geometry.First().Boundary;

			List<Polygon3D> newPolygons = new List<Polygon3D>();
			if (Polygon3DClipper.Default.Intersect( a, b, out newPolygons ))
			{
				foreach (var newPolygon in newPolygons)
				{
					var part = CreateImportOrRectangle( $"Intersection {++nIntersection}", newPolygon, material2 );
					// When the inputs are holes, the hole status from CreateImportOrRectangle is
					// flipped for each piece.
					if (isHole)
					{
						part.IsAHole = !part.IsAHole;
					}

					var error = AddShapePart( part );
					if (error != null)
					{
						return error;
					}
				}

				// The originals are removed only after all pieces have been added.
				var result = RemoveShapePart( partA );
				if (result != null)
				{
					return result;
				}

				result = RemoveShapePart( partB );
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// These counters are static, so every section shares them and they are never reset; the
		/// names keep counting across calls. Split pieces use a separate counter but the same
		/// "Intersection" prefix, so a clash is resolved by EnsureUniqueNames renaming to "Part n".
		/// </summary>
		private static int nIntersection = 0;
		private static int mSubtractCounter = 0;
		/// <summary>
		/// Selected non-hole parts are cut. The cutters are the boundaries of the selected hole
		/// parts plus the inner holes of the parts being cut, which are needed because the new
		/// parts are built from boundaries alone. All selected parts are removed at the end.
		/// </summary>
		public string SubtractSelectedShapes()
		{
			List<StructuralSectionPart> shapesToSubtractFrom = mSectionParts.Where( p => p.IsSelected && !p.IsAHole ).ToList();
			List<StructuralSectionPart> holesToSubtract = mSectionParts.Where( p => p.IsSelected && p.IsAHole ).ToList();

			if (!shapesToSubtractFrom.Any())
			{
				return "Select at least one section part before subtracting the shapes.";
			}

			if (!holesToSubtract.Any())
			{
				return "Select at least one hole before subtracting the shapes.";
			}

			var originalData = shapesToSubtractFrom.Select( p => new SubtractData( p.Geometry.Select( g => g.Boundary ), p.Material ) ).ToList();
			var toSubtract = holesToSubtract.SelectMany( p => p.Geometry.Select( g => g.Boundary ) )
			                                .Concat( shapesToSubtractFrom.SelectMany( p => p.Geometry.SelectMany( g => g.Holes ) ) ).ToList();
			// Subtract evaluates fully, while adding the results is lazy and stops at the first
			// non-empty error.
			string result = Subtract( originalData, toSubtract ).Select( AddResultsFromSubtract ).FirstOrDefault( e => !string.IsNullOrEmpty( e ) );
			if (!string.IsNullOrEmpty( result ))
			{
				return result;
			}

			// This message is returned only if no selected part was removed.
			if (!RemoveSelectedParts())
			{
				return "Failed to Subtract parts.";
			}

			return null;
		}

		/// <summary>
		/// The pieces of one polygon together with their material. Empty has no shapes and no
		/// material and stands for a polygon that was wholly cut away; adding it creates nothing.
		/// </summary>
		private class SubtractData
		{
			private static readonly SubtractData sEmpty = new SubtractData();
			public static SubtractData Empty
			{
				get { return sEmpty; }
			}

			private readonly Material mMaterial;
			private readonly IReadOnlyList<IPolygon3D> mShapes;

			private SubtractData()
			{
				mMaterial = null;
				mShapes = Enumerable.Empty<IPolygon3D>().ToList();
			}

			public SubtractData( IEnumerable<IPolygon3D> shapes, Material material )
			{
				mMaterial = material;
				mShapes = shapes.ToList();
			}

			public Material Material
			{
				get { return mMaterial; }
			}

			public IReadOnlyList<IPolygon3D> Shapes
			{
				get { return mShapes; }
			}
		}

		/// <summary>
		/// Applies the cutters one after another: each step replaces the list with the result of
		/// cutting every polygon by that cutter. With two holes, the second hole is cut from each
		/// piece the first one left.
		/// </summary>
		private static IEnumerable<SubtractData> Subtract( IReadOnlyList<SubtractData> parts, IReadOnlyList<IPolygon3D> toSubtract )
		{
			return toSubtract.Aggregate( parts, Subtract );
		}

		private static IReadOnlyList<SubtractData> Subtract( IReadOnlyList<SubtractData> parts, IPolygon3D toSubtract )
		{
			// The list stays flat: each polygon of each entry becomes its own entry.
			return parts.SelectMany( part => part.Shapes.Select( p => Subtract( p, toSubtract, part.Material ) ) ).ToList();
		}

		private static SubtractData Subtract( IPolygon3D a, IPolygon3D b, Material m )
		{
			// A polygon wholly inside the cutter disappears. If the clipper reports failure, the
			// polygon is kept unchanged.
			if (b.IsPolygonContained( a, true ))
			{
				return SubtractData.Empty;
			}

			List<Polygon3D> newPolygons = new List<Polygon3D>();
			if (!Polygon3DClipper.Default.Subtract( a, b, out newPolygons ))
			{
				return new SubtractData( a.SequenceOne(), m );
			}

			return new SubtractData( newPolygons, m );
		}

		/// <summary>
		/// Each piece is named "Subtract n" from the shared static counter and added, stopping at
		/// the first error.
		/// </summary>
		private string AddResultsFromSubtract( SubtractData data )
		{
			return data.Shapes.Select( r => CreateImportOrRectangle( $"Subtract {++mSubtractCounter}", r, data.Material ) ).Select( p => AddShapePart( p ) )
			           .FirstOrDefault( error => !string.IsNullOrEmpty( error ) );
		}

		/// <summary>
		/// Needs exactly one selected part. Two clip rectangles are laid over the areas above and
		/// below, or left and right of, the cut line. Subtracting each clip from every boundary and
		/// hole keeps the piece on the other side. For example, with bounds 10 wide by 4 tall at
		/// (0,0), a horizontal cut and offset 1: tabSize is 10.5, the cut is at y = 1, and the
		/// pieces span y 0..1 and 1..4. The original is removed last.
		/// </summary>
		public string SplitSelectedShapes( double offset, bool splitHorizontal )
		{
			if (1 != mSectionParts.Count( s => s.IsSelected ))
			{
				return "Please select a single shape to be split.";
			}

			var partToSplit = mSectionParts.First( s => s.IsSelected );
			var material = partToSplit.Material;
			var originalIsHole = partToSplit.IsAHole;
			// The line is placed from the first geometry's boundary; the clips reach past every
			// geometry, so each is cut or lies wholly on one side.
			var original = partToSplit.Geometry.First().Boundary;
			// The 5% margin over the larger extent pushes the clip edges past the part on every
			// side.
			var tabSize = 1.05 * Math.Max( partToSplit.Right - partToSplit.Left, partToSplit.Top - partToSplit.Bottom );
			var clip1 = MakeClip( original, offset, splitHorizontal, true, tabSize );
			var clip2 = MakeClip( original, offset, splitHorizontal, false, tabSize );

			// MakeClip returns null when its corners do not form a valid polygon.
			if (clip1 == null || clip2 == null)
			{
				return "Cannot split, input data is invalid.";
			}

			string error;
			foreach (var part in partToSplit.Geometry)
			{
				error = SplitGeometry( part, clip1, clip2, material, originalIsHole );
				if (error != null)
				{
					return error;
				}
			}

			error = RemoveShapePart( partToSplit );
			if (error != null)
			{
				return error;
			}

			return null;
		}

		private string SplitGeometry( IGeometryPart part, IPolygon3D clip1, IPolygon3D clip2, Material material, bool originalIsHole )
		{
			var error = SplitPolygon( part.Boundary, clip1, clip2, material, originalIsHole );
			if (error != null)
			{
				return error;
			}

			foreach (var hole in part.Holes)
			{
				// Inner holes of the part come out as hole parts.
				error = SplitPolygon( hole, clip1, clip2, material, true );
				if (error != null)
				{
					return error;
				}
			}

			return null;
		}

		private string SplitPolygon( IPolygon3D original, IPolygon3D clip1, IPolygon3D clip2, Material material, bool originalIsHole )
		{
			var error = SubtractClip( original, clip1, material, originalIsHole );
			if (error != null)
			{
				return error;
			}

			return SubtractClip( original, clip2, material, originalIsHole );
		}

		/// <summary>
		/// The cut is measured from the polygon's minimum Y for a horizontal split, or minimum X
		/// otherwise. With topOrLeft set, the clip covers the side above or left of the cut, out to
		/// tabSize beyond the bounds.
		/// </summary>
		private Polygon3D MakeClip( IPolygon3D original, double offset, bool splitHorizontal, bool topOrLeft, double tabSize )
		{
			var extents = original.GetBounds();

			var minPoint = extents.MinimumPoint;
			var maxPoint = extents.MaximumPoint;

			Point3D p0, p1, p2, p3;
			if (splitHorizontal)
			{
				var cutOff = minPoint.Y + offset;
				if (topOrLeft)
				{
					p0 = new Point3D( maxPoint.X + tabSize, maxPoint.Y + tabSize );
					p1 = new Point3D( maxPoint.X + tabSize, cutOff );
					p2 = new Point3D( minPoint.X - tabSize, cutOff );
					p3 = new Point3D( minPoint.X - tabSize, maxPoint.Y + tabSize );
				}
				else
				{
					p0 = new Point3D( minPoint.X - tabSize, cutOff );
					p1 = new Point3D( minPoint.X - tabSize, minPoint.Y - tabSize );
					p2 = new Point3D( maxPoint.X + tabSize, minPoint.Y - tabSize );
					p3 = new Point3D( maxPoint.X + tabSize, cutOff );
				}
			}
			else
			{
				var cutoff = minPoint.X + offset;
				if (topOrLeft)
				{
					p0 = new Point3D( cutoff, maxPoint.Y + tabSize );
					p1 = new Point3D( cutoff, minPoint.Y - tabSize );
					p2 = new Point3D( minPoint.X - tabSize, minPoint.Y - tabSize );
					p3 = new Point3D( minPoint.X - tabSize, maxPoint.Y + tabSize );
				}
				else
				{
					p0 = new Point3D( maxPoint.X + tabSize, maxPoint.Y + tabSize );
					p1 = new Point3D( maxPoint.X + tabSize, minPoint.Y - tabSize );
					p2 = new Point3D( cutoff, minPoint.Y - tabSize );
					p3 = new Point3D( cutoff, maxPoint.Y + tabSize );
				}
			}

			return Polygon3D.TryConstructPolygon3D( new[] { p0, p1, p2, p3 } );
		}

		private string SubtractClip( IPolygon3D original, IPolygon3D clip, Material material, bool originalIsHole )
		{
			// A clip that misses the polygon leaves a copy of it, one that covers it leaves nothing.
			Polygon3DClipper.Default.Subtract( original, clip, out List<Polygon3D> newPolygons );
			foreach (var newPolygon in newPolygons)
			{
				// Split pieces are named "Intersection n" from their own static counter.
				var part = CreateImportOrRectangle( $"Intersection {++nSplit}", newPolygon, material );
				// A copy keeps the winding of a hole part's boundary, so the status is set, not toggled.
				part.IsAHole = originalIsHole;

				var error = AddShapePart( part );
				if (error != null)
				{
					return error;
				}
			}

			return null;
		}

		private static int nSplit = 0;

		/// <summary>
		/// Needs exactly two selected parts, not both locked. The shift is the gap between the
		/// facing edges: if A spans x 0..2 and B spans 5..8, the shift is 3 and A moves +3. The
		/// coefficient sets the direction for whichever part moves. A locked part stays put;
		/// otherwise the part whose first boundary has the smaller area moves, and A moves on a
		/// tie. In the example, if B is smaller, B moves -3 to span 2..5.
		/// </summary>
		public string SnapSelected( SnapMethod snapMethod )
		{
			string error = null;
			List<StructuralSectionPart> parts = mSectionParts.Where( p => p.IsSelected ).ToList();
			if (2 == parts.Count)
			{
				var partA = parts[0];
				var partB = parts[1];
				if (partA.IsLocked && partB.IsLocked)
				{
					return "Both shapes are locked, unlock one to snap them.";
				}

				Point3D shift = new Point3D();
				double coefficient = 1;
				if (snapMethod == SnapMethod.Side)
				{
					if (partA.GeometricCenterX < partB.GeometricCenterX)
					{
						shift.X = partB.Left - partA.Right;
					}
					else
					{
						// A lies right of B, so -1 moves A left by the gap.
						shift.X = partA.Left - partB.Right;
						coefficient = -1;
					}
				}
				else
				{
					if (partA.GeometricCenterY < partB.GeometricCenterY)
					{
						shift.Y = partB.Bottom - partA.Top;
					}
					else
					{
						shift.Y = partA.Bottom - partB.Top;
						coefficient = -1;
					}
				}

				var moveA = true;
				if (partA.IsLocked || partB.IsLocked)
				{
					if (partA.IsLocked)
					{
						moveA = false;
						// Moving the other part reverses the direction.
						coefficient *= -1;
					}
				}
				else
				{
					var areaA = partA.Geometry.First().Boundary.Area;
					if (partB.Geometry.First().Boundary.Area < areaA)
					{
						moveA = false;
						coefficient *= -1;
					}
				}

				var moveShape = moveA ? partA : partB;

				error = MoveShapePart( moveShape, coefficient * shift.X, coefficient * shift.Y );
			}
			else
			{
				error = "Please select exactly two shapes to snap.";
			}

			return error;
		}

		/// <summary>
		/// Needs more than one selected part, otherwise nothing happens. The first selected locked
		/// part sets the target alone; otherwise every selected part contributes. With Top and tops
		/// 3, 5 and 4, the target is 5 and the parts move 2, 0 and 1. Locked parts are not moved by
		/// MoveShapePart.
		/// </summary>
		public string AlignSelected( AlignmentMethod type )
		{
			string error = null;
			List<StructuralSectionPart> parts = mSectionParts.Where( p => p.IsSelected ).ToList();

			StructuralSectionPart alignToPart = mSectionParts.Where( p => p.IsSelected && p.IsLocked ).FirstOrDefault();

			if (1 < parts.Count)
			{
				Point3D alignPoint = new Point3D();
				InitializeAlignPoint( type, alignPoint );

				if (alignToPart != null)
				{
					UpdateAlignPoint( alignToPart, type, alignPoint );
				}
				else
				{
					foreach (var part in parts)
					{
						UpdateAlignPoint( part, type, alignPoint );
					}
				}

				// For Horizontal and Vertical the sum of centres is divided by the part count,
				// unless a locked part set the point alone.
				if (alignToPart == null && (AlignmentMethod.Horizontal == type || AlignmentMethod.Vertical == type))
				{
					alignPoint.X /= parts.Count;
					alignPoint.Y /= parts.Count;
				}

				foreach (var part in parts)
				{
					Point3D shift = CalculateMove( part, alignPoint, type );
					error = MoveShapePart( part, shift.X, shift.Y );
					if (error != null)
					{
						break;
					}
				}
			}

			return error;
		}

		/// <summary>
		/// A large step is four times the bump, so bump 0.5 moving Up shifts the parts +2 in Y.
		/// With no selection it returns null and does nothing.
		/// </summary>
		public string MoveSelected( MovementMethod movementMethod, bool large, double bump )
		{
			string error = null;
			List<StructuralSectionPart> parts = mSectionParts.Where( p => p.IsSelected ).ToList();
			if (1 <= parts.Count)
			{
				Point3D shift = new Point3D();

				if (large)
				{
					bump *= 4;
				}

				switch (movementMethod)
				{
					case MovementMethod.Up:
						shift.Y = bump;
						break;
					case MovementMethod.Down:
						shift.Y = -bump;
						break;
					case MovementMethod.Left:
						shift.X = -bump;
						break;
					case MovementMethod.Right:
						shift.X = bump;
						break;
				}

				foreach (var part in parts)
				{
					error = MoveShapePart( part, shift.X, shift.Y );
					if (error != null)
					{
						break;
					}
				}
			}

			return error;
		}

		/// <summary>
		/// Needs more than two selected parts. Sorted by centre, part i targets min + i / (n - 1) ×
		/// range, so centres 0, 1 and 6 target 0, 3 and 6 and the middle part moves +2. Parts
		/// already on target are skipped. Locked parts keep their place even though a target was
		/// computed for them.
		/// </summary>
		public string SpaceEvenly( SpacingMethod type )
		{
			string error = null;
			var parts = mSectionParts.Where( p => p.IsSelected ).ToList();
			if (2 < parts.Count)
			{
				var minimum = double.MaxValue;
				var maximum = double.MinValue;

				foreach (var part in parts)
				{
					var current = SpacingMethod.Horizontal == type ? part.GeometricCenterX : part.GeometricCenterY;
					minimum = Math.Min( minimum, current );
					maximum = Math.Max( maximum, current );
				}

				List<StructuralSectionPart> toMove = null;
				if (SpacingMethod.Horizontal == type)
				{
					toMove = parts.OrderBy( p => p.GeometricCenterX ).ToList();
				}
				else
				{
					toMove = parts.OrderBy( p => p.GeometricCenterY ).ToList();
				}

				var upper = toMove.Count - 1;

				var range = maximum - minimum;

				if (range > DoubleUtility.Tolerance)
				{
					// Always holds here because the count exceeds two.
					Debugging.AssertCondition( upper > 0, "Too few shapes to space-evenly?" );

					for (int i = 0; i < toMove.Count; i++)
					{
						var part = toMove[i];
						double shiftX = 0;
						double shiftY = 0;
						var current = SpacingMethod.Horizontal == type ? part.GeometricCenterX : part.GeometricCenterY;
						var target = ((double)i) / upper * range + minimum;

						if (SpacingMethod.Horizontal == type)
						{
							shiftX = target - current;
							if (DoubleUtility.IsZero( shiftX ))
							{
								continue;
							}
						}
						else
						{
							shiftY = target - current;
							if (DoubleUtility.IsZero( shiftY ))
							{
								continue;
							}
						}

						error = MoveShapePart( part, shiftX, shiftY );
						if (error != null)
						{
							break;
						}
					}
				}
				else
				{
					error = "The shapes must be spread out or otherwise cannot be aligned.";
				}
			}

			return error;
		}

		/// <summary>
		/// Extremes start at ±1e30 so the first part replaces them; the centre sums start at 0.
		/// </summary>
		private static void InitializeAlignPoint( AlignmentMethod type, Point3D alignPoint )
		{
			switch (type)
			{
				case AlignmentMethod.Top:
					alignPoint.Y = -1e30;
					break;
				case AlignmentMethod.Bottom:
					alignPoint.Y = 1e30;
					break;
				case AlignmentMethod.Left:
					alignPoint.X = 1e30;
					break;
				case AlignmentMethod.Right:
					alignPoint.X = -1e30;
					break;
				case AlignmentMethod.Horizontal:
					alignPoint.Y = 0;
					break;
				case AlignmentMethod.Vertical:
					alignPoint.X = 0;
					break;
			}
		}

		/// <summary>
		/// Top and Right keep the largest value, Bottom and Left the smallest; Horizontal and
		/// Vertical add up centres, which AlignSelected then divides by the count.
		/// </summary>
		private static void UpdateAlignPoint( StructuralSectionPart part, AlignmentMethod type, Point3D alignPoint )
		{
			switch (type)
			{
				case AlignmentMethod.Top:
					alignPoint.Y = Math.Max( alignPoint.Y, part.Top );
					break;
				case AlignmentMethod.Bottom:
					alignPoint.Y = Math.Min( alignPoint.Y, part.Bottom );
					break;
				case AlignmentMethod.Left:
					alignPoint.X = Math.Min( alignPoint.X, part.Left );
					break;
				case AlignmentMethod.Right:
					alignPoint.X = Math.Max( alignPoint.X, part.Right );
					break;
				case AlignmentMethod.Horizontal:
					alignPoint.Y += part.GeometricCenterY;
					break;
				case AlignmentMethod.Vertical:
					alignPoint.X += part.GeometricCenterX;
					break;
			}
		}

		/// <summary>
		/// Only the axis for the chosen method gets a shift; the other stays zero.
		/// </summary>
		private static Point3D CalculateMove( StructuralSectionPart part, IPoint3D alignPoint, AlignmentMethod type )
		{
			Point3D shift = new Point3D( 0, 0, 0 );

			switch (type)
			{
				case AlignmentMethod.Top:
					shift.Y = alignPoint.Y - part.Top;
					break;
				case AlignmentMethod.Bottom:
					shift.Y = alignPoint.Y - part.Bottom;
					break;
				case AlignmentMethod.Left:
					shift.X = alignPoint.X - part.Left;
					break;
				case AlignmentMethod.Right:
					shift.X = alignPoint.X - part.Right;
					break;
				case AlignmentMethod.Horizontal:
					shift.Y = alignPoint.Y - part.GeometricCenterY;
					break;
				case AlignmentMethod.Vertical:
					shift.X = alignPoint.X - part.GeometricCenterX;
					break;
			}

			return shift;
		}

		/// <summary>
		/// Works only on a 1×1 array and returns null otherwise. The clone becomes 2×2 with
		/// spacings 1.5 times the width and height, so a part 4 wide and 2 tall gets spacings 6 and
		/// 3.
		/// </summary>
		public static ArrayPart GenerateShapeArray( ArrayPart part )
		{
			Debugging.AssertObject( part, "part sent to GenerateShapeArray" );

			if ((1 == part.Count1) && (1 == part.Count2))
			{
				var result = part.ArrayPartClone();

				result.Name = part.Name;
				result.Spacing1 = 1.5 * (result.Right - result.Left);
				result.Spacing2 = 1.5 * (result.Top - result.Bottom);
				result.Count2 = 2;
				result.Count1 = 2;

				return result;
			}

			return null;
		}

		/// <summary>
		/// The message narrows as each check passes: no selection, not an array part, then already
		/// an array when the 1×1 test fails. A valid result is copied onto the original part, which
		/// is then selected.
		/// </summary>
		public string GenerateShapeArray()
		{
			string error = "No shape was selected to generate an array.";

			var part = mSectionParts.FirstOrDefault( s => s.IsSelected );
			if (part != null)
			{
				error = "Part must be a array shape to generate an array.";
				var originalParts = part as ArrayPart;
				if (originalParts != null)
				{
					error = "Part is already an array";

					var result = GenerateShapeArray( originalParts );
					if (result != null)
					{
						error = result.IsValid();
						if (error == null)
						{
							originalParts.PrivateProjectAssignment( result );
							originalParts.PrivateProjectSelect( BaseData.SelectAction.Set );
						}
					}
				}
			}

			return error;
		}

		/// <summary>
		/// A 1×1 array becomes a polar array with Count1 of 7 and both spacings equal to width plus
		/// height; a 4×2 part gets spacing 6.
		/// </summary>
		public string GeneratePolarShapeArray()
		{
			string error = "No shape was selected to generate a polar array.";

			var part = mSectionParts.FirstOrDefault( s => s.IsSelected );
			if (part != null)
			{
				error = "Part must be a array shape to generate an array.";
				var originalPart = part as ArrayPart;
				if (originalPart != null)
				{
					error = "Part is already an array";

					if ((1 == originalPart.Count1) && (1 == originalPart.Count2))
					{
						var newPart = originalPart.ArrayPartClone();

						var widthPart = newPart.Right - newPart.Left;
						var heightPart = newPart.Top - newPart.Bottom;

						newPart.Spacing1 = widthPart + heightPart;
						newPart.Spacing2 = widthPart + heightPart;
						newPart.Count2 = 1;
						newPart.Count1 = 7;
						newPart.UsePolarArray = true;

						error = newPart.IsValid();
						if (error == null)
						{
							originalPart.PrivateProjectAssignment( newPart );
							originalPart.PrivateProjectSelect( BaseData.SelectAction.Set );
						}
					}
				}
			}

			return error;
		}

		/// <summary>
		/// Only the first selected part is checked. It must be an array part with more than one
		/// copy, otherwise the initial message is returned. The copies are cloned before the array
		/// is removed, and then added through AddShapes, which can rename them and stops at the
		/// first error.
		/// </summary>
		public string ExplodeShapeArray()
		{
			string error = "No array-shape was selected to explode.";
			var target = mSectionParts.FirstOrDefault( s => s.IsSelected );
			if (target != null)
			{
				var part = target as ArrayPart;
				if (part != null)
				{
					if (1 < part.Count1 || 1 < part.Count2)
					{
						var explodeParts = part.CloneTheParts();
						RemoveShapePart( target );
						error = AddShapes( explodeParts );
					}
				}
			}

			return error;
		}

		/// <summary>
		/// Moves every part whether selected or not; locked parts still stay put.
		/// </summary>
		public string MoveAllShapes( double dx, double dy )
		{
			if (dx.NotZero() || dy.NotZero())
			{
				foreach (StructuralSectionPart part in mSectionParts)
				{
					string error = MoveShapePart( part, dx, dy );
					if (error != null)
					{
						return error;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Accepts only a material that matches, by IsSameMaterial, one of those MaterialsUsed
		/// reports. It stores that matching instance rather than the argument. With no match it
		/// returns an error and leaves the base material unchanged.
		/// </summary>
		public string ChangeBaseMaterial( Material material )
		{
			Debugging.AssertObject( material, "Material must be defined" );

			var allUsed = this.MaterialsUsed();

			foreach (var available in allUsed)
			{
				if (available.IsSameMaterial( material ))
				{
					mBaseMaterial = available;
					return null;
				}
			}

			return "Base material must match one of the materials used by shapes in the model.";
		}

		/// <summary>
		/// Written both before and after the data so Read can check both ends.
		/// </summary>
		const int Version = 20181116;

		/// <summary>
		/// Layout: version, part count, each part, base material, shear flow locations, version.
		/// </summary>
		public void Write( BinaryWriter stream )
		{
			stream.Write( Version );
			stream.Write( mSectionParts.Count );
			foreach (var shape in mSectionParts)
			{
				SectionPartFactory.Write( stream, shape );
			}

			MaterialFactory.Write( stream, mBaseMaterial );
			ShearFlowLocations.Write( stream );
			stream.Write( Version );
		}

		/// <summary> Read one structural shape from the given stream. </summary>
		public void Read( BinaryReader stream, IReadReference project )
		{
			// Streams older than 20181116 carry a Box3D that is read and discarded. Parts are
			// appended directly, without the validation, renaming or material repair of
			// AddShapePart. Versions from 20131109 up to but not including 20171107 hold two extra
			// materials that are read and dropped.
			int version = stream.CheckVersion( "StructuralSection", Version );
			if (version < 20181116)
			{
				new Box3D().Read( stream );
			}

			mSectionParts.Clear();
			int count = stream.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var shape = SectionPartFactory.Read( stream, project );
				mSectionParts.Add( shape );
			}

			mBaseMaterial = MaterialFactory.Read( stream );
			if (20131109 <= version && version < 20171107)
			{
				MaterialFactory.Read<Concrete>( stream ); // these were the "standard" material of the old Model
				MaterialFactory.Read<Steel>( stream );
			}

			mShearFlowLocations = version >= 20181114 ? new ShearFlowLocations( stream ) : ShearFlowLocations.None;

			stream.DoubleCheckVersion( version );
		}

		/// <summary>
		/// Searches top-level parts first, then their children. The first ID match is returned cast
		/// to T, so a match of another type gives null without searching further.
		/// </summary>
		public T FindObjectByID<T>( int id ) where T : class, IID
		{
			foreach (var p in mSectionParts)
			{
				if (p.ID == id)
				{
					return p as T;
				}
			}

			foreach (var d in mSectionParts.SelectMany( p => p.Children ))
			{
				if (d.ID == id)
				{
					return d as T;
				}
			}

			return null;
		}

		/// <summary>
		/// The base material stays while any part uses it; otherwise the first part's material
		/// takes over. An empty list leaves it unchanged.
		/// </summary>
		private void FixUpBaseMaterial()
		{
			//if we have no parts that match, base it on the first part we have.
			if (!mSectionParts.Any( p => p.Material.IsSameMaterial( mBaseMaterial ) ))
			{
				var firstParts = mSectionParts.FirstOrDefault();
				if (firstParts != null)
				{
					mBaseMaterial = firstParts.Material;
				}
			}
		}

		/// <summary>
		/// On a clash, only the given part is renamed, and its new name is "Part n" whatever its
		/// old name was. For example, adding a second "Part 1" renames it to "Part 2" when that
		/// name is free.
		/// </summary>
		private void EnsureUniqueNames( StructuralSectionPart shape )
		{
			foreach (var part in mSectionParts)
			{
				if (part != shape &&
				    part.Name == shape.Name)
				{
					var newName = GetUniqueShapeName( "Part" );
					shape.PrivateProjectRename( newName );
					break;
				}
			}
		}
	}
}
