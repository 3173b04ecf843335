/*
 * Base for a section part whose geometry parts and dimension target points follow its location,
 * rotation, mirroring and hole flag. Setters compute the change from the current state and apply
 * it to every geometry part and target point. Locked parts ignore location, rotation and mirror
 * changes. Derived classes fill mGeometryParts and then call SetupGeometryParts, which places the
 * target points and applies translation, rotation, mirroring and hole status in that order. Binary
 * I/O brackets the fields with the version number, and Read restores dimension targets without
 * points until setup assigns them.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Materials;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public abstract class StructuralSectionPart: BaseData, IStructuralSectionPart, IDimensionTargetResolver
    {
        private bool mIsLocked;
        private Material mMaterial;
        private Point3D mLocation;
        private double mRotationAngle;
        private bool mIsMirrored;
        private bool mIsHole;
        /// <summary>
        /// Maps each dimension target to its current point; only the keys are serialized, and the
        /// points are rebuilt by SetUpDimensionTargets.
        /// </summary>
        private TargetDictionary<Point3D> mTargetPointLocations;

        private bool mOverrideColor;
        /// <summary>
        /// Used as the color only while mOverrideColor is true.
        /// </summary>
        private IXRARIXColor mUserColor;

        /// <summary>
        /// Static hook run by CreateVisual; when it is null, no visual is created.
        /// </summary>
        public static Action<StructuralSectionPart> GraphicsFactory;

        /// <summary>
        /// Filled by derived classes; SetupGeometryParts asserts it holds at least one part.
        /// </summary>
        protected List<GeometryPart> mGeometryParts;

        public abstract StructuralSectionPart Clone();

        // Override these functions in your derived classes

        public abstract bool LocationPointIsCentroid { get; }

        public abstract string ContainedName { get; }

        // ************************************
        // Constructors

        protected StructuralSectionPart(string name, Material material,
                                     IPoint3D location, bool isLocked, bool isHole)
            : base(name)
        {
            Debugging.AssertObject(material, "material passed to StructuralSectionPart");
            Debugging.AssertObject(location, "location passed to StructuralSectionPart");

            mIsLocked = isLocked;
            mMaterial = material;

            // A new point is made because Location later moves mLocation in place with MoveTo, and
            // that must not change the caller's point.
            mLocation = new Point3D(location);
            mRotationAngle = 0.0;
            mIsMirrored = false;
            mIsHole = isHole;

            mOverrideColor = false;
            mUserColor = IXRARIXColor.Purple;
        }

        /// <summary>
        /// Copies the placement and color state into a new location point; geometry parts and
        /// dimension targets are not copied here.
        /// </summary>
        protected StructuralSectionPart(StructuralSectionPart part)
            : base(part)
        {
            mIsLocked = part.IsLocked;
            mMaterial = part.Material;

            mLocation = new Point3D(part.mLocation);
            mRotationAngle = part.mRotationAngle;
            mIsMirrored = part.mIsMirrored;
            mIsHole = part.mIsHole;

            mOverrideColor = part.mOverrideColor;
            mUserColor = part.mUserColor;
        }

        /// <summary>
        /// Defaults: steel, origin location, unlocked, not mirrored, not a hole.
        /// </summary>
        protected StructuralSectionPart()
            : base("part")
        {
            mIsLocked = false;

            mMaterial = new Steel();

            mLocation = new Point3D();

            mRotationAngle = 0.0;
            mIsMirrored = false;
            mIsHole = false;

            mOverrideColor = false;
            mUserColor = IXRARIXColor.Purple;
        }

        protected override void CreateVisual()
        {
            GraphicsFactory?.Invoke(this);
        }

        #region Public Properties



        public bool IsLocked
        {
            get =>  mIsLocked;
	set {
                // Every setter calls CheckID before changing state.
                CheckID();
                mIsLocked = value;
            }
        }

        public Material Material
        {
            get =>  mMaterial;
            set
            {
                CheckID();
                Debugging.AssertObject(value, "material must not be null");
                mMaterial = value;
            }
        }

        public bool OverrideColor
        {
            get => mOverrideColor;
	set {
                CheckID();
                mOverrideColor = value;
            }
        }

        /// <summary>
        /// Setting a color always turns the override on, so only setting OverrideColor to false
        /// returns to the material's color.
        /// </summary>
        public IXRARIXColor Color
        {
            get
            {
                if (mOverrideColor)
                    return mUserColor;
                return mMaterial.Color;
            }
            set
            {
                CheckID();

                mOverrideColor = true;
                mUserColor = value;
            }
        }

        public IPoint3D Location
        {
            get =>  mLocation;
	set {
                CheckID();

                // On a locked part the new value is silently ignored.
                if (!mIsLocked)
                {
                    // The old location is copied before MoveTo changes mLocation in place. Moving
                    // from (2,3) to (5,1) shifts parts and targets by (3,−2); Z is always passed
                    // as 0.
                    Point3D deltaLocation = new Point3D(Location);

                    mLocation.MoveTo(value);

                    MoveGeometryPartLocations(mLocation.X - deltaLocation.X,
                                              mLocation.Y - deltaLocation.Y, 0.0);
                }
            }
        }

        public double RotationAngle
        {
            get =>  mRotationAngle;
	set {
                CheckID();

                if (!mIsLocked)
                {
                    // Only the normalized change is applied. Setting the current angle again gives
                    // a zero delta and does nothing. A mirrored part turns the opposite way
                    // because it has been flipped about Y.
                    double deltaAngle =
                     DoubleUtility.NormalizeAngleInRadians(value - mRotationAngle);
                    if (!DoubleUtility.IsZero(deltaAngle))
                    {
                        mRotationAngle = DoubleUtility.NormalizeAngleInRadians(value);
                        RotateGeometryPartLocations(mIsMirrored ? -deltaAngle : deltaAngle,
                                                    Vector3D.GlobalZ);
                    }
                }
            }
        }

        public bool IsMirrored
        {
            get => mIsMirrored;
	set {
                CheckID();

                if (!mIsLocked && mIsMirrored != value)
                {
                    mIsMirrored = value;
                    // Mirroring either way is a half-turn about global Y around mLocation, so
                    // toggling twice restores the geometry.
                    RotateGeometryPartLocations(Math.PI, Vector3D.GlobalY);
                }
            }
        }

        public bool IsAHole
        {
            get => mIsHole;
	set
            {
                CheckID();

                if (mIsHole != value)
                {
                    mIsHole = value;
                    // Unlike location and rotation, the hole flag changes even on a locked part,
                    // and it is pushed to every geometry part.
                    FixGeometryPartsForHole();
                }
            }
        }

        public IEnumerable<IGeometryPart> Geometry => mGeometryParts;

        /// <summary>
        /// Extents come from the boundary corner points of all geometry parts, so there must be at
        /// least one part; LINQ Min or Max on an empty sequence throws.
        /// </summary>
        public double Left => Geometry.Min(
                gp => gp.Boundary.CornerPoints.Min(p => p.X));

        public double Right => Geometry.Max(
                gp => gp.Boundary.CornerPoints.Max(p => p.X));

        public double Top => Geometry.Max(
                gp => gp.Boundary.CornerPoints.Max(p => p.Y));

        public double Bottom => Geometry.Min(
                gp => gp.Boundary.CornerPoints.Min(p => p.Y));

        /// <summary>
        /// Midpoint of the bounding box, which need not equal Location.
        /// </summary>
        public double GeometricCenterX => (Left + Right) / 2;

        public double GeometricCenterY => (Top + Bottom) / 2;

        /// <summary>
        /// Polar coordinates of the location point about the Z axis.
        /// </summary>
        public double PolarCenterR => mLocation.CylindricalRadius(Cartesian.Z);

        public double PolarCenterTheta => mLocation.CylindricalTheta(Cartesian.Z);

        public double MaximumLengthX => Math.Abs(Left - Right);

        public double MaximumLengthY => Math.Abs(Top - Bottom);

        public IEnumerable<DimensionTarget> DimensionTargets => mTargetPointLocations.Keys;

        #endregion
        // ************************************

        public override string IsValid()
        {
            return null;
        }


        /// <summary>
        /// Copies placement, material and color from another part whose type is asserted; the
        /// location is copied into a new point, and geometry parts and targets are left unchanged.
        /// </summary>
        public override void PrivateProjectAssignment(IBaseData data)
        {
            StructuralSectionPart sect = data as StructuralSectionPart;
            Debugging.AssertObject(sect, "data null or not a StructuralSectionPart");

            base.PrivateProjectAssignment(data);

            mMaterial = sect.mMaterial;
            mLocation = new Point3D(sect.mLocation);
            mIsLocked = sect.mIsLocked;
            mRotationAngle = sect.mRotationAngle;
            mIsMirrored = sect.mIsMirrored;
            mIsHole = sect.mIsHole;

            mOverrideColor = sect.mOverrideColor;
            mUserColor = sect.mUserColor;
        }

        public IEnumerable<BaseData> Children => mTargetPointLocations.Keys;


        // ********************
        // Version checks
        private int FirstVersion { get => 20121112; }

        private int SSP_CurrentVersion { get => 20141223; }
        // End of version checks
        // ********************

        #region I/O

        public override void Write(BinaryWriter stream)
        {
            // Writing requires a positive ID.
            Debugging.CheckCondition(ID > 0);

            // The version is written both before and after the data, so Read can check it at both
            // ends with CheckVersion and DoubleCheckVersion.
            stream.Write(SSP_CurrentVersion);

            base.Write(stream);
            stream.Write(mIsLocked);
            mLocation.Write(stream);
            stream.Write(mRotationAngle);
            stream.Write(mIsMirrored);
            stream.Write(mIsHole);

            MaterialFactory.Write(stream, mMaterial);

            // Only the targets are written; their points are regenerated later.
            stream.Write(mTargetPointLocations.Count);
            foreach (DimensionTarget dimTarget in mTargetPointLocations.Keys)
                dimTarget.Write(stream);

            // The color fields come last, so files older than 20141223 can simply omit them.
            stream.Write(mOverrideColor);
            stream.Write(mUserColor.ToArgb());

            stream.Write(SSP_CurrentVersion);
        }


        /// <summary>
        /// Fields must be read in exactly the order Write emits them.
        /// </summary>
        public override void Read(BinaryReader stream, IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "StructuralSectionPart",
                                                SSP_CurrentVersion);

            base.Read(stream, project);
            mIsLocked = stream.ReadBoolean();
            mLocation = new Point3D();
            mLocation.Read(stream);
            mRotationAngle = stream.ReadDouble();
            mIsMirrored = stream.ReadBoolean();
            mIsHole = stream.ReadBoolean();

            mMaterial = MaterialFactory.Read(stream);

            int numElements = stream.ReadInt32();
            mTargetPointLocations = new TargetDictionary<Point3D>();
            for (int i = 0; i < numElements; i++)
            {
                DimensionTarget dimTarget = new DimensionTarget(stream, project,
                                                                (IDimensionTargetResolver)this);
                // Points stay null until SetUpDimensionTargets fills them.
                mTargetPointLocations.Add(dimTarget, null);
            }
            // Older files keep whatever color values the object already had.
            if (version >= 20141223)
            {
                mOverrideColor = stream.ReadBoolean();
                mUserColor = IXRARIXColor.FromArgb(stream.ReadInt32());
            }

            ReadFile.DoubleCheckVersion(stream, version);
        }

        #endregion

        protected abstract List<Point3D> SetupTargetPoints();

        /// <summary>
        /// Targets are set up first so that they receive the same move, rotation and mirror as the
        /// parts. Parts are shifted by the full Location, so geometry built about the origin ends
        /// up at Location. Rotation and mirroring then happen about that point, and the hole status
        /// is set last.
        /// </summary>
        protected virtual void SetupGeometryParts()
        {
            Debugging.AssertCondition(mGeometryParts.Count() >= 1,
                                      "Geometry parts not initialized!");
            SetUpDimensionTargets();

            MoveGeometryPartLocations(Location.X, Location.Y, 0.0);

            if (RotationAngle.NotZero())
                RotateGeometryPartLocations(RotationAngle, Vector3D.GlobalZ);

            if (mIsMirrored)
                RotateGeometryPartLocations(Math.PI, Vector3D.GlobalY);

            FixGeometryPartsForHole();
        }

        private void MoveGeometryPartLocations(double dx, double dy, double dz)
        {
            foreach (GeometryPart geom in mGeometryParts)
                geom.MoveBy(dx, dy, dz);

            foreach (Point3D p in mTargetPointLocations.Values)
                p.MoveBy(dx, dy, dz);
        }

        /// <summary>
        /// Rotation is about mLocation for both parts and target points, so the location itself
        /// never moves.
        /// </summary>
        private void RotateGeometryPartLocations(double deltaAngle, IVector3D axis)
        {
            foreach (GeometryPart geom in mGeometryParts)
                geom.RotateAbout(mLocation, deltaAngle, axis);

            foreach (Point3D p in mTargetPointLocations.Values)
                p.RotateAbout(mLocation, deltaAngle, axis);
        }

        private void FixGeometryPartsForHole()
        {
            foreach (GeometryPart geom in mGeometryParts)
                geom.SetHoleStatus(mIsHole);
        }

        /// <summary>
        /// When the counts match, the existing targets are kept, for example those read from a
        /// file, and new points are assigned by position. This relies on the dictionary keys being
        /// in the same order as SetupTargetPoints returns its points. Otherwise every target is
        /// recreated and the old ones are discarded.
        /// </summary>
        private void SetUpDimensionTargets()
        {
            List<Point3D> targetPoints = SetupTargetPoints();
            if ((mTargetPointLocations != null) && (targetPoints.Count == mTargetPointLocations.Count))
            {
                // just moved them
                List<DimensionTarget> keys = mTargetPointLocations.Keys.ToList();
                for (int i = 0; i < mTargetPointLocations.Count; i++)
                    mTargetPointLocations[keys[i]] = targetPoints[i];
            }
            else
            { // otherwise setup for the first time
                mTargetPointLocations = new TargetDictionary<Point3D>();
                foreach (Point3D p in targetPoints)
                    mTargetPointLocations.Add(new DimensionTarget(this), p);
            }
        }

        /// <summary>
        /// Returns null when the target is not in the dictionary; asserts that the target
        /// references this part and that at least one target exists.
        /// </summary>
        public IPoint3D GetTargetLocation(DimensionTarget target)
        {
            Debugging.AssertObject(target, "target object must exist!");
            Debugging.AssertCondition(target.References(this),
                                     "you are looking for this in the wrong place");
            Debugging.AssertCondition(mTargetPointLocations.Count > 0,
                                     "I don't have any dimension targets");

            IPoint3D p=null;

            if (mTargetPointLocations.ContainsKey(target))
                p = mTargetPointLocations[target];
            return p;
        }
    }
}
