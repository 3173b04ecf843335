/*
 * Lays out copies of one section shape either as a rectangular grid centred on the origin or as a
 * polar pattern of rings, and derives from that layout the target points, the geometry parts and a
 * set of separate single-copy parts. In the polar layout Count1 copies sit on each of Count2
 * rings, the innermost at radius Spacing1 and each further ring Spacing2 farther out. Each
 * property setter calls CheckID, stores the value and rebuilds the geometry parts, so a change
 * made through a property shows at once in the geometry. Subclasses supply the Shape being copied
 * and their own cloning, and Write and Read must keep the same field order.
 */
#region using
using IXRARIX.Core;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Shapes;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#endregion

namespace IXRARIX.ShapeBuilder.Data.Model
{

    /// <summary>
    /// Abstract base for parts that repeat one shape; a derived type supplies the shape and may
    /// switch the target points to centroids only.
    /// </summary>
    public abstract class ArrayPart : StructuralSectionPart
    {
        /// <summary>
        /// Preference that gives the starting GenerateSidePoints value of each new instance, read
        /// when its fields are initialised.
        /// </summary>
        public static readonly BoolPreference SidePoints = new BoolPreference("Add Side Points", true);

        /// <summary>
        /// Preference that gives the starting minimum arc length above which a side point is added
        /// at the arc's midpoint.
        /// </summary>
        public static readonly PhysicalPreference MinSidePointSide = new PhysicalPreference("Min. Side Point Side", 2.0, ETUnit.Length, 1.0 / 16, 10.0, -1);

        /// <summary>
        /// When true, each copy adds only the centroid of its first outline polygon to the target
        /// points instead of every arc start point, and the origin centroid is left out.
        /// </summary>
        protected bool mTargetCentroidsOnly;

        /// <summary>
        /// Version:
        /// 20110107 - creation
        /// 20110615 - more meaningful name
        /// 20110906 - side points
        /// 20210609 - mGenerateSidePoints now optional
        /// </summary>
        const int CURRENT_VERSION = 20210609;
        #region scaffolding

        /// <summary>
        /// Taken from the preferences when the instance is created; the copy constructor,
        /// PrivateProjectAssignment and Read overwrite both fields.
        /// </summary>
        bool mGenerateSidePoints = SidePoints.BoolValue;
        double mSidePointMinLength = MinSidePointSide.DoubleValue;
        #endregion

        #region construction

        /// <summary>
        /// Starts as a single, non-polar copy with unit spacing.
        /// </summary>
        public ArrayPart()
        {
            mUsePolarArray = false;
            mCount1 = 1;
            mCount2 = 1;
            mSpacing1 = 1.0;
            mSpacing2 = 1.0;
        }

        /// <summary>
        /// Subclasses return a copy of themselves typed as ArrayPart.
        /// </summary>
        public abstract ArrayPart ArrayPartClone();

        /// <summary>
        /// Places the part at the origin as a non-hole grid; both counts and both spacings are
        /// required to be positive.
        /// </summary>
        public ArrayPart(string name, Material material, int number1, int number2, double spacing1, double spacing2)
            :
            base(name, material, Point3D.Origin, false, false)
        {
            Debugging.AssertCondition(number1 > 0, "number1 must be positive");
            Debugging.AssertCondition(number2 > 0, "number2 must be positive");
            Debugging.AssertCondition(spacing1 > 0.0, "spacing1 must be positive");
            Debugging.AssertCondition(spacing2 > 0.0, "spacing2 must be positive");

            mUsePolarArray = false;
            mCount1 = number1;
            mCount2 = number2;
            mSpacing1 = spacing1;
            mSpacing2 = spacing2;
        }

        /// <summary>
        /// Uses the given location and hole flag with one copy and unit spacing.
        /// </summary>
        public ArrayPart(string name, Material material, IPoint3D location, bool isHole)
            :
            base(name, material, location, false, isHole)
        {
            mUsePolarArray = false;
            mCount1 = 1;
            mCount2 = 1;
            mSpacing1 = 1.0;
            mSpacing2 = 1.0;
        }

        /// <summary>
        /// Copies every layout and side-point field; the subclass copy constructors rebuild the
        /// geometry parts afterwards.
        /// </summary>
        public ArrayPart(ArrayPart ssa)
            :
            base(ssa)
        {
            mUsePolarArray = ssa.mUsePolarArray;
            mCount1 = ssa.mCount1;
            mCount2 = ssa.mCount2;
            mSpacing1 = ssa.mSpacing1;
            mSpacing2 = ssa.mSpacing2;
            mGenerateSidePoints = ssa.mGenerateSidePoints;
            mSidePointMinLength = ssa.mSidePointMinLength;
        }
        #endregion

