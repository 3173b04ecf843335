/*
 * Models section parts that repeat one outline shape as a centred rectangular grid or as
 * concentric polar rings. The shape comes either from a shape-database entry or from a single
 * imported polygon. Any change to the array settings or the shape rebuilds the per-copy
 * GeometryPart polygons. The same grid or ring offsets drive target-point generation and the
 * splitting of an array into separately placed single parts. Each part writes and reads its binary
 * fields between matching version markers. A dimension subclass hands creation of its visual to a
 * static factory delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;

using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    /// <summary>
    /// Repeats the outline(s) of the abstract Shape either on a grid centred on the origin or on
    /// rings around it. The property setters rebuild geometry immediately, so a value takes effect
    /// as soon as it is assigned.
    /// </summary>
    public abstract class ArrayPart : StructuralSectionPart
    {
        public static readonly BoolPreference SidePoints = new BoolPreference("Add Side Points", true, BoolPreference.Display.YesNo, null);
        /// <summary>
        /// Read by the constructors as the initial side-point limit for a new part; existing parts
        /// keep their own copy.
        /// </summary>
        public static readonly PhysicalPreference MinSidePointSide = new PhysicalPreference("Min. Side Point Side", 2.0, 
            Core.Units.ETUnit.LENGTH_SMALL_UNIT, 0.0625, 10.0, -1);

        public ArrayPart()
            : base()
        {
            mGenerateSidePoints = SidePoints.BoolValue;
            mSidePointMinLength = MinSidePointSide.DoubleValue;
            mUsePolarArray = false;
            mCount1 = 1;
            mCount2 = 1;
            mSpacing1 = 1.0;
            mSpacing2 = 1.0;
        }

        public ArrayPart(string name, Material material, IPoint3D location, bool isHole)
            : base(name, material, location, false, isHole)
        {
            mGenerateSidePoints = SidePoints.BoolValue;
            mSidePointMinLength = MinSidePointSide.DoubleValue;
            mUsePolarArray = false;
            mCount1 = 1;
            mCount2 = 1;
            mSpacing1 = 1.0;
            mSpacing2 = 1.0;
        }


        /// <summary>
        /// Assigns counts and spacings directly, so neither the positive-value assertions of the
        /// setters nor a geometry rebuild runs here.
        /// </summary>
        public ArrayPart(string name, Material material, int count1, int count2, double spacing1, double spacing2)
            : this(name, material, new Point3D(0, 0), false)
        {
            mCount1 = count1;
            mCount2 = count2;
            mSpacing1 = spacing1;
            mSpacing2 = spacing2;
        }

        /// <summary>
        /// Copies the array settings from ssa, including its side-point choices. The preference
        /// values read first are then overwritten by ssa's values.
        /// </summary>
        public ArrayPart(ArrayPart ssa)
            : base(ssa)
        {
            mGenerateSidePoints = SidePoints.BoolValue;
            mSidePointMinLength = MinSidePointSide.DoubleValue;
            mUsePolarArray = ssa.mUsePolarArray;
            mCount1 = ssa.mCount1;
            mCount2 = ssa.mCount2;
            mSpacing1 = ssa.mSpacing1;
            mSpacing2 = ssa.mSpacing2;
            mGenerateSidePoints = ssa.mGenerateSidePoints;
            mSidePointMinLength = ssa.mSidePointMinLength;
        }

        public abstract ArrayPart ArrayPartClone();

        /// <summary>
        /// Number of copies along x in grid mode, or the number of copies around each ring in polar
        /// mode. Asserted to be positive.
        /// </summary>
        public int Count1
        {
            get { return mCount1; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0, "Count1 must be positive.");
                mCount1 = value;
                SetupGeometryParts();
            }
        }

        /// <summary>
        /// Number of copies along y in grid mode, or the number of rings in polar mode.
        /// </summary>
        public int Count2
        {
            get { return mCount2; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0, "Count2 must be positive.");
                mCount2 = value;
                SetupGeometryParts();
            }
        }

        /// <summary>
        /// Pitch along x in grid mode; in polar mode, the radius of the first ring.
        /// </summary>
        public double Spacing1
        {
            get { return mSpacing1; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0, "Spacing1 must be positive.");
                mSpacing1 = value;
                SetupGeometryParts();
            }
        }

        /// <summary>
        /// Pitch along y in grid mode; in polar mode, the radial step from one ring to the next.
        /// </summary>
        public double Spacing2
        {
            get { return mSpacing2; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0, "Spacing2 must be positive.");
                mSpacing2 = value;
                SetupGeometryParts();
            }
        }

        /// <summary>
        /// Polar layout applies only when at least one count exceeds 1; a 1x1 polar array is laid
        /// out like a grid, with no offset.
        /// </summary>
        public bool UsePolarArray
        {
            get { return mUsePolarArray; }
            set
            {
                CheckID();
                mUsePolarArray = value;
                SetupGeometryParts();
            }
        }

        public bool GenerateSidePoints
        {
            get { return mGenerateSidePoints; }
            set
            {
                CheckID();
                mGenerateSidePoints = value;
                SetupGeometryParts();
            }
        }

        public double SidePointMinLength
        {
            get { return mSidePointMinLength; }
            set
            {
                CheckID();
                mSidePointMinLength = value;
                SetupGeometryParts();
            }
        }

        /// <summary>
        /// Copies the array fields from d without rebuilding geometry; the derived classes rebuild
        /// after their own shape is assigned.
        /// </summary>
        public override void PrivateProjectAssignment(IBaseData d)
        {
            ArrayPart tba = d as ArrayPart;
            base.PrivateProjectAssignment(tba);
            mUsePolarArray = tba.mUsePolarArray;
            mCount1 = tba.mCount1;
            mCount2 = tba.mCount2;
            mSpacing1 = tba.mSpacing1;
            mSpacing2 = tba.mSpacing2;
            mGenerateSidePoints = tba.mGenerateSidePoints;
            mSidePointMinLength = tba.mSidePointMinLength;
        }

        /// <summary>
        /// Without centroid-only mode, the result starts with the origin, followed by every outline
        /// vertex of every copy. In centroid-only mode it holds one centroid per outline per copy.
        /// </summary>
        protected override List<Point3D> SetupTargetPoints()
        {
            var points = new List<Point3D>();

            // Add the base points.
            if (!mTargetCentroidsOnly)
                { points.Add(new Point3D(0, 0)); }

            // Add the rest
            if (!mUsePolarArray || (Count1 == 1 && Count2 == 1))
            {
                // Half the total span, so the copies are centred: Count1 = 3 and Spacing1 = 2 give
                // minX = 2 and x offsets of -2, 0 and 2.
                double minX = mSpacing1 * (mCount1 - 1) / 2.0;
                double minY = mSpacing2 * (mCount2 - 1) / 2.0;

                for (int i = 0; i < mCount1; i++)
                {
                    double deltaX = i * mSpacing1 - minX;

                    for (int j = 0; j < mCount2; j++)
                    {
                        double deltaY = j * mSpacing2 - minY;

                        for (int n = 0; n < Shape.Outlines; n++)
                        {
                            if (mTargetCentroidsOnly)
                            {
                                // The centroid is always taken from outline 0, even when n is a
                                // later outline.
                                var pnt = new Point3D(Shape.OutlinePolygon(0).Centroid);
                                pnt.MoveBy(deltaX, deltaY, 0.0);
                                points.Add(pnt);
                            }
                            else
                            {
                                IEnumerable<IArc2D> outline = Shape.Outline(n);
                                foreach (var s in outline)
                                {
                                    var p = new Point3D(s.StartPoint);
                                    p.MoveBy(deltaX, deltaY, 0.0);
                                    points.Add(p);

                                    // Side midpoints are added only for a single, unrepeated shape
                                    // and only on sides longer than SidePointMinLength.
                                    if (mGenerateSidePoints && this.Count1 == 1 && this.Count2 == 1 && s.ArcLength > mSidePointMinLength)
                                    {
                                        var mp = new Point3D(s.MidPoint);
                                        mp.MoveBy(deltaX, deltaY, 0.0);
                                        points.Add(mp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Copies are spaced evenly around the full circle. For example, Count1 = 4 gives
                // angles of 0, π/2, π and 3π/2.
                double dAngle = 2 * Math.PI / mCount1;

                for (int j = 0; j < Count2; j++)
                {
                    for (int i = 0; i < mCount1; i++)
                    {
                        double angle = i * dAngle;

                        for (int n = 0; n < Shape.Outlines; n++)
                        {
                            if (mTargetCentroidsOnly)
                            {
                                Point3D pnt = new Point3D(Shape.OutlinePolygon(0).Centroid);
                                // Each point is pushed out along +x to its ring radius and then
                                // rotated about the origin. Spacing1 = 10 and Spacing2 = 5 give
                                // radii of 10, 15 and so on.
                                pnt.MoveBy(mSpacing1 + j * mSpacing2, 0.0, 0.0);
                                pnt.RotateAbout(Point3D.Origin, angle, Vector3D.GlobalZ);
                                points.Add(pnt);
                            }
                            else
                            {
                                IEnumerable<IArc2D> outline = Shape.Outline(n);
                                foreach (var s in outline)
                                {
                                    var p = new Point3D(s.StartPoint);
                                    p.MoveBy(mSpacing1 + j * mSpacing2, 0.0, 0.0);
                                    p.RotateAbout(Point3D.Origin, angle, Vector3D.GlobalZ);
                                    points.Add(p);
                                }
                            }
                        }
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// Replaces the list with one GeometryPart per outline per copy, placed with the same
        /// offsets as SetupTargetPoints, and then hands the list to the base class.
        /// </summary>
        protected override void SetupGeometryParts()
        {
            mGeometryParts = new List<GeometryPart>();

            if (!mUsePolarArray || (Count1 == 1 && Count2 == 1))
            {
                double minX = mSpacing1 * (mCount1 - 1) / 2.0;
                double minY = mSpacing2 * (mCount2 - 1) / 2.0;

                for (int i = 0; i < mCount1; i++)
                {
                    double deltaX = i * mSpacing1 - minX;

                    for (int j = 0; j < mCount2; j++)
                    {
                        double deltaY = j * mSpacing2 - minY;

                        this.AddGeometryPart(deltaX, deltaY, 0.0);
                    }
                }
            }
            else
            {
                double dAngle = 2 * Math.PI / mCount1;

                for (int j = 0; j < Count2; j++)
                {
                    for (int i = 0; i < mCount1; i++)
                    {
                        // The copy is moved out to the ring radius and then rotated by its angle
                        // about the origin.
                        this.AddGeometryPart(mSpacing1 + j * mSpacing2, 0.0, i * dAngle);
                    }
                }
            }

            base.SetupGeometryParts();
        }

        /// <summary>
        /// Turns the array into standalone parts, one per copy, each a 1x1 clone placed where that
        /// copy sits. The counts on the template are reset first so that the clones do not repeat
        /// themselves.
        /// </summary>
        public List<StructuralSectionPart> CloneTheParts()
        {
            var tba = this.Clone() as ArrayPart;
            tba.Count1 = 1;
            tba.Count2 = 1;

            var parts = new List<StructuralSectionPart>();

            if (!mUsePolarArray || (Count1 == 1 && Count2 == 1))
            {
                double minX = mSpacing1 * (mCount1 - 1) / 2.0;
                double minY = mSpacing2 * (mCount2 - 1) / 2.0;

                for (int i = 0; i < mCount1; i++)
                {
                    double deltaX = i * mSpacing1 - minX;

                    for (int j = 0; j < mCount2; j++)
                    {
                        double deltaY = j * mSpacing2 - minY;

                        var newPart = tba.Clone();
                        // Grid copies are named column-row with 1-based numbers. A part named A in
                        // a 2x3 grid yields "A 1-1" through "A 2-3".
                        newPart.Name = string.Format("{0} {1}-{2}", tba.Name, i + 1, j + 1);

                        var spt = new Point3D(newPart.Location);
                        spt.MoveBy(deltaX, deltaY, 0.0);
                        newPart.Location = spt;

                        parts.Add(newPart);
                    }
                }
            }
            else
            {
                double dAngle = 2 * Math.PI / mCount1;

                for (int j = 0; j < Count2; j++)
                {
                    for (int i = 0; i < mCount1; i++)
                    {
                        double angle = i * dAngle;

                        var newPart = tba.Clone();
                        // Polar copies are named ring-index, the reverse of the grid order.
                        newPart.Name = string.Format("{0} {1}-{2}", tba.Name, j + 1, i + 1);

                        var spt = new Point3D(this.Location);
                        spt.MoveBy(mSpacing1 + j * mSpacing2, 0.0, 0.0);
                        // Unlike the geometry, which is rotated about the origin, here the
                        // location is rotated about the part's own location.
                        spt.RotateAbout(this.Location, angle, Vector3D.GlobalZ);
                        newPart.Location = spt;
                        // A mirrored part takes the negated angle, so its copies still turn in the
                        // same direction as the ring.
                        newPart.RotationAngle = newPart.IsMirrored ? -angle : angle;

                        parts.Add(newPart);
                    }
                }
            }

            return parts;
        }

        /// <summary>
        /// Returns null when the part is valid, or the first failing message. The base checks run
        /// first.
        /// </summary>
        public override string IsValid()
        {
            string valid = base.IsValid();
            if (valid != null)
                return valid;

            if ((mCount1 < 1) || (mCount2 < 1))
            {
                return "Shape array counts must be at least 1";
            }
            // Zero spacing passes here, although the Spacing setters assert a strictly positive
            // value.
            if ((mSpacing1 < 0) || (mSpacing2 < 0))
            {
                return "Shape array spacing cannot be negative";
            }
            if (mSidePointMinLength <= 0)
            {
                return "Minimum side point length must be positive";
            }

            return null;
        }

        /// <summary>
        /// Field order must match Read exactly. The same version marker is written before and after
        /// the fields so that Read can detect a misaligned stream.
        /// </summary>
        public override void Write(BinaryWriter stream)
        {
            Debugging.CheckCondition(ID > 0);
            stream.Write(20210609);

            base.Write(stream);
            stream.Write(mUsePolarArray);
            // Counts are stored as 16-bit integers, so only values that fit in Int16 survive a
            // write and a read.
            stream.Write((Int16)mCount1);
            stream.Write((Int16)mCount2);
            stream.Write(mSpacing1);
            stream.Write(mSpacing2);
            stream.Write(mGenerateSidePoints);
            stream.Write(mSidePointMinLength);

            stream.Write(20210609);
        }

        /// <summary>
        /// Reads the fields in the order Write writes them. Geometry is not rebuilt here; the
        /// derived classes rebuild after reading their shape.
        /// </summary>
        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "ArrayPart", 20210609);
            base.Read(stream, project);
            mUsePolarArray = stream.ReadBoolean();
            mCount1 = stream.ReadInt16();
            mCount2 = stream.ReadInt16();
            mSpacing1 = stream.ReadDouble();
            mSpacing2 = stream.ReadDouble();
            // Streams older than this marker carry no side-point fields, so side points default to
            // on with a minimum length of 2.0.
            mGenerateSidePoints = (version < 20210609) ? true : stream.ReadBoolean();
            mSidePointMinLength = (version < 20210609) ? 2.0 : stream.ReadDouble();

            // Checks the trailing marker against the leading one to confirm the reads stayed
            // aligned.
            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
        }

        /// <summary>
        /// Each outline becomes its own GeometryPart, carrying only the holes that lie inside that
        /// outline. The part is moved first and then rotated about the origin, so the move sets the
        /// ring radius.
        /// </summary>
        private void AddGeometryPart(double dx, double dy, double angle)
        {
            for (int n = 0; n < Shape.Outlines; n++)
            {
                IPolygon3D polyShape = Shape.OutlinePolygon(n);
                // A hole that lies inside no outline is dropped. A hole that lies inside several
                // outlines is attached to each of them.
                var holes = Enumerable.Range(0, Shape.Holes).Select(j => Shape.HolePolygon(j)).Where(h => polyShape.IsPolygonContained(h, true)).ToList();
                var part = new GeometryPart(polyShape, holes);

                part.MoveBy(dx, dy, 0.0);

                if (!angle.IsZero())
                    part.RotateAbout(Point3D.Origin, angle, Vector3D.GlobalZ);

                mGeometryParts.Add(part);
            }
        }

        /// <summary>
        /// Outline and hole geometry of one copy, before any array offset is applied.
        /// </summary>
        protected abstract IShapeGeometry Shape { get; }

        private int mCount1;
        private int mCount2;
        private double mSpacing1;
        private double mSpacing2;
        private bool mUsePolarArray;

        /// <summary>
        /// When true, target points are outline centroids instead of vertices; DatabaseSectionPart
        /// sets this for rebar shapes.
        /// </summary>
        protected bool mTargetCentroidsOnly;

        private bool mGenerateSidePoints;
        private double mSidePointMinLength;
    }

    /// <summary>
    /// Arrays a shape taken from the shape database. Every path that sets the shape goes through
    /// InternalChangeDBShape, so geometry is rebuilt each time.
    /// </summary>
    public class DatabaseSectionPart : ArrayPart
    {
        public DatabaseSectionPart()
            : base()
        {
            // A new part starts as the default rectangle.
            InternalChangeDBShape(DB_Rectangle.Default);
        }

        public DatabaseSectionPart(string name, DB_Base shape, Material material, int number1, int number2, double spacing1, double spacing2)
            : base(name, material, number1, number2, spacing1, spacing2)
        {
            InternalChangeDBShape(shape);
        }

        /// <summary>
        /// Looks the shape's default material up first as a path, then as a short name, and finally
        /// falls back to the general default. A null shape passes null to both lookups.
        /// </summary>
        private static Material FindDefaultMaterial(DB_Base shape)
        {
            Material mat = MaterialDatabase.DB.MaterialFromPath(shape?.DefaultMaterial);
            if (mat == null)
            {
                mat = MaterialDatabase.DB.MaterialFromShortName(shape?.DefaultMaterial) ?? SBSettings.DefaultGeneralMaterial;
            }
            return mat;
        }

        public DatabaseSectionPart(DatabaseSectionPart ssa)
            : base(ssa)
        {
            InternalChangeDBShape(ssa.mShape);
        }

        public override StructuralSectionPart Clone()
        {
            return new DatabaseSectionPart(this);
        }

        public override ArrayPart ArrayPartClone()
        {
            return new DatabaseSectionPart(this);
        }

        public Type ContainedType
        {
            get { return mShape.GetType(); }
        }

        public override string ContainedName
        {
            get { return mShape.Name; }
        }

        public void ChangeDataBaseShape(DB_Base shape)
        {
            CheckID();
            InternalChangeDBShape(shape);
        }

        public string DBShapeCategory
        {
            get { return mShape.CategoryPath; }
        }

        public string Path
        {
            get { return mShape.Path; }
        }

        public DB_Base DBShape
        {
            get { return mShape; }
        }

        /// <summary>
        /// False only for an analysis blob that has no outlines; every other shape counts as having
        /// geometry.
        /// </summary>
        public bool HasRealGeometry
        {
            get
            {
                bool hasGeom = true;
                if (mShape is DB_AnalysisBlob dab)
                {
                    hasGeom = dab.Outlines > 0;
                }
                return hasGeom; 
            }
        }

        /// <summary>
        /// Point shapes are placed by their location point; every other type is placed by its
        /// centroid.
        /// </summary>
        public override bool LocationPointIsCentroid
        {
            get { return ContainedType != typeof(DB_Point); }
        }

        /// <summary>
        /// An analysis blob without outlines substitutes its drawing geometry, so the array and
        /// target-point code still has outlines to use.
        /// </summary>
        protected override IShapeGeometry Shape
        {
            get
            {
                IShapeGeometry shape = mShape;
                if (mShape is DB_AnalysisBlob dab)
                {
                    if (dab.Outlines == 0)
                    {
                        shape = dab.DrawingGeometry;
                    }
                }
                return shape;
            }
        }

        /// <summary>
        /// Asserts that the shape exists and is valid before it is stored, then rebuilds geometry
        /// from the new shape.
        /// </summary>
        private void InternalChangeDBShape(DB_Base shape)
        {
            Debugging.AssertObject(shape, "shape must be defined");
            Debugging.AssertCondition(shape.IsValid() == null, "this needs to be checked before changing the shape");

            mShape = shape;

            // Rebar switches target points to centroids. Nothing in this method sets the flag back
            // to false.
            if (shape is DB_Rebar)
            {
                mTargetCentroidsOnly = true;
            }

            SetupGeometryParts();
        }

        /// <summary>
        /// Runs the base copy first and then re-applies the shape, which also rebuilds the
        /// geometry.
        /// </summary>
        public override void PrivateProjectAssignment(IBaseData d)
        {
            DatabaseSectionPart tda = d as DatabaseSectionPart;
            base.PrivateProjectAssignment(tda);
            InternalChangeDBShape(tda.mShape);
        }

        public override string IsValid()
        {
            string valid = base.IsValid();
            if (valid == null)
            {
                valid = mShape.IsValid();
            }
            return valid;
        }

        /// <summary>
        /// The first and current versions are the same value; only CurrentVersion is used for
        /// reading and writing.
        /// </summary>
        private int FirstVersion
        {
            get { return 20130626; }
        }

        private int CurrentVersion
        {
            get { return 20130626; }
        }

        public override void Write(BinaryWriter stream)
        {
            Debugging.CheckCondition(this.ID > 0);
            stream.Write(CurrentVersion);

            base.Write(stream);
            DBShapeFactory.Write(stream, mShape);

            stream.Write(CurrentVersion);
        }

        /// <summary>
        /// Reads the base fields and then the database shape. Geometry is rebuilt only after the
        /// trailing marker is checked.
        /// </summary>
        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "DatabaseSectionPart", CurrentVersion);
            base.Read(stream, project);
            mShape = DBShapeFactory.Read(stream);

            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);

            InternalChangeDBShape(mShape);
        }

        private DB_Base mShape;
    }

    /// <summary>
    /// Holds private copies of one boundary polygon and its holes, so later moves and rotations do
    /// not touch the shape it was built from. Winding encodes role: a clockwise boundary marks the
    /// part as a hole.
    /// </summary>
    public class GeometryPart : IGeometryPart
    {    
        public GeometryPart(IPolygon3D boundary, IEnumerable<IPolygon3D> holes)
        {
            Debugging.AssertObject(boundary, "boudary passed to GeometryPart");
            Debugging.AssertObject(holes, "holes passed to GeometryPart");

            mBoundary = new Polygon3D(boundary);
            mHoles = holes.Select(h => new Polygon3D(h)).ToList();
        }

        public IPolygon3D Boundary { get { return mBoundary; } }

        /// <summary>
        /// A clockwise boundary makes the whole part a hole, so it reports no inner holes of its
        /// own.
        /// </summary>
        public IEnumerable<IPolygon3D> Holes
        {
            get
            {
                if (mBoundary.HasClockwiseOrdering)
                {
                    return Enumerable.Empty<IPolygon3D>();
                }
                return mHoles;
            }
        }

        /// <summary>
        /// Reverses the boundary only when its winding disagrees with the requested role. Calling
        /// this twice with the same value changes nothing.
        /// </summary>
        internal void SetHoleStatus(bool isHole)
        {
            if (isHole != mBoundary.HasClockwiseOrdering)
            {
                mBoundary.ReverseCorners();
            }
        }

        internal void MoveBy(double dx, double dy, double dz)
        {
            mBoundary.MoveBy(dx, dy, dz);
            foreach (Polygon3D pl in mHoles)
            {
                pl.MoveBy(dx, dy, dz);
            }
        }

        /// <summary>
        /// Rotation about an in-plane axis flips the polygon over, which reverses its winding.
        /// Corners are reversed again so that hole status is kept.
        /// </summary>
        internal void RotateAbout(IPoint3D centerOfRotation, double deltaAngle, IVector3D axis)
        {
            mBoundary.RotateAbout(centerOfRotation, deltaAngle, axis);
            foreach (Polygon3D pl in mHoles)
            {
                pl.RotateAbout(centerOfRotation, deltaAngle, axis);
            }

            // Compares object references, so only the shared GlobalX and GlobalY instances trigger
            // the reversal; an equal vector built elsewhere does not.
            if (((object)axis == (object)Vector3D.GlobalY) || ((object)axis == (object)Vector3D.GlobalX))
            {
                mBoundary.ReverseCorners();
                foreach (Polygon3D pl in mHoles)
                {
                    pl.ReverseCorners();
                }
            }
        }

        private Polygon3D mBoundary;
        private List<Polygon3D> mHoles;
    }

    /// <summary>
    /// Arrays one imported polygon. Its section properties are computed lazily and recreated
    /// whenever the polygon changes.
    /// </summary>
    public class ImportedStructuralSectionPart : ArrayPart
    {
        /// <summary>
        /// Deep-copies the polygon and then rebuilds geometry and properties, so the copy shares no
        /// mutable state with toCopy.
        /// </summary>
        public ImportedStructuralSectionPart(ImportedStructuralSectionPart toCopy)
            : base(toCopy)
        {
            this.mShape = new Polygon3D(toCopy.mShape);
            this.SetupGeometryParts();
            this.mProps = this.GetLazyProps();
        }

        /// <summary>
        /// Leaves the polygon null until Read, SetBoundary or PrivateProjectAssignment supplies
        /// one.
        /// </summary>
        public ImportedStructuralSectionPart()
            : base()
        {
            this.mShape = null;
        }

        public override StructuralSectionPart Clone()
        {
            return new ImportedStructuralSectionPart(this);
        }

        public override ArrayPart ArrayPartClone()
        {
            return new ImportedStructuralSectionPart(this);
        }

        /// <summary>
        /// Wraps the current polygon in a new ShapeGeometry on every access; nothing is cached.
        /// </summary>
        protected override IShapeGeometry Shape
        {
            get { return new ShapeGeometry(mShape); }
        }

        public override bool LocationPointIsCentroid
        {
            get { return false; }
        }

        public override void PrivateProjectAssignment(IBaseData d)
        {
            var toCopy = d as ImportedStructuralSectionPart;
            Debugging.AssertObject(toCopy, "not imported structural section part");

            base.PrivateProjectAssignment(toCopy);
            this.mShape = new Polygon3D(toCopy.mShape);
            this.mProps = this.GetLazyProps();
            this.SetupGeometryParts();
        }

        /// <summary>
        /// The calculation runs on first access to Props and then only once per Lazy instance.
        /// Replacing the Lazy is what invalidates old results.
        /// </summary>
        private Lazy<SimpleProperties> GetLazyProps()
        {
            return new Lazy<SimpleProperties>(GetProps);
        }

        private SimpleProperties GetProps()
        {
            return SimpleCalculator.Calculate(new Core.Mesher.MeshArea(this.mShape), (TaskProgress)null, (Action)null);
        }

        public SimpleProperties Props { get { return this.mProps.Value; } }

        public override string ContainedName
        {
            get { return null; }
        }

        /// <summary>
        /// Writes the marker, then the base fields and the polygon, then the same marker again;
        /// Read expects this order.
        /// </summary>
        public override void Write(BinaryWriter stream)
        {
            stream.Write(20130321);

            base.Write(stream);

            this.mShape.Write(stream);

            stream.Write(20130321);
        }

        /// <summary>
        /// Reads the polygon into a fresh instance and resets the properties. Geometry is rebuilt
        /// only after the trailing marker checks out.
        /// </summary>
        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "ImportedStructuralSectionPart", 20130321);

            base.Read(stream, project);

            this.mShape = new Polygon3D();
            this.mShape.Read(stream);
            this.mProps = this.GetLazyProps();

            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);

            this.SetupGeometryParts();
        }

        public IEnumerable<IPoint3D> BoundaryDefinition
        {
            get { return this.mShape.CornerPoints; }
        }

        /// <summary>
        /// Stores a copy of boundary, so later changes to the caller's polygon have no effect here.
        /// </summary>
        public void SetBoundary(IPolygon3D boundary)
        {
            CheckID();
            this.mShape = new Polygon3D(boundary);
            // Forces counter-clockwise winding, because a clockwise boundary would make
            // GeometryPart treat the part as a hole.
            if (this.mShape.HasClockwiseOrdering)
            {
                this.mShape.ReverseCorners();
            }
            this.mProps = this.GetLazyProps();
            this.SetupGeometryParts();
        }

        /// <summary>
        /// Presents the polygon as a shape with exactly one outline and no holes. Any part number
        /// other than 0 returns null.
        /// </summary>
        private class ShapeGeometry : IShapeGeometry
        {
            public ShapeGeometry(IPolygon3D poly)
            {
                mPoly = poly;
            }

            public int Outlines
            {
                get { return 1; }
            }

            public IEnumerable<IArc2D> Outline(int partNumber)
            {
                if (partNumber != 0)
                { return null; }

                // Each side becomes an Arc2D built from just its start and end points.
                return mPoly.Sides.Select(side => new Arc2D(side.StartPoint, side.EndPoint)).ToList();
            }

            public IPolygon3D OutlinePolygon(int partNumber)
            {
                if (partNumber != 0)
                { return null; }

                return mPoly;
            }

            public int Holes
            {
                get { return 0; }
            }

            public IEnumerable<IArc2D> Hole(int partNumber)
            {
                return null;
            }

            public IPolygon3D HolePolygon(int partNumber)
            {
                return null;
            }

            private readonly IPolygon3D mPoly;
        }

        private Polygon3D mShape;
        private Lazy<SimpleProperties> mProps;
    }

    /// <summary>
    /// A dimension whose visual is produced by whatever GraphicsFactory holds.
    /// </summary>
    public class SBDimension : Dimension
    {
        /// <summary>
        /// Must be assigned before any visual is created; CreateVisual invokes it without a null
        /// check, so a null delegate throws NullReferenceException.
        /// </summary>
        public static Action<SBDimension> GraphicsFactory;

        public SBDimension(Dimension.Measure option, DimensionTarget start, DimensionTarget end, DimensionTarget angleCenter = null, bool autoCreated = false)
            : base(option, start, end, angleCenter, autoCreated)
        {

        }

        public SBDimension() : base() { }

        public SBDimension(Dimension toCopy) : base(toCopy) { }

        /// <summary>
        /// Hides the base Clone so that callers holding an SBDimension get an SBDimension back.
        /// </summary>
        public new SBDimension Clone()
        {
            return new SBDimension(this);
        }

        protected override void CreateVisual()
        {
            GraphicsFactory(this);
        }
    }

}
