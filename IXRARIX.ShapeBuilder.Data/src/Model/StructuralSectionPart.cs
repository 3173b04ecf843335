/*
 * Base class for one placed part of a structural section. It holds the part's material, placement,
 * rotation, mirroring, hole flag, lock flag and colour override, plus the geometry parts and
 * dimension target points that subclasses supply. Geometry and target points are kept in placed
 * coordinates: SetupGeometryParts applies the stored placement to freshly built parts, and
 * afterwards the Location, RotationAngle and IsMirrored setters move, turn or flip them by the
 * change alone. Every setter calls CheckID first. Write and Read store the state fields and target
 * keys between a leading and a trailing version number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Materials;

namespace IXRARIX.ShapeBuilder.Data.Model
{
	public abstract class StructuralSectionPart : BaseData, IStructuralSectionPart, IDimensionTargetResolver
	{
        /// <summary>
        /// Hook invoked by CreateVisual to build graphics for a part; while it is null, no visual
        /// is created.
        /// </summary>
        public static Action<StructuralSectionPart> GraphicsFactory;

      #region Abstract
        public abstract StructuralSectionPart Clone();
        public abstract bool LocationPointIsCentroid { get; }
        public abstract string ContainedName { get; }

        /// <summary>
        /// Returns the target points in a fixed order, because SetUpDimensionTargets pairs them by
        /// position with the existing target keys.
        /// </summary>
        protected abstract List<Point3D> SetupTargetPoints();

      #endregion Abstract

      #region Default Protected Values
		private bool mIsLocked;
	    private Material mMaterial;
	    private Point3D mLocation;
	    private double mRotationAngle;
	    private bool mIsMirrored;
        private bool mIsHole;
	  #endregion Default Protected Values

      #region Measurements

	    /// <summary>
	    /// Maps each dimension target to its current point. The points are moved and rotated
	    /// together with the geometry, so dimensions follow the part.
	    /// </summary>
	    private TargetDictionary<Point3D> mTargetPointLocations;
	    protected List<GeometryPart> mGeometryParts;
        private bool mOverrideColor;
        private IXRARIXColor mUserColor;

	  #endregion Measurements

      #region Constructors
      /// <summary>
      /// Neither mGeometryParts nor mTargetPointLocations is set here; members that walk them need
      /// both to exist first.
      /// </summary>
      protected StructuralSectionPart(string name, Material material, IPoint3D location, bool isLocked, bool isHole) : base(name)
		{
		    Debugging.AssertObject(material, "material passed to StructuralSectionPart");
		    Debugging.AssertObject(location, "location passed to StructuralSectionPart");
            mIsLocked = isLocked;
		    mMaterial = material;
		    mLocation = new Point3D(location);
		    mRotationAngle = 0.0;
		    mIsMirrored = false;
            mIsHole = isHole;
            mOverrideColor = false;
            mUserColor =  IXRARIXColor.Purple;
        }

        /// <summary>
        /// Copies the state fields only; geometry parts and dimension targets are not copied by
        /// this constructor.
        /// </summary>
        protected StructuralSectionPart(StructuralSectionPart part) : base(part)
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
        /// The parameterless form starts as an unlocked, non-hole steel part at a new Point3D.
        /// </summary>
        protected StructuralSectionPart() : base("part")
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
	  #endregion Constructors

        protected override void CreateVisual()
        {
            GraphicsFactory?.Invoke(this);
        }

      #region Changable Values By Overrides

        public bool IsLocked
	    {
            get { return mIsLocked; }
            set
            {
                CheckID();
                mIsLocked = value;
            }
	    }

	    public Material Material
	    {
	        get { return mMaterial; }
	        set
	        {
	            CheckID();
	            Debugging.AssertObject(value, "material must not be null");
                mMaterial = value;
	        }
	    }

        public bool OverrideColor
	    {
	        get { return mOverrideColor; }
	        set
	        {
	            CheckID();
                mOverrideColor = value;
	        }
	    }

        public IXRARIXColor Color
	    {
	        // The user colour is shown only while OverrideColor is true. Setting OverrideColor to
	        // false goes back to the material colour but keeps mUserColor for later.
	        get { return mOverrideColor ? mUserColor : mMaterial.Color; }
	        set
	        {
	            CheckID();
                mOverrideColor = true;
                mUserColor = value;
	        }
	    }

	    public IPoint3D Location
	    {
	        get { return mLocation; }
	        set
	        {
                CheckID();
	            // On a locked part the new location is silently ignored.
	            if (mIsLocked)
	                return;
	            // The old position is captured first because MoveTo changes mLocation in place.
	            // Only the X and Y change moves the geometry: going from (1,2) to (4,6) moves
	            // every part and target by (3,4,0).
	            var oldLocation = new Point3D(Location);
	            mLocation.MoveTo(value);
	            MoveGeometryPartLocations(mLocation.X - oldLocation.X, mLocation.Y - oldLocation.Y, 0.0);
	        }
	    }

	    public double RotationAngle
	    {
	        get { return mRotationAngle; }
	        set
	        {
	            CheckID();
	            if(mIsLocked)
	                return;
	            // The step is worked out from the normalized difference, and if that difference is
	            // zero the method returns without rotating anything.
	            var delta = DoubleUtility.NormalizeAngleInRadians(value - mRotationAngle);
                if(DoubleUtility.IsZero(delta))
                    return;
                mRotationAngle = DoubleUtility.NormalizeAngleInRadians(value);
                // Mirroring flipped the geometry half a turn about Y, which reverses the sense of
                // turns about Z, so the sign of the step is negated.
                RotateGeometryPartLocations(mIsMirrored ? -delta : delta, Vector3D.GlobalZ);
	        }
	    }

	    public bool IsMirrored
	    {
	        get { return mIsMirrored; }
	        set
	        {
	            CheckID();
	            if(mIsLocked)
	                return;
	            if(mIsMirrored == value)
	                return;
	            mIsMirrored = value;
	            // Mirroring is a half turn about global Y through mLocation. Turning it off
	            // applies the same half turn, since two of them cancel.
	            RotateGeometryPartLocations(Math.PI, Vector3D.GlobalY);
	        }
	    }

	    /// <summary>
	    /// Unlike placement changes, the hole flag can be changed on a locked part. Every geometry
	    /// part receives the new status.
	    /// </summary>
	    public bool IsAHole
	    {
	        get { return mIsHole; }
	        set
	        {
                CheckID();
                if(mIsHole== value)
	                return;
	            mIsHole = value;
	            FixGeometryPartsForHole();
	        }
	    }

        public IEnumerable<IGeometryPart> Geometry
	    {
	        get { return mGeometryParts; }
	    }



      #endregion Changable Values By Overrides

      #region Dynamic Measurement

	    public double Left
	    {
	        // Left, Right, Top and Bottom take the extreme X or Y over every corner of every
	        // geometry boundary. With no geometry parts, Min and Max throw
	        // InvalidOperationException.
	        get { return Geometry.Select(b => b.Boundary.CornerPoints.Select(p => p.X).Min()).Min(); }
	    }
        public double Right
        {
            get { return Geometry.Select(b => b.Boundary.CornerPoints.Select(p => p.X).Max()).Max(); }
        }
        public double Top
        {
            get { return Geometry.Select(b => b.Boundary.CornerPoints.Select(p => p.Y).Max()).Max(); }
        }
        public double Bottom
        {
            get { return Geometry.Select(b => b.Boundary.CornerPoints.Select(p => p.Y).Min()).Min(); }
        }
        public double GeometricCenterX
	    {
	        // Centre of the bounding box, which need not equal Location. For Left -2 and Right 4
	        // the result is 1.
	        get { return (Left + Right)/2.0; }
	    }
        public double GeometricCenterY
        {
            get { return (Top + Bottom) / 2.0; }
        }
        public double PolarCenterR
        {
            // The polar values come from mLocation, not from the geometry.
            get { return mLocation.CylindricalRadius(Cartesian.XYZ);}
        }
        public double PolarCenterTheta // CCW from 3Hrs position;
        {
            get { return mLocation.CylindricalTheta(Cartesian.XYZ);}
        }

        public double MaximumLengthX
        {
            get { return Math.Abs(Left-Right);}
        }
        public double MaximumLengthY
        {
            get { return Math.Abs(Top - Bottom); }
        }  
      #endregion Dynamic Measurement

      #region Dimension Target Support

	    /// <summary>
	    /// Exposes only the target keys, not their points.
	    /// </summary>
	    public IEnumerable<DimensionTarget> DimensionTargets
	    {
	        get { return mTargetPointLocations.Keys; }
	    }

	    #endregion Dimension Target Support

		public override string IsValid()
		{
		    return null;
		}

	    public override void PrivateProjectAssignment(IBaseData data)
	    {
	        var otherPart = data as StructuralSectionPart;
            Debugging.AssertObject(otherPart,"data null or not a StructuralSectionPart");
            base.PrivateProjectAssignment(data);
	        mMaterial = otherPart.mMaterial;
	        mLocation = new Point3D(otherPart.mLocation);
	        mIsLocked = otherPart.mIsLocked;
	        mRotationAngle = otherPart.mRotationAngle;
	        mIsMirrored = otherPart.mIsMirrored;
	        mIsHole = otherPart.mIsHole;
	        mOverrideColor = otherPart.mOverrideColor;
	        mUserColor = otherPart.mUserColor;
	    }
      public IEnumerable<BaseData> Children 
	    {
      		// Returns the same keys as DimensionTargets, typed as BaseData.
      		get { return mTargetPointLocations.Keys; }
      	}



	    #region Read and Write to File

	    private int FirstVersion
	    {
	        get { return 20121112; }
	    }
        private int SSP_CurrentVersion
        {
            get { return 20141223; }
        }

        // for backwards compatibility make sure that you leave the version back then readable and then readble again. AKA
        // don't reenter your versions an write back to the file!
        public override void Write(BinaryWriter stream) // overridden by children
	    {
            // Only parts that already have an ID greater than zero are written.
            Debugging.CheckCondition(ID > 0);
          	stream.Write(SSP_CurrentVersion);
            base.Write(stream);
            stream.Write(mIsLocked);
            mLocation.Write(stream);
            stream.Write(mRotationAngle);
            stream.Write(mIsMirrored);
            stream.Write(mIsHole);
            MaterialFactory.Write(stream, mMaterial);
            // Only the target keys are stored, not their points; after a read the points are null
            // until SetUpDimensionTargets fills them.
            stream.Write(mTargetPointLocations.Count);
            foreach (var target in mTargetPointLocations.Keys)
                target.Write(stream);
            stream.Write(mOverrideColor);
            stream.Write(mUserColor.ToArgb());
            // The version is written again as a trailer, and Read checks it with
            // DoubleCheckVersion; the order of fields here must match Read exactly.
            stream.Write(SSP_CurrentVersion);
	    }

	    public override void Read(BinaryReader stream, IReadReference project) // I do not trust reference on read for this object.
	    {
	        // CheckVersion returns the version found in the stream, and that value decides which
	        // optional fields follow.
	        var version = stream.CheckVersion(nameof(StructuralSectionPart), SSP_CurrentVersion);
            base.Read(stream,project/*I do not trust this reference only use it for target reference*/);
            mIsLocked = stream.ReadBoolean();

            mLocation = new Point3D();
	        mLocation.Read(stream);

            mRotationAngle = stream.ReadDouble();
            mIsMirrored = stream.ReadBoolean();
            mIsHole = stream.ReadBoolean();

            mMaterial = MaterialFactory.Read(stream);
            var count = stream.ReadInt32();
            mTargetPointLocations = new TargetDictionary<Point3D>();
            for (var i = 0; i < count; i++)
            {
                var target = new DimensionTarget(stream,project, this);
                // Keys are added with null points; a later SetUpDimensionTargets keeps these keys
                // whenever the point count matches.
                mTargetPointLocations.Add(target,null);
            }
            // Streams older than the current version carry no colour fields, so mOverrideColor and
            // mUserColor keep the values set by the constructor.
            if (version >= SSP_CurrentVersion)
            {
                mOverrideColor = stream.ReadBoolean();
                mUserColor = IXRARIXColor.FromArgb(stream.ReadInt32());
            }


            stream.DoubleCheckVersion(version);
	    }
	    #endregion R&W Functions

	    /// <summary>
	    /// Order matters: targets are created first so they get the same move, rotation and flip as
	    /// the geometry. Rotation comes before the mirror flip, as the RotationAngle setter
	    /// assumes, and the hole status is applied last.
	    /// </summary>
	    protected virtual void SetupGeometryParts()
        {
            Debugging.AssertCondition(mGeometryParts.Count() >=1, "Geometry parts not initialized!");
            
            // Do Dimensions First
            SetUpDimensionTargets();

            // The parts are moved by the whole Location, which places geometry built around the
            // origin; Z is never shifted.
            MoveGeometryPartLocations(Location.X, Location.Y, 0.0);

            if (RotationAngle.NotZero())
                RotateGeometryPartLocations(RotationAngle, Vector3D.GlobalZ);
            if(mIsMirrored)
                RotateGeometryPartLocations(Math.PI, Vector3D.GlobalY);

            FixGeometryPartsForHole();
        }

      #region Private Moving/Rotating

	    /// <summary>
	    /// The geometry and the target points always move together, so dimensions stay attached to
	    /// the part.
	    /// </summary>
	    private void MoveGeometryPartLocations(double dx, double dy, double dz)
	    {
	        foreach (var geometryPart in mGeometryParts)
	            geometryPart.MoveBy(dx, dy, dz);
            foreach (var point in mTargetPointLocations.Values)
                point.MoveBy(dx, dy, dz);
	    }
	    /// <summary>
	    /// mLocation is the pivot for every rotation, so the location point itself never moves when
	    /// the part turns or flips.
	    /// </summary>
	    private void RotateGeometryPartLocations(double deltaAngle, IVector3D axis)
        {
            foreach (var geometryPart in mGeometryParts)
                geometryPart.RotateAbout(mLocation, deltaAngle, axis);
            foreach (var point in mTargetPointLocations.Values)
                point.RotateAbout(mLocation, deltaAngle, axis);
        }

         
        private void FixGeometryPartsForHole()
        {
            foreach (var geometryPart in mGeometryParts)
                geometryPart.SetHoleStatus(mIsHole);
        }

        private void SetUpDimensionTargets()
        {
            var points = SetupTargetPoints();
            // When the point count matches, the existing keys stay in place (for example those
            // read from a stream), and new points are paired with them by position in Keys order.
            // Otherwise every target is recreated.
            if (mTargetPointLocations != null && points.Count == mTargetPointLocations.Count)
            {
                var list = mTargetPointLocations.Keys.ToList();
                for (int i = 0; i < mTargetPointLocations.Count; i++)
                    mTargetPointLocations[list[i]] = points[i];
            }
            else
            {
                mTargetPointLocations = new TargetDictionary<Point3D>();
                foreach (var point in points)
                    mTargetPointLocations.Add(new DimensionTarget(this), point);
            }
        }

        public IPoint3D GetTargetLocation(DimensionTarget target)
	    {
            Debugging.AssertObject(target, "target object must exist!");
            Debugging.AssertCondition(target.References(this), "you are looking for this in the wrong place");
            Debugging.AssertCondition(mTargetPointLocations.Count > 0,"I don't have any dimension targets");
	        // Returns null when the target is not in the map.
	        IPoint3D val = null;
            if (mTargetPointLocations.ContainsKey(target))
                val = mTargetPointLocations[target];
            return val;
        }
	    #endregion privateFunctions
	}
}