        #region properties

        int mCount1;
        /// <summary>
        /// In a grid, the number of copies along X; in a polar layout, the number of copies on each
        /// ring.
        /// </summary>
        public int Count1
        {
            get { return mCount1; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0, "Count1 must be positive.");
                mCount1 = value;
                // Rebuilds the geometry parts so they match the new value; the other layout
                // setters do the same.
                SetupGeometryParts();
            }
        }

        int mCount2;
        /// <summary>
        /// In a grid, the number of copies along Y; in a polar layout, the number of rings.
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

        double mSpacing1;
        /// <summary>
        /// In a grid, the distance between copy centres along X; in a polar layout, the radius of
        /// the innermost ring.
        /// </summary>
        public double Spacing1
        {
            get { return mSpacing1; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0.0, "Spacing1 must be positive.");
                mSpacing1 = value;
                SetupGeometryParts();
            }
        }

        double mSpacing2;
        /// <summary>
        /// In a grid, the distance between copy centres along Y; in a polar layout, the radial step
        /// from one ring to the next.
        /// </summary>
        public double Spacing2
        {
            get { return mSpacing2; }
            set
            {
                CheckID();
                Debugging.AssertCondition(value > 0.0, "Spacing2 must be positive.");
                mSpacing2 = value;
                SetupGeometryParts();
            }
        }

        bool mUsePolarArray;
        /// <summary>
        /// Selects the polar layout, but while both counts are 1 every layout method still takes
        /// the grid path.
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

        /// <summary>
        /// The shape that is copied; its outlines and holes feed both the target points and the
        /// geometry parts.
        /// </summary>
        protected abstract IShapeGeometry Shape { get; }


        /// <summary>
        /// Adds arc midpoints to the target points, which happens only when the array holds a
        /// single copy.
        /// </summary>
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

        /// <summary>
        /// An arc must be longer than this for its midpoint to be added; IsValid requires it to be
        /// positive.
        /// </summary>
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
        #endregion

        /// <summary>
        /// Copies the layout and side-point fields from d, which must be an ArrayPart; the geometry
        /// parts are not rebuilt here, and the subclass overrides do that after calling this.
        /// </summary>
        public override void PrivateProjectAssignment(IBaseData d)
        {
            ArrayPart b = d as ArrayPart;

            base.PrivateProjectAssignment(b);

            mUsePolarArray = b.mUsePolarArray;
            mCount1 = b.mCount1;
            mCount2 = b.mCount2;
            mSpacing1 = b.mSpacing1;
            mSpacing2 = b.mSpacing2;
            mGenerateSidePoints = b.mGenerateSidePoints;
            mSidePointMinLength = b.mSidePointMinLength;
        }

        /// <summary>
        /// Builds the target point list: the origin centroid unless targets are centroids only,
        /// then for each copy its outline centroid or the start point of each outline arc, moved to
        /// that copy's position. The grid and polar offsets here repeat those in SetupGeometryParts
        /// and CloneTheParts, so a change to one layout needs the same change in the other two.
        /// </summary>
        protected override List<Point3D> SetupTargetPoints()
        {
            var result = new List<Point3D>();

            if (!mTargetCentroidsOnly)
                result.Add(new Point3D(0, 0)); // centroid

            // A single copy takes the grid path even with polar selected, where it stays at the
            // origin; the polar path would place it at distance Spacing1 along X.
            if (!mUsePolarArray || (Count1 == 1 && Count2 == 1))
            {
                // Shift that centres the grid on the origin; for example 3 copies at spacing 2
                // give a shift of 2, so dx runs -2, 0, 2.
                double centerShift_1 = mSpacing1 * (mCount1 - 1) / 2.0;
                double centerShift_2 = mSpacing2 * (mCount2 - 1) / 2.0;

                for (int i = 0; i < mCount1; i++)
                {
                    double dx = i * mSpacing1 - centerShift_1;
                    for (int j = 0; j < mCount2; j++)
                    {
                        double dy = j * mSpacing2 - centerShift_2;

                        for (int outline = 0; outline < Shape.Outlines; outline++)
                        {
                            if (mTargetCentroidsOnly)
                            {
                                Point3D p = new Point3D(Shape.OutlinePolygon(0).Centroid);
                                p.MoveBy(dx, dy, 0.0);
                                result.Add(p);
                            }
                            else
                            {
                                foreach (IArc2D arc in Shape.Outline(outline))
                                {
                                    Point3D p = new Point3D(arc.StartPoint);
                                    p.MoveBy(dx, dy, 0.0);
                                    result.Add(p);

                                    // Midpoints are added only for a single copy and only for arcs
                                    // longer than the minimum; with the default minimum of 2, an
                                    // arc of length 3 adds its midpoint and one of length 1.5 does
                                    // not.
                                    if (mGenerateSidePoints && (Count1 == 1 && Count2 == 1) && arc.ArcLength > mSidePointMinLength)
                                    {
                                        Point3D q = new Point3D(arc.MidPoint);
                                        q.MoveBy(dx, dy, 0.0);
                                        result.Add(q);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Angular step between copies on a ring; 4 copies give π/2, placing them at 0,
                // π/2, π and 3π/2.
                double dAngle = 2.0 * System.Math.PI / mCount1;

                for (int j = 0; j < Count2; j++)
                {
                    for (int i = 0; i < mCount1; i++)
                    {
                        double angle = i * dAngle;

                        for (int outline = 0; outline < Shape.Outlines; outline++)
                        {
                            if (mTargetCentroidsOnly)
                            {
                                Point3D p = new Point3D(Shape.OutlinePolygon(0).Centroid);
                                // Pushes the point out along X to ring j's radius, then rotates it
                                // about the origin; with Spacing1 = 5 and Spacing2 = 2, ring 1
                                // lies at radius 7.
                                p.MoveBy(mSpacing1 + j * mSpacing2, 0.0, 0.0);
                                p.RotateAbout(Point3D.Origin, angle, Vector3D.GlobalZ);
                                result.Add(p);
                            }
                            else
                            {
                                foreach (IArc2D arc in Shape.Outline(outline))
                                {
                                    Point3D p = new Point3D(arc.StartPoint);
                                    p.MoveBy(mSpacing1 + j * mSpacing2, 0.0, 0.0);
                                    p.RotateAbout(Point3D.Origin, angle, Vector3D.GlobalZ);
                                    result.Add(p);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces mGeometryParts with one GeometryPart per outline for every copy, using the same
        /// grid or polar offsets as the target points, then calls the base implementation.
        /// </summary>
        protected override void SetupGeometryParts()
        {
            // Builds each outline's part together with the holes that lie inside it, then moves it
            // and, for a non-zero angle, rotates it about the origin.
            void AddParts(double dx, double dy, double angle)
            {
                for (int outline = 0; outline < Shape.Outlines; outline++)
                {
                    var boundary = Shape.OutlinePolygon(outline);
                    // A hole is attached by containment, so each outline gets every hole polygon
                    // it contains.
                    var holes = Enumerable.Range(0, Shape.Holes).Select((int j) => Shape.HolePolygon(j)).Where((IPolygon3D r) => boundary.IsPolygonContained(r, true)).ToList();
                    var geom = new GeometryPart(boundary, holes);

                    // Moving before rotating swings a polar copy around the origin; rotating first
                    // would only turn the shape in place before the shift along X.
                    geom.MoveBy(dx, dy, 0);

                    if (!DoubleUtility.IsZero(angle))
                        geom.RotateAbout(Point3D.Origin, angle, Vector3D.GlobalZ);

                    mGeometryParts.Add(geom);
                }
            }

            // A new list on each call, so parts from an earlier layout are not carried over.
            mGeometryParts = new List<GeometryPart>();

            if (!mUsePolarArray || (Count1 == 1 && Count2 == 1))
            {
                double centerShift_1 = mSpacing1 * (mCount1 - 1) / 2.0;
                double centerShift_2 = mSpacing2 * (mCount2 - 1) / 2.0;

                for (int i = 0; i < mCount1; i++)
                {
                    double dx = i * mSpacing1 - centerShift_1;
                    for (int j = 0; j < mCount2; j++)
                    {
                        double dy = j * mSpacing2 - centerShift_2;

                        AddParts(dx, dy, 0.0);
                    }
                }
            }
            else
            {
                double dAngle = 2.0 * System.Math.PI / mCount1;

                for (int j = 0; j < Count2; j++)
                {
                    for (int i = 0; i < mCount1; i++)
                    {
                        AddParts(mSpacing1 + j * mSpacing2, 0.0, (i * dAngle));
                    }
                }
            }

            // Called last, once mGeometryParts holds the new layout.
            base.SetupGeometryParts();
        }

        /// <summary>
        /// Splits the array into separate single-copy parts: each is a clone of this part with both
        /// counts set to 1, named by its grid or ring indices and moved to its copy's position. In
        /// the polar layout each clone also gets its copy's angle as its rotation, negated when the
        /// part is mirrored.
        /// </summary>
        public List<StructuralSectionPart> CloneTheParts()
        {
            var baseClone = Clone() as ArrayPart;
            
            // With both counts at 1 on the template, every clone made from it is a single part
            // rather than another array.
            baseClone.Count1 = 1;
            baseClone.Count2 = 1;

            List<StructuralSectionPart> rtnValue = new List<StructuralSectionPart>();

            if (!mUsePolarArray || (Count1 == 1 && Count2 == 1))
            {
                double centerShift_1 = mSpacing1 * (mCount1 - 1) / 2.0;
                double centerShift_2 = mSpacing2 * (mCount2 - 1) / 2.0;

                for (int i = 0; i < mCount1; i++)
                {
                    double dx = i * mSpacing1 - centerShift_1;
                    for (int j = 0; j < mCount2; j++)
                    {
                        double dy = j * mSpacing2 - centerShift_2;

                        var c = baseClone.Clone();

                        // Names use one-based indices; a part named Bolt in grid column 2, row 3
                        // becomes "Bolt 2-3".
                        c.Name = string.Format("{0} {1}-{2}", baseClone.Name, i + 1, j + 1);

                        Point3D p = new Point3D(c.Location);
                        p.MoveBy(dx, dy, 0.0);
                        c.Location = p;

                        rtnValue.Add(c);
                    }
                }
            }
            else
            {
                double dAngle = 2.0 * System.Math.PI / mCount1;

                for (int j = 0; j < Count2; j++)
                {
                    for (int i = 0; i < mCount1; i++)
                    {
                        double angle = i * dAngle;

                        var c = baseClone.Clone();

                        // Polar names give the ring first, then the position on the ring.
                        c.Name = string.Format("{0} {1}-{2}", baseClone.Name, j + 1, i + 1);

                        Point3D p = new Point3D(Location);
                        p.MoveBy(mSpacing1 + j * mSpacing2, 0.0, 0.0);
                        // Rotates about this part's location, so each ring is centred on the
                        // array's location rather than on the origin.
                        p.RotateAbout(Location, angle, Vector3D.GlobalZ);
                        c.Location = p;
                        // A mirrored part takes the negated angle.
                        c.RotationAngle = c.IsMirrored ? -angle : angle;

                        rtnValue.Add(c);
                    }
                }
            }

            return rtnValue;
        }

        #region public override string IsValid()
/// <summary>
/// Runs the base checks first and returns the first message found, or null when none applies.
/// </summary>
public override string IsValid()
        {
            string s = base.IsValid();
            if (s != null)
                return s;

            if (mCount1 < 1 || mCount2 < 1)
                return "Shape array counts must be at least 1";

            if (mSpacing1 < 0.0 || mSpacing2 < 0.0)
                return "Shape array spacing cannot be negative";

            if (mSidePointMinLength <= 0.0)
                return "Minimum side point length must be positive";

            return null;
        }
        #endregion

        #region file

        /// <summary>
        /// Writes the version both before and after the fields, to match the CheckVersion and
        /// DoubleCheckVersion calls in Read.
        /// </summary>
        public override void Write(BinaryWriter stream)
        {
            Debugging.CheckCondition(ID > 0);

            stream.Write(CURRENT_VERSION);

            base.Write(stream);

            stream.Write(mUsePolarArray);
            // Counts are stored as 16-bit values, so they need to stay within the short range to
            // read back unchanged.
            stream.Write((short)mCount1);
            stream.Write((short)mCount2);
            stream.Write(mSpacing1);
            stream.Write(mSpacing2);

            stream.Write(mGenerateSidePoints);
            stream.Write(mSidePointMinLength);

            stream.Write(CURRENT_VERSION);
        }

        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "ArrayPart", CURRENT_VERSION);
            
            base.Read(stream, project);

            mUsePolarArray = stream.ReadBoolean();
            mCount1 = stream.ReadInt16();
            mCount2 = stream.ReadInt16();
            mSpacing1 = stream.ReadDouble();
            mSpacing2 = stream.ReadDouble();

            // Streams older than the current version do not contain the two side-point fields, so
            // they read as enabled with a minimum length of 2; the short-circuit means no bytes
            // are read for them.
            mGenerateSidePoints = version < CURRENT_VERSION || stream.ReadBoolean();
            mSidePointMinLength = version < CURRENT_VERSION ? 2.000 : stream.ReadDouble();

            ReadFile.DoubleCheckVersion(stream, version);
        }
        #endregion
    }
}
