/*
 * Presents one advanced load as an editable property-grid object. Getters read straight from the
 * wrapped LOAD, but no setter writes to it: each builds a copy with the one changed value and
 * passes the original and the copy to SB.Controller.ModifyAdvLoad. The read-only location and
 * angle rows are derived from the chosen coordinate system, using the centroid, principal angle or
 * shear center from the open project's section properties. Visible swaps those rows with the
 * editable Other* rows, depending on whether the system is Other.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Management;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LOAD = IXRARIX.ShapeBuilder.Data.Loads.Load;
using UTIL = IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
    public class UIAdvancedLoad : UIObject, ILoad
    {
        #region Public Properties
        public ShapeLoadCoordinates CoordinateSystem
        {
            get { return mWrappedLoad.CoordinateSystem; }
            // Changing the system also changes what LoadLocation and LoadSystemAngle compute and
            // which rows Visible shows; for example, switching to Other hides ReadOnlyX, ReadOnlyY
            // and ReadOnlyAngle and shows OtherLocationX, OtherLocationY and OtherAngle.
            set { if (mWrappedLoad.CoordinateSystem != value) { var mod = new LOAD(mWrappedLoad); mod.CoordinateSystem = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        [Description("The global X coordinate of the applied load location"
        )]
        [Category("Coordinate System")]
        [DisplayName("Load Location, X")]
        public string ReadOnlyX
        {
            get
            {
                // The row shows "?" when LoadLocation is null, which happens for centroidal,
                // principal or shear-center axes while no project is open or the needed section
                // properties are null.
                IPoint3D p = LoadLocation;
                string value = "?";
                if (p != null)
                    value = Unit.show(ETUnit.LENGTH_SMALL_UNIT, p.X);
                return value;
            }
        }

        public double OtherLocationX
        {
            get { return mWrappedLoad.OtherLocationX; }
            // This value only takes effect when CoordinateSystem is Other. It follows the same
            // copy-then-ModifyAdvLoad pattern as the other setters, so mWrappedLoad itself is not
            // written here.
            set { if (mWrappedLoad.OtherLocationX != value) { var mod = new LOAD(mWrappedLoad); mod.OtherLocationX = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        [Description("The global Y coordinate of the applied load location")]
        [Category("Coordinate System")]
        [DisplayName("Load Location, Y")]
        public string ReadOnlyY
        {
            get
            {
                IPoint3D p = LoadLocation;
                string value = "?";
                if (p != null)
                    value = Unit.show(ETUnit.LENGTH_SMALL_UNIT, p.Y);
                return value;
            }
        }

        public double OtherLocationY
        {
            get { return mWrappedLoad.OtherLocationY; }
            set { if (mWrappedLoad.OtherLocationY != value) { var mod = new LOAD(mWrappedLoad); mod.OtherLocationY = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        [Description("The angle of the applied load coordinate system with respect to the global system, ccw positive")]
        [Category("Coordinate System")]
        [DisplayName("Angle")]
        [UTIL.Reflection.Units(ETUnit.ANGLE_UNIT, ETUnitRange.ANY_VALUE)]
        public double ReadOnlyAngle
        {
            // For every system except Other, this value is derived rather than stored: it is zero
            // except for principal axes, where it is the project's principal angle.
            get { return LoadSystemAngle; }
        }

        public double OtherAngle
        {
            get { return mWrappedLoad.OtherAngle; }
            set { if (mWrappedLoad.OtherAngle != value) { var mod = new LOAD(mWrappedLoad); mod.OtherAngle = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        public double P
        {
            get { return mWrappedLoad.P; }
            // P and the other force and moment setters compare through DoubleUtility.Equals
            // instead of !=, so a value the utility treats as equal to the current one makes no
            // modification call.
            set { if (!DoubleUtility.Equals(P, value)) { var mod = new LOAD(mWrappedLoad); mod.P = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        public double Va
        {
            get { return mWrappedLoad.Va; }
            set { if (!DoubleUtility.Equals(Va, value)) { var mod = new LOAD(mWrappedLoad); mod.Va = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        public double Vb
        {
            get { return mWrappedLoad.Vb; }
            set { if (!DoubleUtility.Equals(Vb, value)) { var mod = new LOAD(mWrappedLoad); mod.Vb = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        public double Ma
        {
            get { return mWrappedLoad.Ma; }
            set { if (!DoubleUtility.Equals(Ma, value)) { var mod = new LOAD(mWrappedLoad); mod.Ma = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        public double Mb
        {
            get { return mWrappedLoad.Mb; }
            set { if (!DoubleUtility.Equals(Mb, value)) { var mod = new LOAD(mWrappedLoad); mod.Mb = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        public double T
        {
            get { return mWrappedLoad.T; }
            set { if (!DoubleUtility.Equals(T, value)) { var mod = new LOAD(mWrappedLoad); mod.T = value; SB.Controller.ModifyAdvLoad(mWrappedLoad, mod); } }
        }

        [UTIL.Reflection.DialogControl]
        [Category("Applied Loads")]
        [DisplayName("Load Definitions")]
        public string AdvLoadHelp
        {
            get { return "Click for Help"; }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Holds the load being shown; it is set once by the constructor, read by every getter, and
        /// never written by a setter.
        /// </summary>
        LOAD mWrappedLoad;

        private IPoint3D LoadLocation
        {
            get
            {
                // The point stays null for any case that cannot be resolved, which ReadOnlyX and
                // ReadOnlyY display as "?".
                IPoint3D p = null;
                switch (mWrappedLoad.CoordinateSystem)
                {
                    case ShapeLoadCoordinates.GlobalAxes:
                        // Global axes sit at the origin, so the location is (0, 0).
                        p = new Point3D(0, 0);
                        break;
                    // Centroidal and principal axes are both placed at the section centroid; they
                    // differ only in angle, as computed by LoadSystemAngle.
                    case ShapeLoadCoordinates.CentroidalAxes:
                    case ShapeLoadCoordinates.PrincipalAxes:
                        if (SB.Controller.IsProjectOpen)
                        {
                            SimpleProperties props = SB.Controller.Project.SimpleSectionProperties;
                            if (props != null)
                                p = new Point3D(props.CentroidX, props.CentroidY);
                        }
                        break;
                    case ShapeLoadCoordinates.ShearCenter:
                        if (SB.Controller.IsProjectOpen)
                        {
                            FEA.ShapeAnalysis.AdvancedShapeProperties asp = SB.Controller.Project.AdvSectionProperties;
                            if (asp != null)
                                p = new Point3D(asp.ShearCenterX, asp.ShearCenterY);
                        }
                        break;
                    // The point here is the user-entered location from OtherLocationX and
                    // OtherLocationY.
                    case ShapeLoadCoordinates.Other:
                        p = new Point3D(mWrappedLoad.OtherLocationX, mWrappedLoad.OtherLocationY);
                        break;
                    // This branch is reached only for an enum value not handled above; the assert
                    // flags it and the location stays null.
                    default:
                        Debugging.AssertCondition(false, "add a new load coordinate?");
                        break;
                }
                return p;
            }
        }

        private double LoadSystemAngle
        {
            get
            {
                // Unlike LoadLocation, an unresolved case falls back to 0 rather than an unknown
                // marker, so ReadOnlyAngle shows 0 when no project is open.
                double angle = 0;
                switch (mWrappedLoad.CoordinateSystem)
                {
                    case ShapeLoadCoordinates.GlobalAxes:
                    case ShapeLoadCoordinates.CentroidalAxes:
                    case ShapeLoadCoordinates.ShearCenter:
                        angle = 0;
                        break;
                    // Principal axes are the only rotated built-in system; for example, a
                    // principal angle of 30 from the simple section properties is shown directly
                    // as a ReadOnlyAngle of 30.
                    case ShapeLoadCoordinates.PrincipalAxes:
                        if (SB.Controller.IsProjectOpen)
                        {
                            SimpleProperties props = SB.Controller.Project.SimpleSectionProperties;
                            if (props != null)
                                angle = props.PrincipalAngle;
                        }
                        break;
                    case ShapeLoadCoordinates.Other:
                        angle = mWrappedLoad.OtherAngle;
                        break;
                    default:
                        Debugging.AssertCondition(false, "add a new load coordinate?");
                        break;
                }
                return angle;
            }
        }
        #endregion

        #region Public Methods
        public UIAdvancedLoad(LOAD load)
        {
            // The load must not be null, because every getter dereferences mWrappedLoad without a
            // check.
            Debugging.AssertObject(load, "load sent to UIAdvancedLoad");
            mWrappedLoad = load;
        }

        public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
        {
            // Only CoordinateSystem has a custom enum list, taken from LOAD.LoadLocationOptions;
            // any other name asserts and returns null.
            if (propertyName == "CoordinateSystem") return LOAD.LoadLocationOptions;
            Debugging.AssertCondition(false, "EnumConverter failed");
            return null;
        }

        public override bool Visible(string propertyName, string categoryName)
        {
            bool vis = true;
            // The two checks cover disjoint name sets, so exactly one of the Other* group and the
            // ReadOnly* group is visible for a given coordinate system; every other property stays
            // visible.
            if (propertyName == "OtherLocationX" || propertyName == "OtherLocationY" || propertyName == "OtherAngle")
                vis = mWrappedLoad.CoordinateSystem == ShapeLoadCoordinates.Other;
            if (propertyName == "ReadOnlyX" || propertyName == "ReadOnlyY" || propertyName == "ReadOnlyAngle")
                vis = mWrappedLoad.CoordinateSystem != ShapeLoadCoordinates.Other;
            return vis;
        }
        #endregion
    }
}
