/*
 * Keeps an ordered list of section parts, a base material and shear-flow locations, and applies
 * every edit through methods that return an error message, or null on success. Additions go
 * through AddShapePart, which validates a part, appends it, renames it on a name clash and
 * re-picks the base material. Removals reset IDs and also re-pick the base material. Merge,
 * intersect, subtract and split read the parts' IsSelected flags, build new parts from polygons
 * with CreateImportOrRectangle, add them and only then remove the sources, so an error partway
 * leaves the new parts beside the old ones. Snap, align, spacing, rotation and array commands also
 * act on the selection, and Write and Read stream the whole model in a fixed, version-stamped
 * order.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Data.Flattening;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    /// <summary>
    /// Contains the shape information for the ShapeBuilder project.
    /// </summary>
    public class StructuralSection : IReadOnlyModel
    {
        /// <summary>
        /// Preference holding the material path looked up in MaterialDatabase when a parametric
        /// shape is added through AddShapePart(ISection, ...). If the lookup finds nothing,
        /// Steel.Default is used instead.
        /// </summary>
        public static readonly StringPreference ParametricMaterial = new StringPreference("Def. Parametric Material", @"IXRARIX\Steel\ASTM A36");

        /// <summary>
        /// List order matters. FixUpBaseMaterial falls back to the first part,
        /// IntersectSelectedShapes takes the first and last selected part, and snapping treats the
        /// earlier selected part as part1.
        /// </summary>
        private readonly List<StructuralSectionPart> mSectionParts;
        /// <summary>
        /// Kept equal to the material of some part while any parts exist. FixUpBaseMaterial
        /// restores that after adds, removals and edits, and ChangeBaseMaterial only accepts a
        /// material already in use.
        /// </summary>
        private Material mBaseMaterial;
        /// <summary>
        /// Starts as None and is replaced only by ModifyShearFlowLocations or Read.
        /// </summary>
        private ShearFlowLocations mShearFlowLocations;

        // Base Constructor
        public StructuralSection()
        {
            mSectionParts = new List<StructuralSectionPart>();
            mBaseMaterial = Steel.Default;
            mShearFlowLocations = ShearFlowLocations.None;
        }

        /// <summary>
        /// Returns the live list itself, not a copy, so it reflects later edits.
        /// </summary>
        public IReadOnlyList<StructuralSectionPart> ShapeParts => mSectionParts;
        public Material BaseMaterial => mBaseMaterial;
        public ShearFlowLocations ShearFlowLocations => mShearFlowLocations;

        /// <summary>
        /// The new locations are stored before IsValid runs, so an invalid value is kept anyway and
        /// the returned message only reports the problem.
        /// </summary>
        public string ModifyShearFlowLocations(ShearFlowLocations locations)
        {
            Debugging.AssertObject(locations, nameof(locations) + " sent to ModifyShearFlowLocations");
            mShearFlowLocations = locations;
            return mShearFlowLocations.IsValid();
        }

        /// <summary>
        /// Tries baseName followed by a space and 1, 2, 3 and so on, and returns the first
        /// candidate that no part is named; baseName on its own is never returned. With parts
        /// "Plate 1" and "Plate 2" present, "Plate" gives "Plate 3". The loop ends because each
        /// candidate is distinct and the part list is finite.
        /// </summary>
        public string GetUniqueShapeName(string baseName)
        {
            Debugging.AssertString(baseName, nameof(baseName) + " must be defined");
            int i = 1;
            while (true)
            {
                string name = baseName + " " + i;
                bool isUnique = true;
                // Search for the name in the existing shapes
                foreach (var shape in mSectionParts)
                {
                    if (name == shape.Name)
                    {
                        isUnique = false;
                        break;
                    }
                }

                if (isUnique)
                {
                    return name;
                }
                i++;
            }
        }

        /// <summary>
        /// Try to add a shape with its centroid at the specified location.
        /// </summary>
        public string AddShapePart(ISection section, double x, double y, bool zeroIfFirst)
        {
            // Local function that turns the incoming section into a part. Parametric shapes take
            // the preference material, database shapes are wrapped as they are, and any other type
            // gives null, which the caller reports as an unknown type.
            StructuralSectionPart ToPart()
            {
                if (section is BaseParametricShape parametricShape)
                {
                    var name = GetUniqueShapeName(parametricShape.Name);
                    var shape = parametricShape;
                    // If the preference names a material the database doesn't hold, the part falls
                    // back to default steel with no message.
                    var material = MaterialDatabase.DB.FindMaterial(ParametricMaterial.Text) ?? Steel.Default;
                    return new ParametricStructuralSectionPart(name, shape, material);
                }

                if (section is DB_Base db)
                {
                    var name = GetUniqueShapeName(db.Name);
                    // No material argument is passed for database parts, so the preference plays
                    // no part here.
                    return new DatabaseSectionPart(name, db);
                }

                return null;
            }

            var part = ToPart();
            if (part == null)
                return "Unknown shape type in AddShapePart";

            // The location is set before the add, so zeroIfFirst can still override it with the
            // origin when the model is empty.
            part.Location = new Point3D(x,y,0);
            return AddShapePart(part, zeroIfFirst);
        }

        /// <summary>
        /// Add a shape provided it does not intersect anything already added and the material type agrees
        /// </summary>
        public string AddShapePart(StructuralSectionPart shape, bool zeroCentroid = false)
        {
            // Acceptance rests on the part's own IsValid and on CheckShapeGeometry; no test
            // against other parts' geometry happens here.
            Debugging.AssertObject(shape, nameof(shape));
            Debugging.AssertCondition(!mSectionParts.Contains(shape), "shape already added");
            string error = shape.IsValid();
            if (error == null)
            {
                error = CheckShapeGeometry(shape);
                if (error == null)
                {
                    // Only a part added to an empty model can be moved to the origin; later parts
                    // keep their location.
                    if (zeroCentroid && !mSectionParts.Any())
                    {
                        shape.Location = Point3D.Origin;
                    }

                    // The add must come before EnsureUniqueNames, which scans the list and skips
                    // the part itself. It must also come before FixUpBaseMaterial, which picks the
                    // first part's material when the current base is unused. On an empty model,
                    // the first part's material therefore becomes the base unless it matches the
                    // default steel.
                    mSectionParts.Add(shape);
                    EnsureUniqueNames(shape);
                    FixUpBaseMaterial();
                }
            }
            return error;
        }

        private string CheckShapeGeometry(StructuralSectionPart shape)
        {
            // Database parts without real geometry are refused; every other part passes this
            // check.
            if (shape is DatabaseSectionPart dbShape && !dbShape.HasRealGeometry)
                return "Analysis Blobs without geometry cannot be added to a ShapeBuilder project";
            return null;
        }

        /// <summary>
        /// Add a polygonal shape to the model
        /// </summary>
        public string AddShape(IEnumerable<IPoint3D> points)
        {
            Debugging.AssertObject(points, nameof(points) + " sent to AddShape");
            // TryConstructPolygon3D gives null when the points can't form a polygon, and that is
            // reported as a message instead of an exception.
            Polygon3D boundary = Polygon3D.TryConstructPolygon3D(points, null);
            if (boundary == null)
            {
                return "Points do not form a valid boundary.";
            }
            // Clockwise input is reversed, so the stored boundary always winds counter-clockwise.
            if (boundary.HasClockwiseOrdering)
            {
                boundary.ReverseCorners();
            }

            // Every polygon added here starts as "Part 1" with the current base material. If that
            // name is taken, EnsureUniqueNames renames it through GetUniqueShapeName("Part"), so
            // with "Part 1" already present it becomes "Part 2".
            var importedPart = new ImportedStructuralSectionPart("Part 1", boundary, BaseMaterial);

            return AddShapePart(importedPart, false);
        }

        /// <summary>
        /// Add a collection of shapes provided it does not intersect anything already added
        /// </summary>
        public string AddShapes(IEnumerable<StructuralSectionPart> parts)
        {
            // Parts are added in order and the loop stops at the first error. Parts added before
            // that stay in the model, and an empty sequence returns null.
            string error = null;
            foreach (var part in parts)
            {
                error = AddShapePart(part, false);
                if (error != null)
                    break;
            }
            return error;
        }

        public string RemoveShapePart(StructuralSectionPart originalShape)
        {
            Debugging.AssertObject(originalShape, nameof(originalShape));
            Debugging.CheckCondition(mSectionParts.Contains(originalShape));
            // Before the part leaves the list, it and every child are given the ID -1;
            // RemoveSelectedParts does the same reset.
            originalShape.PrivateProjectSetID(-1);
            foreach (var child in originalShape.Children)
            {
                child.PrivateProjectSetID(-1);
            }
            mSectionParts.Remove(originalShape);
            FixUpBaseMaterial();
            // Always null as written, so callers' error checks after a removal never trigger from
            // this method.
            return null;
        }

        public string ModifyShapePart(StructuralSectionPart originalShape, StructuralSectionPart shapeTemplate)
        {
            Debugging.AssertObject(originalShape, nameof(originalShape));
            Debugging.AssertObject(shapeTemplate, nameof(shapeTemplate));
            Debugging.CheckCondition(mSectionParts.Contains(originalShape));
            string error = shapeTemplate.IsValid();
            if (error == null)
            {
                // The template's data is assigned into the existing object, so the part keeps its
                // place in the list and the same object stays referenced. Names and base material
                // are then re-checked because the template may change both.
                originalShape.PrivateProjectAssignment(shapeTemplate);
                EnsureUniqueNames(originalShape);
                FixUpBaseMaterial();
            }
            return error;
        }
        public string ModifyShapeParts(ModificationSet<StructuralSectionPart> shapes)
        {
            Debugging.AssertObject(shapes, nameof(shapes));

            // Select is lazy and FirstOrDefault stops at the first non-null message. Once one pair
            // fails, later pairs are never modified, while earlier ones stay changed. With no
            // errors, every pair is processed and null is returned.
            return shapes
                .Select(pair => ModifyShapePart(pair.Original, pair.Template))
                .FirstOrDefault(error => error != null);
        }

        public string ModifyShapePart(ParametricStructuralSectionPart originalShape, BaseParametricShape shapeTemplate)
        {
            Debugging.AssertObject(originalShape, nameof(originalShape));
            Debugging.AssertObject(shapeTemplate, nameof(shapeTemplate));
            // Dimensions are checked before any copy is built. The change is tried on a copy, and
            // the original is overwritten only once the copy validates, so it stays untouched if
            // validation fails or the shape change throws.
            var error = shapeTemplate.ValidateDimensions();
            if (error == null)
            {
                try
                {
                    var newShape = new ParametricStructuralSectionPart(originalShape);
                    newShape.ChangeParametricShape(shapeTemplate);
                    error = newShape.IsValid();
                    if (error == null)
                    {
                        originalShape.PrivateProjectAssignment(newShape);
                    }
                }
                catch (IXRARIXException ex)
                {
                    // Only IXRARIXException is turned into a message and logged; other exceptions
                    // propagate. Unlike the general overload, this overload and the database one
                    // neither rename nor re-pick the base material, and neither checks that the
                    // part belongs to this model.
                    error = "Change results in an ill-defined parametric shape.";
                    Log.Error(ex == null ? error : error + " " + ex.Message);
                }
            }
            return error;
        }

        public string ModifyShapeParts(IEnumerable<Tuple<ParametricStructuralSectionPart, BaseParametricShape>> shapes)
        {
            Debugging.AssertObject(shapes, nameof(shapes) + " sent to ModifyShapeParts");
            // Same lazy first-error behaviour as the other ModifyShapeParts: processing stops at
            // the first failing tuple, and earlier tuples stay applied.
            string error = shapes
                .Select(pair => ModifyShapePart(pair.Item1, pair.Item2))
                .FirstOrDefault(e => e != null);
            return error;
        }

        public string ModifyShapePart(DatabaseSectionPart originalShape, DB_Base shapeTemplate)
        {
            Debugging.AssertObject(originalShape, nameof(originalShape));
            Debugging.AssertObject(shapeTemplate, nameof(shapeTemplate));
            // The template is validated, then applied to a copy, and the copy is validated again
            // before its data is assigned into the original.
            var error = shapeTemplate.IsValid();
            if (error == null)
            {
                var newShape = new DatabaseSectionPart(originalShape);
                newShape.ChangeDataBaseShape(shapeTemplate);
                error = newShape.IsValid();
                if (error == null)
                {
                    originalShape.PrivateProjectAssignment(newShape);
                }
            }
            return error;
        }

        /// <summary>
        /// Move the specified shape by the specified distance as provided as deltas.
        /// </summary>
        public string MoveShapePart(StructuralSectionPart originalShape, double dx, double dy)
        {
            Debugging.AssertObject(originalShape, nameof(originalShape) + " sent to MoveShapePart");
            Debugging.AssertCondition(mSectionParts.Contains(originalShape), "Tried to move an unknown shape");

            // Deltas within DoubleUtility.Tolerance on both axes are ignored, and locked parts are
            // skipped. The method returns null in every case, so callers can't tell a skipped move
            // from one that was done.
            if (Math.Abs(dx) > DoubleUtility.Tolerance || Math.Abs(dy) > DoubleUtility.Tolerance)
            {
                if (!originalShape.IsLocked)
                {
                    originalShape.PrivateProjectSuppressIDCheck(true);
                    // Each part that actually moves is marked selected, so commands built on this
                    // method leave every moved part selected. The ID-check suppression calls
                    // bracket the change and must stay paired when steps are added.
                    originalShape.PrivateProjectSelect(BaseData.SelectAction.Select);
                    originalShape.Location = new Point3D(originalShape.Location.X + dx, originalShape.Location.Y + dy, 0);
                    originalShape.PrivateProjectSuppressIDCheck(false);
                }
            }
            return null;
        }

        /// <summary>
        /// Move the specified shapes by the specified distance as provided as deltas.
        /// </summary>
        public string MoveShapes(IEnumerable<StructuralSectionPart> parts, double dx, double dy)
        {
            string error = null;
            foreach (var part in parts)
            {
                error = MoveShapePart(part, dx, dy);
                if (error != null)
                    break;
            }
            return error;
        }

        #region Rotations

        public string RotateToHorizontal(IEnumerable<DimensionTarget> targets, IPoint3D centroid)
        {
            return RotateToAlign(Vector3D.GlobalX, targets, centroid);
        }

        public string RotateToVertical(IEnumerable<DimensionTarget> targets, IPoint3D centroid)
        {
            return RotateToAlign(Vector3D.GlobalY, targets, centroid);
        }

        private string RotateToAlign(IVector3D v, IEnumerable<DimensionTarget> targets, IPoint3D centroid)
        {
            // Exactly two selected dimension targets define the line to be turned onto the axis;
            // any other count returns a message before anything changes.
            var selected = targets.Where(t => t.IsSelected).ToList();
            if (selected.Count != 2)
            {
                return "Please select two points.";
            }

            var line = new Line3D(selected[0].CurrentLocation, selected[1].CurrentLocation);

            if (v.Dot(line) < 0) // Ensure we travel in the same direction as the axis
            {
                // A negative dot product means the line points more than a right angle away from
                // the axis; reversing it means the smaller turn is measured.
                line = new Line3D(line.EndPoint, line.StartPoint);
            }

            // alpha is the angle between the axis and the line. The line is turned by alpha about
            // Z only to learn which sign the turn needs.
            double alpha = v.Angle(line);
            line.RotateAbout(line.StartPoint, alpha, Vector3D.GlobalZ);

            // If turning by alpha did not make the line parallel to the axis, the turn has to go
            // the other way, so alpha is negated before the parts are rotated.
            if (!line.IsParallel(v))
            {
                alpha *= -1.0;
            }

            // A null centroid means the parts pivot about the origin.
            return RotateAboutPoint(alpha, centroid ?? Point3D.Origin);
        }

        /// <summary>
        /// Rotate the specified shapes by the specified angle.
        /// </summary>
        public string RotateAboutPoint(double alpha, IPoint3D pointOfRotation)
        {
            // With no part selected, the whole model rotates. Rotation stops at the first part
            // that returns an error, though RotateShapeAboutPoint as written returns null in every
            // case.
            IEnumerable<StructuralSectionPart> selected = ShapeParts.Where(p => p.IsSelected);
            if (!selected.Any())
            {
                selected = ShapeParts;
            }
            foreach (var part in selected)
            {
                string error = RotateShapeAboutPoint(part, alpha, pointOfRotation);
                if (error != null)
                    return error;
            }
            return null;
        }

        /// <summary>
        /// Rotate the specified shapes by the specified angle about a created point.
        /// </summary>
        public string RotateShapeAboutPoint(StructuralSectionPart originalShape, double alpha, IPoint3D pointOfRotation)
        {
            Debugging.AssertObject(originalShape, nameof(originalShape));
            Debugging.CheckCondition(mSectionParts.Contains(originalShape));
            // Locked parts are skipped without an error, and an angle that NotZero treats as zero
            // changes nothing.
            if (originalShape.IsLocked)
                return null;

            if (alpha.NotZero())
            {
                originalShape.PrivateProjectSuppressIDCheck(true);
                // The rotation angle is accumulated, and the location is orbited about the pivot,
                // so a part off the pivot both turns and moves. A mirrored part's angle runs the
                // other way.
                double newAlpha = originalShape.RotationAngle + (originalShape.IsMirrored ? -alpha : alpha);
                originalShape.RotationAngle = newAlpha;
                // A part already at the pivot only turns. Otherwise its location is copied into a
                // new point, orbited about the pivot by the unmirrored alpha and assigned back.
                if (!originalShape.Location.IsSameLocation(pointOfRotation))
                {
                    Point3D center = new Point3D(originalShape.Location);
                    center.RotateAbout(pointOfRotation, alpha, Vector3D.GlobalZ);
                    originalShape.Location = center;
                }
                originalShape.PrivateProjectSuppressIDCheck(false);
            }
            return null;
        }
        #endregion

        #region Merge and Intersect
        /// <summary>
        /// Remove all selected parts from the section.
        /// </summary>
        public bool RemoveSelectedParts()
        {
            var converted = false;
            // Walking the list from the end lets Remove drop items without shifting ones not yet
            // visited. With parts A, B and C where A and C are selected, C is removed first and
            // then A, leaving B.
            for (int i = mSectionParts.Count - 1; i >= 0; i--)
            {
                var shape = mSectionParts[i];
                if (!shape.IsSelected)
                {
                    continue;
                }
                // Same ID reset as RemoveShapePart, done inline so FixUpBaseMaterial runs once
                // after all removals and only if something was removed.
                shape.PrivateProjectSetID(-1);
                foreach (var child in shape.Children)
                {
                    child.PrivateProjectSetID(-1);
                }
                mSectionParts.Remove(shape);
                converted = true;
            }
            if (converted)
            {
                FixUpBaseMaterial();
            }
            return converted;
        }

        public string MergeSelectedShapes()
        {
            List<StructuralSectionPart> selectedParts = new List<StructuralSectionPart>();
            Material matFirst = null;
            foreach (var sp in mSectionParts)
            {
                if (!sp.IsSelected)
                    continue;
                selectedParts.Add(sp);
                // The material of the first selected part in list order is the reference. Any
                // other selected part with a different material stops the merge before anything
                // changes.
                if (matFirst == null)
                    matFirst = sp.Material;
                else if (!sp.Material.IsSameMaterial(matFirst))
                    return "Only shapes of the same material may be merged.";
            }
            // Zero or one selected part is refused.
            if (selectedParts.Count <= 1)
                return "Please select at least two shapes to merge.";

            // AutoFlattener combines the selected parts into shapes, each with a boundary and
            // holes. Its error is passed back unchanged and nothing is modified.
            var result = AutoFlattener.Flatten(selectedParts);
            if (result.Error != null)
                return result.Error;

            // Take each of the merged shapes and add the resulting shape as a new shape
            foreach (var shape in result.Item)
            {
                // Each merged boundary and each hole becomes its own part with the common
                // material. A polygon accepted as a rectangle becomes a parametric part, and
                // anything else becomes an imported polygon.
                var newPart = CreateImportOrRectangle(shape.Name, shape.Boundary, matFirst);
                var error = AddShapePart(newPart);
                if (error != null)
                    return error;

                var holeNo = 0;
                // Add the cutouts, marking them as holes
                foreach (var hole in shape.Holes)
                {
                    // Holes are named after their shape plus a running number, so a shape named
                    // "Merged" gives holes "Merged1" and "Merged2". A clash with an existing name
                    // is resolved by EnsureUniqueNames during the add.
                    newPart = CreateImportOrRectangle(shape.Name+(++holeNo),hole,matFirst);
                    error = AddShapePart(newPart);
                    if (error != null)
                        return error;
                }
            }

            // Remove the source shapes
            foreach (var shape in selectedParts)
            {
                // Sources are removed only after every new part has been added. An earlier add
                // error returns with the new parts added so far and all sources still present.
                var error = RemoveShapePart(shape);
                if (error != null)
                    return error;
            }

            return null;
        }

        public static StructuralSectionPart CreateImportOrRectangle(string name,IPolygon3D polygon, Material material)
        {
            Debugging.AssertString(name, nameof(name)+" in CreateImportOrRectangle");
            Debugging.AssertObject(polygon, nameof(polygon)+" in CreateImportOrRectangle");
            Debugging.AssertObject(material, nameof(material)+" in CreateImportOrRectangle");
            // Build this part as a rect
            ParametricStructuralSectionPart newPart = null;
            // Only polygons that IsARectangle accepts are tried as parametric rectangles.
            // Everything else, and any rectangle whose rebuilt outline doesn't match, falls
            // through to an imported part.
            if (polygon.IsARectangle())
            {
                // A clockwise rectangle is built with IsAHole set.
                bool isHole = polygon.HasClockwiseOrdering;

                // Grab geometry
                IPoint3D p1 = polygon.Corner(0);
                IPoint3D p2 = polygon.Corner(1);
                IPoint3D p3 = polygon.Corner(2);
                IPoint3D ctr = polygon.Centroid;
                // First attempt: the edge from corner 0 to corner 1 sets the rotation, and the two
                // edges from corners 0 to 2 give the sizes. The rebuilt boundary must sit at the
                // same location as the polygon to be kept.
                newPart = MakeShape(name, material, isHole, p1, p2, p3, ctr);
                if (newPart != null)
                {
                    // Check for backwards rects
                    if (!polygon.IsSameLocation((newPart.Geometry.First().Boundary)))
                    {
                        // Maybe it was backwards
                        p1 = polygon.Corner(3);
                        // Second attempt with corners 1, 2 and 3. The reference edge becomes
                        // corner 1 to corner 2, so the two sizes trade places and the other edge
                        // sets the angle; a mismatch again drops the parametric part.
                        newPart = MakeShape(name, material, isHole, p2, p3, p1, ctr);
                        if (newPart != null)
                        {
                            if (!polygon.IsSameLocation((newPart.Geometry.First().Boundary)))
                            {
                                // It wasn't backwards too. NEXT!
                                newPart = null;
                            }
                        }
                    }
                }
            }

            // If all else fails
            if (newPart != null)
                return newPart;
            // The fallback keeps the polygon's exact corners and winding as an imported part.
            return new ImportedStructuralSectionPart(name, polygon, material);
        }

        private static ParametricStructuralSectionPart MakeShape(string name, Material material, bool isHole, IPoint3D p1, IPoint3D p2, IPoint3D p3, IPoint3D ctr)
        {
            // The p1 to p2 edge gives the rotation angle against global X and the second size. The
            // p2 to p3 edge gives the first size passed to RectangleShape.
            var shortLine = new Line3D(p1, p2);
            var angle1 = shortLine.Angle(Vector3D.GlobalX);
            var changeLine = new Line3D(p2, p3);
            var ogDimension1 = shortLine.Length;
            var ogDimension2 = changeLine.Length;
            // An edge of 0.01 or less gives null, which the caller treats as not a rectangle.
            if (ogDimension2 > 0.01 && ogDimension1 > 0.01)
            {
                var geometry = new RectangleShape(ogDimension2, ogDimension1);
                var structural = new ParametricStructuralSectionPart(name, geometry, material);
                structural.IsAHole = isHole;
                if (angle1.NotZero())
                {
                    // A zero angle leaves the rectangle's default rotation. The part is then
                    // centred on the polygon's centroid.
                    structural.RotationAngle = angle1;
                }
                structural.Location = ctr;
                return structural;
            }

            return null;
        }

        public string IntersectSelectedShapes()
        {
            List<StructuralSectionPart> selectedParts = new List<StructuralSectionPart>();
            Material commonMaterial = null;
            foreach (var sp in mSectionParts)
            {
                if (!sp.IsSelected)
                    continue;
                selectedParts.Add(sp);
                if (commonMaterial == null)
                    commonMaterial = sp.Material;
                else if (!sp.Material.IsSameMaterial(commonMaterial))
                    return "Only shapes of the same material may be intersected.";
            }
            // Intersection needs exactly two selected parts, both of one material.
            if (selectedParts.Count != 2)
                return "Please select at exactly two shapes to intersect.";

            // First and Last pick the two parts in model order.
            var part0 = selectedParts.First();
            var part1 = selectedParts.Last();

            // Parts with several geometry pieces are refused because only one boundary per part
            // goes to the clipper. Holes inside a piece are not used.
            if (part0.Geometry.Count() > 1 || part1.Geometry.Count() > 1)
                return "Only single-boundary parts may be intersected.";
            // Both parts must be holes or both solid, and the result follows that setting.
            if (part0.IsAHole != part1.IsAHole)
                return "Only parts with the same 'hole' setting can be intersected";

            var material = part0.Material;
            var isHole = part0.IsAHole;
            var polyA = part0.Geometry.First().Boundary;
            var polyB = part1.Geometry.First().Boundary;

            var list = new List<Polygon3D>();
            // When Intersect reports false, nothing is added or removed and null is returned.
            if (Polygon3DClipper.Default.Intersect(polyA, polyB, out list))
            {
                foreach (var p in list)
                {
                    // The counter is static, so numbering continues across every StructuralSection
                    // in the process and never restarts.
                    ++nIntersection;
                    var newPart = CreateImportOrRectangle("Intersection " + nIntersection, p, material);
                    // CreateImportOrRectangle may already set IsAHole from a rectangle's winding;
                    // for hole sources, the value it produced is flipped rather than set.
                    if (isHole)
                        newPart.IsAHole = !newPart.IsAHole;
                    var error = AddShapePart(newPart);
                    if (error != null)
                        return error;
                }

                //remove the originals on success
                var error0 = RemoveShapePart(part0);
                if (error0 != null)
                    return error0;
                var error1 = RemoveShapePart(part1);
                if (error1 != null)
                    return error1;
            }

            return null;
        }

        /// <summary>
        /// Shared by all instances, so the numbers only grow.
        /// </summary>
        private static int nIntersection = 0;
        #endregion

        #region Subtract

        public string SubtractSelectedShapes()
        {
            // Selected solids are the pieces being cut and selected holes are the cutters, so at
            // least one of each must be selected.
            var selectedShapes = mSectionParts.Where(p => p.IsSelected && !p.IsAHole).ToList();
            var selectedHoles = mSectionParts.Where(p => p.IsSelected && p.IsAHole).ToList();
            if (selectedShapes.Any() == false)
                return "Select at least one section part before subtracting the shapes.";
            if (selectedHoles.Any() == false)
                return "Select at least one hole before subtracting the shapes.";

            // Each solid becomes a SubtractData holding all its boundaries together with its
            // material.
            var structuralParts = selectedShapes.Select(p => new SubtractData(p.Geometry.Select(g => g.Boundary), p.Material)).ToList();
            // The cutters are the boundaries of the selected hole parts plus the holes inside the
            // solids' own geometry pieces. A solid's existing holes are therefore cut from the
            // resulting pieces as well.
            var toSubtract = selectedHoles.SelectMany(p => p.Geometry.Select(g => g.Boundary))
                                          .Concat(selectedShapes.SelectMany(p => p.Geometry.SelectMany(g => g.Holes))).ToList();

            // Go through each shape we want to subtract and subtract it from all material shapes 
            // and then add back in any shapes that result from the operation
            string result = Subtract(structuralParts, toSubtract)
                            .Select(AddResultsFromSubtract)
                            .FirstOrDefault(error => !string.IsNullOrEmpty(error));
            // An error returns before any selected part is removed, but the parts added before it
            // stay.
            if (!string.IsNullOrEmpty(result))
                return result;

            // Remove the shapes that were Subtracted from
            if (!RemoveSelectedParts())
            {
                // Reached only when no selected part is left to remove at this point.
                return "Failed to Subtract parts.";
            }

            return null;
        }

        static IEnumerable<SubtractData> Subtract(IReadOnlyList<SubtractData> parts, IReadOnlyList<IPolygon3D> toSubtract)
        {
            // Aggregate applies each cutter in turn to every piece produced by the previous
            // cutter. A solid with two boundaries gives two SubtractData after the first cutter,
            // one per boundary; after the second cutter there is one per polygon those two held.
            return toSubtract.Aggregate(parts, Subtract);
        }

        static IReadOnlyList<SubtractData> Subtract(IReadOnlyList<SubtractData> parts, IPolygon3D toSubtract)
        {
            // One SubtractData is produced per input polygon, so each piece carries its own
            // material forward. An Empty result adds no polygons to the next round.
            return parts.SelectMany(part => part.Shapes.Select(p => Subtract(p, toSubtract, part.Material))).ToList();
        }

        static SubtractData Subtract(IPolygon3D a, IPolygon3D b, Material m)
        {
            // If the section totally overlaps the hole then all geometry is removed and we should just ignore the section
            if (b.IsPolygonContained(a, true))
            {
                return SubtractData.Empty;
            }

            // Otherwise, attempt to subtract from the section
            if (!Polygon3DClipper.Default.Subtract(a, b, out List<Polygon3D> subtractedList))
            {
                // If nothing changed then create a new section from the original geometry
                return new SubtractData(a.SequenceOne(), m);
            }

            // If some clipping occurred then create new sections for each piece
            return new SubtractData(subtractedList, m);
        }

        /// <summary>
        /// Pairs a list of polygons with the material they came from. Empty holds no polygons and a
        /// null material, and one shared instance serves every empty result.
        /// </summary>
        private class SubtractData
        {
            private SubtractData()
            {
                Material = null;
                Shapes = Enumerable.Empty<IPolygon3D>().ToList();
            }

            public SubtractData(IEnumerable<IPolygon3D> shapes, Material material)
            {
                Material = material;
                Shapes = shapes.ToList();
            }

            public Material Material { get; }
            public IReadOnlyList<IPolygon3D> Shapes { get; }

            public static SubtractData Empty { get; } = new SubtractData();
        }

        private string AddResultsFromSubtract(SubtractData data)
        {
            // Each resulting polygon becomes a part named "Subtract" plus a static counter and is
            // added. Evaluation is lazy, so adding stops at the first error message and later
            // polygons are skipped.
            return data.Shapes
                        .Select(r => CreateImportOrRectangle("Subtract " + ++mSubtractCounter, r, data.Material))
                        .Select(p => AddShapePart(p, false))
                        .FirstOrDefault(error => !string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Static, so the numbering is shared by all instances and never restarts.
        /// </summary>
        private static int mSubtractCounter = 0;
        #endregion

        #region Split

        public string SplitSelectedShapes(double offset, bool splitHorizontal)
        {
            // Exactly one selected part can be split.
            if (1 != mSectionParts.Count(s => s.IsSelected))
            {
                return "Please select a single shape to be split.";
            }
            var part = mSectionParts.First(s => s.IsSelected);
            var material = part.Material;
            var isHole = part.IsAHole;
            // Only the first boundary places the split line, but every geometry piece of the part
            // is then split with the same clip rectangles.
            var original = part.Geometry.First().Boundary;

            // Two rectangles that overlap the part on each side of the split line are built.
            // Subtracting one keeps the far side and subtracting the other keeps the near side, so
            // together they give both halves.
            // They reach past every geometry piece, so each is cut or lies wholly on one side.
            var padding = 1.05 * Math.Max(part.Right - part.Left, part.Top - part.Bottom);
            // For a horizontal split, clip1 covers y above the line; for a vertical split, it
            // covers x left of the line. clip2 covers the opposite side. Both are built from the
            // first boundary's box with the padding taken from the whole part.
            var clip1 = MakeClip(original, offset, splitHorizontal, true, padding);
            var clip2 = MakeClip(original, offset, splitHorizontal, false, padding);
            // TryConstructPolygon3D may return null for a clip, and then no part changes.
            if (clip1 == null || clip2 == null)
                return "Cannot split, input data is invalid.";

            string error = null;
            // Every geometry piece is split by the same two clips. The part is removed only after
            // all pieces have been added, so an error returns with the original still present
            // beside any pieces added so far.
            foreach (var g in part.Geometry)
            {
                error = SplitGeometry(g, clip1, clip2, material, isHole);
                if (error != null)
                    return error;
            }

            error = RemoveShapePart(part);
            if (error != null)
                return error;

            return null;
        }

        private string SplitGeometry(IGeometryPart part, IPolygon3D clip1, IPolygon3D clip2, Material material, bool originalIsHole)
        {
            //boundary 
            var error = SplitPolygon(part.Boundary, clip1, clip2, material, originalIsHole);
            if (error != null)
                return error;

            //holes 
            foreach (var hole in part.Holes)
            {
                // Holes inside a piece are split too and added as separate parts with IsAHole set.
                error = SplitPolygon(hole, clip1, clip2, material, true);
                if (error != null)
                    return error;
            }
            return null;
        }

        private string SplitPolygon(IPolygon3D original, IPolygon3D clip1, IPolygon3D clip2, Material material, bool originalIsHole)
        {
            //subtract clip1
            var error = SubtractClip(original, clip1, material, originalIsHole);
            if (error != null)
                return error;

            //subtract clip2 
            error = SubtractClip(original, clip2, material, originalIsHole);
            // Subtracting each clip in turn yields the two halves, and each piece returned is
            // added as its own part.
            return error;
        }

        /// <summary>
        /// The offset is measured from the minimum corner of the bounding box. The rectangle
        /// reaches past the box by the padding on its other three sides.
        /// </summary>
        private Polygon3D MakeClip(IPolygon3D original, double offset, bool splitHorizontal, bool topOrLeft, double padding)
        {
            // MinimumPoint and MaximumPoint are named topLeft and bottomright here but are simply
            // the box's minimum and maximum corners.
            var originalBox = original.GetBounds();
            var topLeft = originalBox.MinimumPoint;
            var bottomright = originalBox.MaximumPoint;
            Point3D p1;
            Point3D p2;
            Point3D p3;
            Point3D p4;
            if (splitHorizontal)
            {
                // For a box 4 wide and 10 tall from (0,0), an offset of 3 and a padding of 1.05 ×
                // 10 = 10.5, the line is y = 3. The upper clip spans y from 3 to 20.5 and the
                // lower one from -10.5 to 3, both with x from -10.5 to 14.5.
                var line = topLeft.Y + offset;
                if (topOrLeft)
                {
                    // Covers from the line up past the box top, overhanging left and right by the
                    // padding.
                    p1 = new Point3D(bottomright.X + padding, bottomright.Y + padding);
                    p2 = new Point3D(bottomright.X + padding, line);
                    p3 = new Point3D(topLeft.X - padding, line);
                    p4 = new Point3D(topLeft.X - padding, bottomright.Y + padding);

                }
                else
                {
                    // Covers from past the box bottom up to the line.
                    p1 = new Point3D(topLeft.X - padding, line);
                    p2 = new Point3D(topLeft.X - padding, topLeft.Y - padding);
                    p3 = new Point3D(bottomright.X + padding, topLeft.Y - padding);
                    p4 = new Point3D(bottomright.X + padding, line);
                }

            }
            else
            {
                // For a vertical split, the line is an x value measured from the box's minimum x.
                var line = topLeft.X + offset;
                if (topOrLeft)
                {
                    // Covers from past the box's left edge to the line.
                    p1 = new Point3D(line, bottomright.Y + padding);
                    p2 = new Point3D(line, topLeft.Y - padding);
                    p3 = new Point3D(topLeft.X - padding, topLeft.Y - padding);
                    p4 = new Point3D(topLeft.X - padding, bottomright.Y + padding);
                }
                else
                {
                    // Covers from the line to past the box's right edge.
                    p1 = new Point3D(bottomright.X + padding, bottomright.Y + padding);
                    p2 = new Point3D(bottomright.X + padding, topLeft.Y - padding);
                    p3 = new Point3D(line, topLeft.Y - padding);
                    p4 = new Point3D(line, bottomright.Y + padding);
                }
            }

            // Corners go in the order listed. A failed construction gives null, which
            // SplitSelectedShapes reports.
            return Polygon3D.TryConstructPolygon3D(new[] { p1, p2, p3, p4 });
        }

        /// <summary>
        /// Subtract a single clip shape from a single polygon shape.
        /// </summary>
        private string SubtractClip(IPolygon3D original, IPolygon3D clip, Material material, bool originalIsHole)
        {
            // A clip that misses the polygon leaves a copy of it, one that covers it leaves nothing.
            Polygon3DClipper.Default.Subtract(original, clip, out var list);
            // The boolean result of Subtract isn't consulted; whatever polygons come back in list
            // become parts.
            foreach (var p in list)
            {
                ++nSplit;
                // Split pieces take the "Intersection" prefix with the nSplit counter, not
                // nIntersection. Names from the two commands can therefore coincide, and
                // EnsureUniqueNames resolves that during the add.
                var newPart = CreateImportOrRectangle("Intersection " + nSplit, p, material);
                // A copy keeps the winding of a hole part's boundary, so the status is set, not toggled.
                newPart.IsAHole = originalIsHole;
                var error = AddShapePart(newPart);
                if (error != null)
                    return error;
            }
            return null;
        }

        /// <summary>
        /// Static, shared across instances and never reset.
        /// </summary>
        static int nSplit = 0;

        #endregion

        #region Snap and Align
        /// <summary>
        /// Snap together the two selected shapes.
        /// </summary>
        public string SnapSelected(SnapMethod snapMethod)
        {
            string error = null;
            // Snapping needs exactly two selected parts; any other count returns the message in
            // the else branch.
            List<StructuralSectionPart> selectedShapes = mSectionParts.Where(p => p.IsSelected).ToList();
            if (2 == selectedShapes.Count)
            {
                StructuralSectionPart part1 = selectedShapes[0];
                StructuralSectionPart part2 = selectedShapes[1];

                // One locked part is allowed: it stays in place and the other part moves.
                if (part1.IsLocked && part2.IsLocked)
                {
                    return "Both shapes are locked, unlock one to snap them.";
                }

                Point3D snapPoint = new Point3D();
                double direction = 1;
                if (SnapMethod.LeftRight == snapMethod)
                {
                    // Geometric centres decide which part lies left. With part1 on the left, its
                    // right edge at 2 and part2's left edge at 5, the gap is 3. Moving part1 by +3
                    // puts its right edge on 5; moving part2 instead uses direction -1 and shifts
                    // it by -3.
                    if (part1.GeometricCenterX < part2.GeometricCenterX)
                    {
                        snapPoint.X = part2.Left - part1.Right;
                    }
                    else
                    {
                        // When part1 lies to the right, the gap is part1.Left - part2.Right and
                        // direction starts at -1. part1 then moves by part2.Right - part1.Left,
                        // which brings its left edge onto part2's right edge.
                        snapPoint.X = part1.Left - part2.Right;
                        direction = -1.0;
                    }
                }
                else
                {
                    // Same scheme vertically: the lower part's top meets the upper part's bottom.
                    if (part1.GeometricCenterY < part2.GeometricCenterY)
                    {
                        snapPoint.Y = part2.Bottom - part1.Top;
                    }
                    else
                    {
                        snapPoint.Y = part1.Bottom - part2.Top;
                        direction = -1.0;
                    }
                }

                // A locked part stays put. With neither part locked, the one whose first boundary
                // has the smaller area moves, and on equal areas part1 moves. Flipping direction
                // turns the gap into the move for part2.
                bool moveFirst = true;
                if (part1.IsLocked || part2.IsLocked)
                {
                    if (part1.IsLocked)
                    {
                        moveFirst = false;
                        direction *= -1.0;
                    }
                }
                else
                {
                    double areaPart1 = part1.Geometry.First().Boundary.Area;
                    double areaPart2 = part2.Geometry.First().Boundary.Area;
                    if (areaPart2 < areaPart1)
                    {
                        moveFirst = false;
                        direction *= -1.0;
                    }
                }

                StructuralSectionPart toMove = moveFirst ? part1 : part2;
                // Only one component of snapPoint is nonzero, so the move is purely horizontal or
                // purely vertical.
                error = MoveShapePart(toMove, direction * snapPoint.X, direction * snapPoint.Y);

            }
            else
            {
                error = "Please select exactly two shapes to snap.";
            }

            return error;
        }

        /// <summary>
        /// Align together the two selected shapes.
        /// </summary>
        public string AlignSelected(AlignmentMethod type)
        {
            string error = null;
            List<StructuralSectionPart> selectedShapes = mSectionParts.Where(p => p.IsSelected).ToList();
            // The first selected locked part in list order, if any, sets the target alone. Other
            // locked parts are not consulted, and MoveShapePart leaves every locked part in place.
            StructuralSectionPart lockedShape = mSectionParts.Where(p => p.IsSelected && p.IsLocked).FirstOrDefault();

            // Fewer than two selected parts leave everything unchanged and return null.
            if (selectedShapes.Count > 1)
            {
                Point3D alignPoint = new Point3D();
                // Extremes start at ±1e30 so the first part always replaces them, while the sums
                // used for Horizontal and Vertical start at 0.
                InitializeAlignPoint(type, alignPoint);
                if (lockedShape != null)
                {
                    UpdateAlignPoint(lockedShape, type, alignPoint);
                }
                else
                {
                    foreach (StructuralSectionPart part in selectedShapes)
                    {
                        UpdateAlignPoint(part, type, alignPoint);
                    }
                }
                // For Horizontal and Vertical, the summed centres are averaged. Centres at y 1, 2
                // and 6 give 9 / 3 = 3, and every part then moves so its centre y is 3. With a
                // locked part, its own centre is the target and no division happens.
                if (lockedShape == null && ((AlignmentMethod.Horizontal == type) || (AlignmentMethod.Vertical == type)))
                {
                    alignPoint.X /= selectedShapes.Count;
                    alignPoint.Y /= selectedShapes.Count;
                }

                // Each part moves by the gap between the target and its own edge or centre, as
                // computed by CalculateMove.
                foreach (StructuralSectionPart part in selectedShapes)
                {
                    Point3D delta = CalculateMove(part, alignPoint, type);
                    error = MoveShapePart(part, delta.X, delta.Y);
                    if (error != null)
                        break;
                }
            }
            return error;
        }

        /// <summary>
        /// Move the selected shapes.
        /// </summary>
        public string MoveSelected(MovementMethod movementMethod, bool large, double bump)
        {
            string error = null;
            List<StructuralSectionPart> selectedShapes = mSectionParts.Where(p => p.IsSelected).ToList();
            // With no part selected, nothing happens and null is returned.
            if (selectedShapes.Count >= 1)
            {
                double deltaX = 0.0;
                double deltaY = 0.0;

                // A large step is four bumps, so a bump of 0.5 becomes 2.
                if (large)
                {
                    bump *= 4.0;
                }

                // Any other movement value leaves both deltas at zero, which MoveShapePart
                // ignores.
                switch (movementMethod)
                {
                    case MovementMethod.Up: { deltaY = bump; break; }
                    case MovementMethod.Down: { deltaY = -bump; break; }
                    case MovementMethod.Left: { deltaX = -bump; break; }
                    case MovementMethod.Right: { deltaX = bump; break; }
                }

                foreach (StructuralSectionPart part in selectedShapes)
                {
                    error = MoveShapePart(part, deltaX, deltaY);
                    if (error != null)
                        break;
                }
            }
            return error;
        }

        /// <summary>
        /// Spread the shapes evenly between the outermost current shapes locations.
        /// </summary>
        public string SpaceEvenly(SpacingMethod type)
        {
            string error = null;
            List<StructuralSectionPart> selectedShapes = mSectionParts.Where(p => p.IsSelected).ToList();
            // Spacing needs at least three selected parts; fewer return null without any change.
            if (selectedShapes.Count > 2)
            {
                // The ±1e30 starting values are replaced by the first centre. The IsSelected test
                // inside repeats the filter already applied to the list.
                double min = 1e30;
                double max = -1e30;
                foreach (StructuralSectionPart part in selectedShapes)
                {
                    if (part.IsSelected)
                    {
                        double value = (SpacingMethod.Horizontal == type) ? part.GeometricCenterX : part.GeometricCenterY;
                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                    }
                }

                List<StructuralSectionPart> spaceParts = null;
                if (SpacingMethod.Horizontal == type)
                {
                    // Parts are ordered by centre along the chosen axis, and the outermost two
                    // define min and max.
                    spaceParts = selectedShapes.OrderBy(p => p.GeometricCenterX).ToList();
                }
                else
                {
                    spaceParts = selectedShapes.OrderBy(p => p.GeometricCenterY).ToList();
                }
                int numSpaces = spaceParts.Count - 1;
                double range = max - min;
                // Centres that coincide within tolerance can't be spread, so a message is
                // returned.
                if (range <= DoubleUtility.Tolerance)
                {
                    error = "The shapes must be spread out or otherwise cannot be aligned.";
                }
                else
                {
                    Debugging.AssertCondition(numSpaces > 0, "Too few shapes to space-evenly?");
                    for (int i = 0; i < spaceParts.Count; i++)
                    {
                        StructuralSectionPart part = spaceParts[i];
                        double dx = 0;
                        double dy = 0;

                        double current = (SpacingMethod.Horizontal == type) ? part.GeometricCenterX : part.GeometricCenterY;
                        // Target i lies i/numSpaces of the way from min to max. With centres at x
                        // 0, 1 and 10, the range is 10 and two spaces give targets 0, 5 and 10, so
                        // only the middle part moves, by +4. MoveShapePart leaves locked parts
                        // where they are even though the targets count them.
                        double target = ((i / (double)numSpaces) * range) + min;
                        if (SpacingMethod.Horizontal == type)
                        {
                            dx = target - current;
                            if (DoubleUtility.IsZero(dx))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            dy = target - current;
                            if (DoubleUtility.IsZero(dy))
                            {
                                continue;
                            }
                        }

                        error = MoveShapePart(part, dx, dy);
                        if (error != null)
                            break;
                    }
                }
            }
            return error;
        }

        private static void InitializeAlignPoint(AlignmentMethod type, Point3D alignPoint)
        {
            // Unlisted alignment values leave the point at zero on both axes.
            switch (type)
            {
                case AlignmentMethod.Top: { alignPoint.Y = -1e30; break; }
                case AlignmentMethod.Bottom: { alignPoint.Y = 1e30; break; }
                case AlignmentMethod.Left: { alignPoint.X = 1e30; break; }
                case AlignmentMethod.Right: { alignPoint.X = -1e30; break; }
                case AlignmentMethod.Horizontal: { alignPoint.Y = 0; break; }
                case AlignmentMethod.Vertical: { alignPoint.X = 0; break; }
            }
        }

        private static void UpdateAlignPoint(StructuralSectionPart part, AlignmentMethod type, Point3D alignPoint)
        {
            switch (type)
            {
                case AlignmentMethod.Top: { alignPoint.Y = Math.Max(alignPoint.Y, part.Top); break; }
                case AlignmentMethod.Bottom: { alignPoint.Y = Math.Min(alignPoint.Y, part.Bottom); break; }
                case AlignmentMethod.Left: { alignPoint.X = Math.Min(alignPoint.X, part.Left); break; }
                case AlignmentMethod.Right: { alignPoint.X = Math.Max(alignPoint.X, part.Right); break; }
                // Horizontal and Vertical accumulate sums of centres, which AlignSelected divides
                // by the selected count.
                case AlignmentMethod.Horizontal: { alignPoint.Y += part.GeometricCenterY; break; }
                case AlignmentMethod.Vertical: { alignPoint.X += part.GeometricCenterX; break; }
            }
        }

        private static Point3D CalculateMove(StructuralSectionPart part, IPoint3D alignPoint, AlignmentMethod type)
        {
            // Only the axis the method concerns gets a nonzero delta.
            Point3D value = new Point3D(0, 0, 0);
            switch (type)
            {
                case AlignmentMethod.Top: { value.Y = alignPoint.Y - part.Top; break; }
                case AlignmentMethod.Bottom: { value.Y = alignPoint.Y - part.Bottom; break; }
                case AlignmentMethod.Left: { value.X = alignPoint.X - part.Left; break; }
                case AlignmentMethod.Right: { value.X = alignPoint.X - part.Right; break; }
                case AlignmentMethod.Horizontal: { value.Y = alignPoint.Y - part.GeometricCenterY; break; }
                case AlignmentMethod.Vertical: { value.X = alignPoint.X - part.GeometricCenterX; break; }
            }
            return value;
        }
        #endregion

        #region Array

        public static ArrayPart GenerateShapeArray(ArrayPart part)
        {
            Debugging.AssertObject(part, "part sent to GenerateShapeArray");

            // Only a part with both counts at 1 can be expanded. Anything else gives null, which
            // callers report as already an array.
            if(part.Count1 == 1  && part.Count2 == 1)
            {
                var newPart = part.ArrayPartClone();
                newPart.Name = part.Name; 
                // Spacing is 1.5 times the part's extent: a part 4 wide and 2 tall gets spacings 6
                // and 3, leaving gaps of 2 and 1 between copies.
                newPart.Spacing1 = 1.5 * (newPart.Right - newPart.Left);
                newPart.Spacing2 = 1.5 * (newPart.Top - newPart.Bottom);

                // The clone becomes a 2 by 2 grid.
                newPart.Count2 = 2;
                newPart.Count1 = 2;
                return newPart;
            }

            return null; 
        }

        public string GenerateShapeArray()
        {
            string error = "No shape was selected to generate an array.";
            // Only the first selected part in list order is considered, and the message is
            // narrowed as each check passes.
            var selected = mSectionParts.FirstOrDefault(s => s.IsSelected);

            if (selected != null)
            {
                error = "Part must be a array shape to generate an array.";
                if (selected is ArrayPart arrayPart)
                {
                    error = "Part is already an array";
                    var newPart = GenerateShapeArray(arrayPart);
                    if (newPart != null)
                    {
                        error = newPart.IsValid();
                        if (error == null)
                        {
                            // The clone's data is assigned into the existing part, so the part
                            // keeps its place and identity; it is then selected again.
                            arrayPart.PrivateProjectAssignment(newPart);
                            arrayPart.PrivateProjectSelect(BaseData.SelectAction.Select);
                        }
                    }
                }
            }

            return error;
        }

        public string GeneratePolarShapeArray()
        {
            var error = "No shape was selected to generate a polar array.";
            var selected = mSectionParts.FirstOrDefault(s => s.IsSelected);

            if (selected != null)
            {
                error = "Part must be a array shape to generate an array.";
                if (selected is ArrayPart arrayPart)
                {
                    error = "Part is already an array";
                    // A polar array also starts only from a part with both counts at 1.
                    if (arrayPart.Count1 == 1 && arrayPart.Count2 == 1)
                    {
                        var newPart = arrayPart.ArrayPartClone();

                        double width = newPart.Right - newPart.Left;
                        double height = newPart.Top - newPart.Bottom;

                        // Both spacings are width plus height, so a 4 by 2 part gets 6.
                        newPart.Spacing1 = width + height;
                        newPart.Spacing2 = width + height;

                        newPart.Count2 = 1;
                        // Seven copies in a single ring, with UsePolarArray set.
                        newPart.Count1 = 7;
                        newPart.UsePolarArray = true;

                        error = newPart.IsValid();
                        if (error == null)
                        {
                            arrayPart.PrivateProjectAssignment(newPart);
                            arrayPart.PrivateProjectSelect(BaseData.SelectAction.Select);
                        }
                    }
                }
            }

            return error;
        }

        public string ExplodeShapeArray()
        {
            var error = "No array-shape was selected to explode.";
            var selected = mSectionParts.FirstOrDefault(s => s.IsSelected);

            if (selected != null)
            {
                if (selected is ArrayPart arrayPart)
                {
                    // A part with both counts at 1 isn't exploded and the initial message is
                    // returned; the same happens when the selection isn't an array part.
                    if (arrayPart.Count1 > 1 || arrayPart.Count2 > 1)
                    {
                        // Clones are taken before the array part is removed. They are then added
                        // one by one, stopping at the first error.
                        var clones = arrayPart.CloneTheParts();
                        RemoveShapePart(selected);
                        error = AddShapes(clones);
                    }
                }
            }

            return error;
        }

        #endregion

        #region Move All Shapes
        /// <summary>
        /// Move all shapes by given amounts.
        /// </summary>
        public string MoveAllShapes(double dx, double dy)
        {
            // Every part is shifted, selected or not. Locked parts stay put, and moved parts
            // become selected through MoveShapePart.
            if (DoubleUtility.NotZero(dx) || DoubleUtility.NotZero(dy))
            {
                // Shift the model as a whole
                foreach (StructuralSectionPart shape in mSectionParts)
                {
                    string error = MoveShapePart(shape, dx, dy);
                    if (error != null)
                        return error;
                }
            }
            return null;
        }
        #endregion

        #region Materials

        public string ChangeBaseMaterial(Material material)
        {
            Debugging.AssertObject(material, "Material must be defined");
            // Only a material already used by some part is accepted, and the stored reference is
            // that part's own material instance, not the argument.
            foreach (var matl in this.MaterialsUsed())
            {
                if (matl.IsSameMaterial(material))
                {
                    mBaseMaterial = matl;
                    return null;
                }
            }
            return "Base material must match one of the materials used by shapes in the model.";
        }
        #endregion

        #region Read and Write

        public void Write(System.IO.BinaryWriter stream)
        {
            // The version is written first and last, and Read checks both ends. Any new field must
            // go between them, in the same order in both methods.
            stream.Write(CURRENT_VERSION);
            stream.Write(mSectionParts.Count);
            foreach (StructuralSectionPart part in mSectionParts)
            {
                SectionPartFactory.Write(stream, part);
            }
            MaterialFactory.Write(stream, mBaseMaterial);
            ShearFlowLocations.Write(stream);
            stream.Write(CURRENT_VERSION);
        }

        /// <summary>
        /// Written into every stream. Read branches on smaller values to skip or default fields
        /// that older streams lack, so raising this value needs a matching branch in Read.
        /// </summary>
        private const int CURRENT_VERSION = 20181116;

        public void Read(System.IO.BinaryReader stream, IReadReference project)
        {
            // Returns the stored version. Streams older than CURRENT_VERSION still carry a
            // bounding box, which is read and discarded to keep the stream aligned.
            int version = ReadFile.CheckVersion(stream, nameof(StructuralSection), CURRENT_VERSION);
            if (version < CURRENT_VERSION)
            {
                var temp = new Box3D();
                temp.Read(stream);
            }

            // The part list is cleared before reading, so a read replaces the model's parts
            // instead of appending to them.
            mSectionParts.Clear();
            int numParts = stream.ReadInt32();
            for (int i = 0; i < numParts; i++)
            {
                StructuralSectionPart part = SectionPartFactory.Read(stream, project);
                mSectionParts.Add(part);
            }
            mBaseMaterial = MaterialFactory.Read(stream);
            // Streams in this older version range hold two more materials after the base material;
            // they are read only to advance past them.
            if (version >= 20131109 && version < 20171107)
            {
                MaterialFactory.Read<Concrete>(stream);
                MaterialFactory.Read<Steel>(stream);
            }
            // Shear-flow locations are present only from this version on; older streams get None.
            if (version >= 20181114)
            {
                mShearFlowLocations = new ShearFlowLocations(stream);
            }
            else
            {
                mShearFlowLocations = ShearFlowLocations.None;
            }
            // Compares the trailing version with the one read at the start.
            ReadFile.DoubleCheckVersion(stream, version);
        }

        public T FindObjectByID<T>(int id) where T : class, IID
        {
            // Top-level parts are searched before children, and the first ID match ends the
            // search. If that object isn't a T, the result is null even when a later object with
            // the same ID is one.
            foreach (StructuralSectionPart part in mSectionParts)
            {
                if (part.ID == id)
                {
                    return part as T;
                }
            }

            foreach (var child in mSectionParts.SelectMany(p => p.Children))
            {
                if (child.ID == id)
                {
                    return child as T;
                }
            }

            return null;
        }
        #endregion

        private void FixUpBaseMaterial()
        {
            // The base material is kept while any part uses it. Otherwise the first part's
            // material takes over, and with no parts the old base stays.
            if (!mSectionParts.Any(p => p.Material.IsSameMaterial(mBaseMaterial)))
            {
                var newMaterial = mSectionParts.FirstOrDefault();
                if (newMaterial != null)
                    mBaseMaterial = newMaterial.Material;
            }
        }

        private void EnsureUniqueNames(StructuralSectionPart shape)
        {
            // Only the given shape is renamed, and only when another part shares its name. The new
            // name is "Part" plus the first free number, whatever the old name was.
            foreach (var section in mSectionParts)
            {
                if (section == shape)
                    continue;
                if (section.Name == shape.Name)
                {
                    var name = GetUniqueShapeName("Part");
                    shape.PrivateProjectRename(name);
                    return;
                }
            }
        }
    }
}
