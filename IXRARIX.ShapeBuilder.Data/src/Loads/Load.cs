/*
 * Stores one shape load (an axial force P, shears Va and Vb, moments Ma and Mb and a torque T)
 * together with the coordinate system the load is given in. The public setters call CheckID before
 * storing, while the copy constructor, PrivateProjectAssignment and Read write the fields
 * directly. GetTotalMoments rotates the components into global directions by the angle
 * FindLoadAngle picks, then transfers moments and torque according to where the load acts. The
 * same fields are written to and read from a binary stream in a fixed order, and listed in a
 * report.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using IXRARIX.Data;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Units;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.Loads
{
    public class Load : BaseData, ILoad, IEngineLoadSource
    {
        /// <summary>
        /// Maps display text to ShapeLoadCoordinates values. The keys are the same strings
        /// DisplayShapeLoadCoordinates returns, so keep both in step when adding a coordinate
        /// system.
        /// </summary>
        public static readonly Dictionary<string, Enum> LoadLocationOptions = new Dictionary<string, Enum>()
        {
            {"Centroidal Axes", ShapeLoadCoordinates.CentroidalAxes },
            {"Shear Center", ShapeLoadCoordinates.ShearCenter },
            {"Principal Axes", ShapeLoadCoordinates.PrincipalAxes },
            {"Global Axes", ShapeLoadCoordinates.GlobalAxes },
            {"Other Axes", ShapeLoadCoordinates.Other },
        };
        /// <summary>
        /// A new load has every component and offset at zero and uses centroidal axes, so NotZero
        /// is false until a component is set.
        /// </summary>
        public Load() : base("advanced load")
        { 
            mP = 0;
            mVa = 0;
            mVb = 0;
            mMa = 0;
            mMb = 0;
            mT = 0;
            mCoordinateSystem = ShapeLoadCoordinates.CentroidalAxes;
            mOtherA = 0;
            mOtherB = 0;
            mOtherAngle = 0;
        }

        /// <summary>
        /// Copies the fields directly rather than through the setters, so CheckID is not called for
        /// the copy.
        /// </summary>
        public Load(Load load) : base(load)
        {
            this.mP = load.mP;
            this.mVa = load.mVa;
            this.mVb = load.mVb;
            this.mMa = load.mMa;
            this.mMb = load.mMb;
            this.mT = load.mT;
            this.mCoordinateSystem = load.mCoordinateSystem;
            this.mOtherA = load.mOtherA;
            this.mOtherB = load.mOtherB;
            this.mOtherAngle = load.mOtherAngle;
        }
        #region ILoad
        #region measurements (applied and other locations)

        public double P
        {
            get { return mP; }
            set { CheckID(); mP = value; }
        }

        public double Va
        {
            get { return mVa; }
            set { CheckID(); mVa = value; }
        }

        public double Vb
        {
            get { return mVb; }
            set { CheckID(); mVb = value; }
        }

        public double Ma
        {
            get { return mMa; }
            set { CheckID(); mMa = value; }
        }

        public double Mb
        {
            get { return mMb; }
            set { CheckID(); mMb = value; }
        }

        public double T
        {
            get { return mT; }
            set { CheckID(); mT = value; }
        }

        public ShapeLoadCoordinates CoordinateSystem
        {
            get { return mCoordinateSystem; }
            set { CheckID(); mCoordinateSystem = value; }
        }

        public double OtherLocationX
        {
            get { return mOtherA; }
            set { CheckID(); mOtherA = value; }
        }

        public double OtherLocationY
        {
            get { return mOtherB; }
            set { CheckID(); mOtherB = value; }
        }

        public double OtherAngle
        {
            get { return mOtherAngle; }
            set { CheckID(); mOtherAngle = value; }
        }
        #endregion
        #endregion

        #region base data
        public override string IsValid()
        {
            return null;
        }

        /// <summary>
        /// d must be a Load. After the base assignment every load field is copied from it,
        /// bypassing CheckID as the copy constructor does.
        /// </summary>
        public override void PrivateProjectAssignment(IBaseData d)
        {
            base.PrivateProjectAssignment(d);
            var l = d as Load;
            Core.Utility.Debugging.AssertObject(l, "template wasn't advanced analysis load");
            this.mP = l.mP;
            this.mVa = l.mVa;
            this.mVb = l.mVb;
            this.mMa = l.mMa;
            this.mMb = l.mMb;
            this.mT = l.mT;
            this.mCoordinateSystem = l.mCoordinateSystem;
            this.mOtherA = l.mOtherA;
            this.mOtherB = l.mOtherB;
            this.mOtherAngle = l.mOtherAngle;
        }

        /// <summary>
        /// The coordinate system entry is added first because it is not a double. Then each
        /// browsable double property of ILoad is added, leaving out the Other location and angle
        /// unless the system is Other.
        /// </summary>
        public ReportCategory Report()
        {
            ReportCategory ret = new ReportCategory("Analysis Loads");

            var props = ReflectionUtility.BrowsableProperties(typeof(ILoad));
            var map = ReportCoordSystem(props);
            ret.AddResult(map);
            foreach (var item in props)
            {
                if (item.PropertyType == typeof(double))
                {
                    if (IsVisible(item))
                        ret.AddResult(new DoubleReportResult(item, this, true));
                }
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Only the six force and moment components are tested, each with a tolerance of 0.001
        /// through DoubleUtility.NotZeroWithTolerance; OtherLocationX, OtherLocationY and
        /// OtherAngle do not count.
        /// </summary>
        public bool NotZero()
        {
            return MoreLinq.Enumerate(mP, mVa, mVb, mMa, mMb, mT).Any(f => DoubleUtility.NotZeroWithTolerance(f, 0.001));
        }
        #region report helpers
        bool IsVisible(PropertyInfo prop)
        {
            bool retval = true;
            switch (prop.Name)
            {
                case "OtherLocationX":
                case "OtherLocationY":
                case "OtherAngle":
                    retval = this.mCoordinateSystem == ShapeLoadCoordinates.Other;
                    break;
            }
            return retval;
        }

        ReportResult ReportCoordSystem(IEnumerable<PropertyInfo> props)
        {
            // First throws InvalidOperationException if none of the browsable ILoad properties is
            // named CoordinateSystem.
            var property = props.First(p => p.Name == "CoordinateSystem");
            string name = ReflectionUtility.PropertyDisplayName(property);
            string description = ReflectionUtility.PropertyDescription(property);
            string val = DisplayShapeLoadCoordinates(this.mCoordinateSystem);
            return new ReportResult(name, val, description);
        }

        /// <summary>
        /// The strings returned here match the keys of LoadLocationOptions; a value not handled
        /// below asserts and returns "error".
        /// </summary>
        public static string DisplayShapeLoadCoordinates(ShapeLoadCoordinates coordinateSystem)
        {
            string coord = "error";
            switch (coordinateSystem)
            {
                case ShapeLoadCoordinates.GlobalAxes:
                    coord = "Global Axes";
                    break;
                case ShapeLoadCoordinates.CentroidalAxes:
                    coord = "Centroidal Axes";
                    break;
                case ShapeLoadCoordinates.PrincipalAxes:
                    coord = "Principal Axes";
                    break;
                case ShapeLoadCoordinates.ShearCenter:
                    coord = "Shear Center";
                    break;
                case ShapeLoadCoordinates.Other:
                    coord = "Other Axes";
                    break;
                default:
                    Core.Utility.Debugging.AssertCondition(false, "did you add a new ShapeLoadCoordinates");
                    break;
            }
            return coord;
        }
        #endregion

        #region io
        int FirstVersion { get { return 20130412; } }

        int CurrentVersion { get { return 20130412; } }

        /// <summary>
        /// Layout: version, base data, the six components as doubles, the coordinate system as
        /// Int16, the Other X, Y and angle, then the version again. Read consumes exactly this
        /// order, so the two must change together. ID is checked to be positive first.
        /// </summary>
        public override void Write(BinaryWriter stream)
        {
            Core.Utility.Debugging.CheckCondition(ID > 0);
            stream.Write(CurrentVersion);
            base.Write(stream);

            stream.Write(mP);
            stream.Write(mVa);
            stream.Write(mVb);
            stream.Write(mMa);
            stream.Write(mMb);
            stream.Write(mT);

            stream.Write((Int16)mCoordinateSystem);
            stream.Write(mOtherA);
            stream.Write(mOtherB);
            stream.Write(mOtherAngle);
            stream.Write(CurrentVersion);
        }

        /// <summary>
        /// Reads the layout Write produces. The trailing version is compared with the leading one
        /// that CheckVersion returned.
        /// </summary>
        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int num = Core.Interfaces.ReadFile.CheckVersion(stream, "AdvancedShapeLoad", CurrentVersion);
            base.Read(stream, project);

            mP = stream.ReadDouble();
            mVa = stream.ReadDouble();
            mVb = stream.ReadDouble();
            mMa = stream.ReadDouble();
            mMb = stream.ReadDouble();
            mT = stream.ReadDouble();

            Int16 cs = stream.ReadInt16();
            mCoordinateSystem = (ShapeLoadCoordinates)cs;
            mOtherA = stream.ReadDouble();
            mOtherB = stream.ReadDouble();
            mOtherAngle = stream.ReadDouble();
            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, num);
        }
        #endregion

        /// <summary>
        /// Rotates Va and Vb into global directions by the angle from FindLoadAngle, taken in
        /// radians as Math.Cos and Math.Sin expect. For example, Va = 1 and Vb = 0 at an angle of
        /// pi/2 give globalVx = 0 and globalVy = 1. With global, centroidal or shear center systems
        /// the angle is 0, so the shears pass through unchanged.
        /// </summary>
        public void GlobalShears(double thetaP, out double globalVx, out double globalVy)
        {
            double el = FindLoadAngle(thetaP);
            var cosel = Math.Cos(el);
            var sinel = Math.Sin(el);
            globalVx = this.mVa * cosel - mVb * sinel;
            globalVy = this.mVa * sinel + mVb * cosel;
        }

        /// <summary>
        /// Rotates shears and moments as GlobalShears does, then adjusts them for the coordinate
        /// system, with a = scA, b = scB, c = cA and d = cB. P is returned as given, and the shears
        /// reach the result only through the torque term.
        /// </summary>
        public EngineShapeLoad GetTotalMoments(double scA, double scB, double cA, double cB, double thetaP)
        {
            double a = scA;
            double b = scB;
            double c = cA, d = cB;

            double el = FindLoadAngle(thetaP);
            var cosel = Math.Cos(el);
            var sinel = Math.Sin(el);
            var vxg = this.mVa * cosel - mVb * sinel;
            var vyg = mVa * sinel + mVb * cosel;
            var mxg = this.mMa * cosel - this.mMb * sinel;
            var myg = mMa * sinel + mMb * cosel;
            var tt = mT;
            switch (mCoordinateSystem)
            {
                // Global axes transfer the moments by P times c and d and take the torque from a
                // and b alone; for example, P = 10 and d = 2 lower mxg by 20.
                case ShapeLoadCoordinates.GlobalAxes:
                    mxg = mxg - mP * d;
                    myg = myg + mP * c;
                    tt = mT + vxg * b - vyg * a;
                    break;
                // Centroidal and principal axes leave the moments as rotated and add torque from
                // the shears times the offsets b - d and a - c; the two systems differ only in the
                // rotation angle.
                case ShapeLoadCoordinates.CentroidalAxes:
                    tt = mT + vxg * (b - d) - vyg * (a - c);
                    break;
                case ShapeLoadCoordinates.PrincipalAxes:
                    tt = mT + vxg * (b - d) - vyg * (a - c);
                    break;
                // Shear center loads keep T unchanged and transfer only the moments, by P times (b
                // - d) and (a - c).
                case ShapeLoadCoordinates.ShearCenter:
                    mxg = mxg + mP * (b - d);
                    myg = myg - mP * (a - c);
                    break;
                // Other axes use the stored location. With P = 10, OtherLocationY = 5 and d = 2,
                // mxg grows by 30, and the torque uses the offsets from that location to a and b.
                case ShapeLoadCoordinates.Other:
                    mxg = mxg + mP * (mOtherB - d);
                    myg = myg - mP * (mOtherA - c);
                    tt = mT + vxg * (b - mOtherB) - vyg * (a - mOtherA);
                    break;
                default:
                    Core.Utility.Debugging.AssertCondition(false, "did you add a new shape coordinate system?");
                    break;
            }
            return new EngineShapeLoad(mP, mxg, myg, tt);

        }

        /// <summary>
        /// Principal axes use the caller's thetaP, Other uses the stored OtherAngle, and every
        /// other system gives 0.
        /// </summary>
        private double FindLoadAngle(double thetaP)
        {
            double el = 0;
            if (mCoordinateSystem == ShapeLoadCoordinates.PrincipalAxes)
                el = thetaP;
            else if (mCoordinateSystem == ShapeLoadCoordinates.Other)
                el = this.mOtherAngle;
            return el;
        }

        #region clone support
        /// <summary>
        /// Copies the load and shifts only the Other location; for example, OtherLocationX 2 with
        /// dx 3 becomes 5. The shift goes through the setters, so CheckID runs on the copy. The
        /// shift changes results only when the system is Other.
        /// </summary>
        public IEngineLoadSource Clone(double dx, double dy)
        {
            Load ret = new Load(this);
            ret.OtherLocationX = OtherLocationX + dx;
            ret.OtherLocationY = OtherLocationY + dy;
            return ret;
        }
        #endregion

        double mP;
        double mVa;
        double mVb;
        double mMa;
        double mMb;
        double mT;
        ShapeLoadCoordinates mCoordinateSystem;
        double mOtherA;
        double mOtherB;
        double mOtherAngle;
    }
}
