using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Core.Geometry;
using IXRARIX.Data;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Properties.Shape;
using System.IO;

namespace IXRARIX.ShapeBuilder.Data.Loads
{
	/// <summary>
	/// A class to hold the loads to be analyzed on a shape
	/// </summary>
	public class Load 
		: BaseData, ILoad, IEngineLoadSource
	{
		private double mP;
		private double mVa;
		private double mVb;
		private double mMa;
		private double mMb;
		private double mT;
		private ShapeLoadCoordinates mCoordinateSystem;
		private double mOtherA;
		private double mOtherB;
		private double mOtherAngle;
		
		public static readonly Dictionary<string, System.Enum> LoadLocationOptions = new Dictionary<string, System.Enum>()
		{
			{ "Centroidal Axes", ShapeLoadCoordinates.CentroidalAxes },
			{ "Shear Center", ShapeLoadCoordinates.ShearCenter },
			{ "Principal Axes", ShapeLoadCoordinates.PrincipalAxes },
			{ "Global Axes", ShapeLoadCoordinates.GlobalAxes },
			{ "Other Axes", ShapeLoadCoordinates.Other }
		};

		/// <summary>
		///  Default Constructor for Load class
		/// </summary>
		public Load()
			: base("advanced load")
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
		/// a copy constructor
		/// </summary>
		/// <param name="load">a load to copy</param>
		public Load(Load load)
			: base(load)
		{
			mP = load.mP;
			mVa = load.mVa;
			mVb = load.mVb;
			mMa = load.mMa;
			mMb = load.mMb;
			mT = load.mT;
			mCoordinateSystem = load.mCoordinateSystem;
			mOtherA = load.mOtherA;
			mOtherB = load.mOtherB;
			mOtherAngle = load.mOtherAngle;
		}

		/// <summary>
		/// Applied Axial Load in Shape-Based Units (usually pounds)
		/// </summary>
		public double P
		{
			get { return mP; }
			set 
			{
				CheckID();
				mP = value; 
			}
		}

		/// <summary>
		/// Applied Shear force in Shape-Based Units (usually pounds)
		/// </summary>
		public double Va
		{
			get { return mVa; }
			set 
			{
				CheckID();
				mVa = value; 
			}
		}

		/// <summary>
		/// Applied Shear force in Shape-Based Units (usually pounds)
		/// </summary>
		public double Vb
		{
			get { return mVb; }
			set 
			{
				CheckID();
				mVb = value; 
			}
		}

		/// <summary>
		/// Applied Moment force in Shape-Based Units (usually pounds)
		/// </summary>
		public double Ma
		{
			get { return mMa; }
			set 
			{
				CheckID();
				mMa = value; 
			}
		}

		/// <summary>
		/// Applied Moment force in Shape-Based Units (usually pounds)
		/// </summary>
		public double Mb
		{
			get { return mMb; }
			set 
			{
				CheckID();	
				mMb = value; 
			}
		}

		/// <summary>
		/// Applied Torsion Moment force in Shape-Based Units (usually pounds)
		/// </summary>
		public double T
		{
			get { return mT; }
			set 
			{
				CheckID();
				mT = value; 
			}
		}

		/// <summary>
		/// Which coordinate system is the load applied in?
		/// </summary>
		public ShapeLoadCoordinates CoordinateSystem
		{
			get { return mCoordinateSystem; }
			set 
			{
				CheckID();
				mCoordinateSystem = value; 
			}
		}
		
		/// <summary>
		/// location of the load in the A axis if you have an other location (in shape units)
		/// </summary>
		public double OtherLocationX
		{
			get { return mOtherA; }
			set 
			{
				CheckID();
				mOtherA = value; 
			}
		}

		/// <summary>
		/// location of the load in the B axis if you have an other location (in shape units)
		/// </summary>
		public double OtherLocationY
		{
			get { return mOtherB; }
			set 
			{
				CheckID();	
				mOtherB = value; 
			}
		}

		/// <summary>
		/// angle between principal and other axes
		/// </summary>
		public double OtherAngle
		{
			get { return mOtherAngle; }
			set 
			{
				CheckID();	
				mOtherAngle = value; 
			}
		}

		#region overrides
		
		public override string IsValid()
		{
			string strRetVal = null;
			return strRetVal;
		}
		
		/// <summary>
		/// needed for book assignment
		/// </summary>
		public override void PrivateProjectAssignment(IBaseData d)
		{
			base.PrivateProjectAssignment(d);

			//http://msdn.microsoft.com/en-us/library/53b8022e.aspx
			var advLoad = d as Load;
			// The template must be another Load; other data types fail the assertion.
			Debugging.AssertObject(advLoad, "template wasn't advanced analysis load");
			mP = advLoad.mP;
			mVa = advLoad.mVa;
			mVb = advLoad.mVb;
			mMa = advLoad.mMa;
			mMb = advLoad.mMb;
			mT = advLoad.mT;
			mCoordinateSystem = advLoad.mCoordinateSystem;
			mOtherA = advLoad.mOtherA;
			mOtherB = advLoad.mOtherB;
			mOtherAngle = advLoad.mOtherAngle;
		}
		#endregion
		
		#region reporting
		
		/// <summary>
		/// this function sets up the full report for reports of templates in all cases
		/// </summary>
		public ReportCategory Report()
		{
			var report = new ReportCategory("Analysis Loads");
			var props = ReflectionUtility.BrowsableProperties(typeof(Load));
			var coords = ReportCoordSystem(props);
			report.AddResult(coords);
			foreach(PropertyInfo prop in props)
			{
				if(prop.PropertyType == typeof(double) && IsVisible(prop))
				{
					report.AddResult(new DoubleReportResult(prop,this, true) );
				}
			}
			return report;
		}

		/// <summary>
		/// Reports whether any force or moment component exceeds 0.001 in size; the coordinate
		/// settings are ignored.
		/// </summary>
		public bool NotZero()
		{
			var items = new[] { mP, mVa, mVb, mMa, mMb, mT };
			return items.Any(f => f.NotZeroWithTolerance(0.001));
		}

		#region helpers
		/// <summary>
		/// The other-axes location and angle are reported only when the load uses other axes.
		/// </summary>
		private bool IsVisible(PropertyInfo prop)
		{
			bool isVisible = true;
			switch (prop.Name)
			{
				case "OtherLocationX":
				case "OtherLocationY":
				case "OtherAngle":
					isVisible = mCoordinateSystem == ShapeLoadCoordinates.Other;
					break;
			}
			return isVisible;
		}
		
		private ReportResult ReportCoordSystem(IEnumerable<PropertyInfo> props)
		{
			// First throws if CoordinateSystem is not among the browsable properties.
			var prop = props.First(p => p.Name == "CoordinateSystem");
			var displayName = ReflectionUtility.PropertyDisplayName(prop);
			var desc = ReflectionUtility.PropertyDescription(prop);
			var coordinates = DisplayShapeLoadCoordinates(mCoordinateSystem);
			return new ReportResult(displayName, coordinates, desc);
		}

		public static string DisplayShapeLoadCoordinates(ShapeLoadCoordinates coordinateSystem)
		{
			var retStr = "error";
			switch (coordinateSystem)
			{
				case ShapeLoadCoordinates.GlobalAxes:
					retStr = "Global Axes";
					break;
				case ShapeLoadCoordinates.CentroidalAxes:
					retStr = "Centroidal Axes";
					break;
				case ShapeLoadCoordinates.PrincipalAxes:
					retStr = "Principal Axes";
					break;
				case ShapeLoadCoordinates.ShearCenter:
					retStr = "Shear Center";
					break;
				case ShapeLoadCoordinates.Other:
					retStr = "Other Axes";
					break;
				default:
					Debugging.AssertCondition(false, "did you add a new ShapeLoadCoordinates");
					break;
			}
			return retStr;
		}
		#endregion

		#endregion
	
		#region read/write
		private int FirstVersion
		{
			get { return 20130412; }
		}
		private int CurrentVersion
		{
			get { return 20130412; }
		}
		/// <summary>
		/// Field order and the short enum width must match Read exactly; the trailing version lets
		/// Read confirm it consumed the whole record.
		/// </summary>
		public override void Write(System.IO.BinaryWriter stream)
		{
			// Only loads that have an ID assigned are written.
			Debugging.CheckCondition(ID > 0);
			stream.Write(CurrentVersion);
			base.Write(stream);
			stream.Write(mP);
			stream.Write(mVa);
			stream.Write(mVb);
			stream.Write(mMa);
			stream.Write(mMb);
			stream.Write(mT);
			// The enum is stored as a 16-bit value, so its members must fit in a short.
			stream.Write((short)mCoordinateSystem);
			stream.Write(mOtherA);
			stream.Write(mOtherB);
			stream.Write(mOtherAngle);
			stream.Write(CurrentVersion);
		}

		public override void Read(System.IO.BinaryReader stream, Core.Interfaces.IReadReference project)
		{
			var fileVer = Core.Interfaces.ReadFile.CheckVersion(stream, "AdvancedShapeLoad", CurrentVersion);
			base.Read(stream, project);
			mP = stream.ReadDouble();
			mVa = stream.ReadDouble();
			mVb = stream.ReadDouble();
			mMa = stream.ReadDouble();
			mMb = stream.ReadDouble();
			mT = stream.ReadDouble();
			var type = stream.ReadInt16();
			mCoordinateSystem = (ShapeLoadCoordinates)type;
			mOtherA = stream.ReadDouble();
			mOtherB = stream.ReadDouble();
			mOtherAngle = stream.ReadDouble();
			Core.Interfaces.ReadFile.DoubleCheckVersion(stream, fileVer);
		}
		
		#endregion

		#region IEngineLoadSource Members
		/// <summary>
		/// Calculates the X and Y shears in a rotated coordinate system.
		/// 
		/// </summary>
		/// <param name="thetaP"> The angle to rotate the shears. </param>
		/// <param name="globalVx">A reference to the Global Vx variable.</param>
		/// <param name="globalVy">A reference to the Global Vy variable.</param>
		public void GlobalShears(double thetaP, out double  globalVx, out double globalVy)
		{
			// For example, with an angle of 90 degrees, Va = 10 and Vb = 0 give a global Vx of 0
			// and Vy of 10.
			double loadedAngle = FindLoadAngle(thetaP);
			double cosP = Math.Cos(loadedAngle);
			double sinP = Math.Sin(loadedAngle);
			// The rotation is applied only for principal or other axes; every other system uses a
			// zero angle, so Va and Vb pass through unchanged as Vx and Vy.
			globalVx = mVa*cosP - mVb*sinP;
			globalVy = mVa*sinP + mVb*cosP;
		}

		/// <summary>
		/// Arguments are the shear centre (scA, scB) and the centroid (cA, cB), both in shape
		/// units, plus the principal angle used only when loads are given in principal axes.
		/// </summary>
		public EngineShapeLoad GetTotalMoments(double scA, double scB, double cA, double cB, double thetaP)
		{
			double a = scA;
			double b = scB;
			double p = cA;
			double q = cB;
			double loadedAngle = FindLoadAngle(thetaP);
			double cosP = Math.Cos(loadedAngle);
			double sinP = Math.Sin(loadedAngle);
			double vx = mVa * cosP - mVb * sinP;
			double vy = mVa * sinP + mVb * cosP;
			// Moments are rotated by the same angle as the shears, so Ma and Mb end up about
			// global X and Y.
			double mx = mMa * cosP - mMb * sinP;
			double my = mMa * sinP + mMb * cosP;
			double mz = mT;
			switch (mCoordinateSystem)
			{
				// Global axes put the load at the origin, so the axial load P offsets moment by
				// the centroid position and the shears twist about the shear centre measured from
				// the origin.
				case ShapeLoadCoordinates.GlobalAxes:
					mx = mx - mP * q;
					my = my + mP * p;
					mz += (vx * b - vy * a);
					break;
				// Centroidal and principal loads act at the centroid, so only the shear offset
				// from centroid to shear centre adds torsion; P adds no moment there.
				case ShapeLoadCoordinates.CentroidalAxes:
					mz += vx*(b - q) - vy*(a - p);
					break;
				case ShapeLoadCoordinates.PrincipalAxes:
					mz += vx * (b - q) - vy * (a - p);
					break;
				// At the shear centre the shears add no torsion, but P is eccentric from the
				// centroid by the shear centre offset.
				case ShapeLoadCoordinates.ShearCenter:
					mx = mx + mP*(b - q);
					my = my - mP*(a - p);
					break;
				// Here P is eccentric from the centroid and the shears from the shear centre, both
				// measured to the user's other point.
				case ShapeLoadCoordinates.Other:
					mx = mx + mP * (mOtherB - q);
					my = my - mP * (mOtherA - p);
					mz = mz + vx * (b - mOtherB) - vy * (a - mOtherA);
					break;
				default:
					Debugging.AssertCondition(false, "did you add a new shape coordinate system?");
					break;
			}
			return new EngineShapeLoad(mP, mx, my, mz);
		}

		/// <summary>
		/// Returns radians as Math.Cos expects; thetaP must be in radians when the system is
		/// principal axes.
		/// </summary>
		private double FindLoadAngle(double thetaP)
		{
			double loadedAngle = 0.0;
			if (mCoordinateSystem == ShapeLoadCoordinates.PrincipalAxes)
			{
				loadedAngle = thetaP;
			}
			else if (mCoordinateSystem == ShapeLoadCoordinates.Other)
			{
				loadedAngle = mOtherAngle;
			}
			return loadedAngle;
		}

		/// <summary>
		/// Only the other-axes point moves, since every other system is tied to section geometry;
		/// the shifted point matters only when the system is Other.
		/// </summary>
		public IEngineLoadSource Clone(double dx, double dy)
		{
			var newLoad = new Load(this);
			newLoad.OtherLocationX += dx;
			newLoad.OtherLocationY += dy;
			return newLoad;
		}
		#endregion

	}
}
