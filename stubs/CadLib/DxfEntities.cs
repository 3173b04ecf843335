// Stand-in for the CadLib DXF/DWG library (namespace WW.Cad): the entities read from a DXF file
// (LINE, ARC, CIRCLE, LWPOLYLINE and POLYLINE with its VERTEX records). Each gives its outline in
// world coordinates, arcs split into straight segments, and its exact world extents. ARC, CIRCLE
// and 2D polylines lie in their object coordinate system (normal from groups 210/220/230, axes by
// the DXF arbitrary axis rule), which Flatten and the extents turn into world coordinates.
using System;
using System.Collections.Generic;
using WW.Cad.IO;

namespace WW.Cad.Model.Entities
{
	public abstract class DxfEntity
	{
		public string Layer { get; internal set; } = "0";

		/// <summary>
		/// Normal of the object coordinate system (groups 210, 220, 230).
		/// </summary>
		public DxfPoint Extrusion { get; private set; } = new DxfPoint(0.0, 0.0, 1.0);

		public abstract bool IsClosed { get; }

		/// <summary>
		/// The outline in world coordinates; every arc (or bulged polyline segment) becomes
		/// arcDivisions straight segments. A closed outline does not repeat its first point.
		/// </summary>
		public abstract IReadOnlyList<DxfPoint> Flatten(int arcDivisions);

		internal abstract void AddExtents(DxfBounds bounds);

		/// <summary>
		/// Takes one group of the entity's record; false when the group is not one this entity
		/// uses.
		/// </summary>
		internal virtual bool ReadGroup(DxfGroup group)
		{
			switch (group.Code)
			{
				case 8:
					Layer = group.Value.Trim();
					return true;
				case 210:
					Extrusion = new DxfPoint(group.ToDouble(), Extrusion.Y, Extrusion.Z);
					return true;
				case 220:
					Extrusion = new DxfPoint(Extrusion.X, group.ToDouble(), Extrusion.Z);
					return true;
				case 230:
					Extrusion = new DxfPoint(Extrusion.X, Extrusion.Y, group.ToDouble());
					return true;
			}
			return false;
		}
	}

	public class DxfLine : DxfEntity
	{
		public DxfPoint Start { get; private set; }

		public DxfPoint End { get; private set; }

		public override bool IsClosed
		{
			get { return false; }
		}

		public override IReadOnlyList<DxfPoint> Flatten(int arcDivisions)
		{
			return new[] { Start, End };
		}

		internal override void AddExtents(DxfBounds bounds)
		{
			bounds.Add(Start);
			bounds.Add(End);
		}

		internal override bool ReadGroup(DxfGroup group)
		{
			switch (group.Code)
			{
				case 10:
					Start = new DxfPoint(group.ToDouble(), Start.Y, Start.Z);
					return true;
				case 20:
					Start = new DxfPoint(Start.X, group.ToDouble(), Start.Z);
					return true;
				case 30:
					Start = new DxfPoint(Start.X, Start.Y, group.ToDouble());
					return true;
				case 11:
					End = new DxfPoint(group.ToDouble(), End.Y, End.Z);
					return true;
				case 21:
					End = new DxfPoint(End.X, group.ToDouble(), End.Z);
					return true;
				case 31:
					End = new DxfPoint(End.X, End.Y, group.ToDouble());
					return true;
			}
			return base.ReadGroup(group);
		}
	}

	/// <summary>
	/// Also the base of DxfArc: a circle is the arc of the whole turn.
	/// </summary>
	public class DxfCircle : DxfEntity
	{
		/// <summary>
		/// In the object coordinate system.
		/// </summary>
		public DxfPoint Center { get; private set; }

		public double Radius { get; private set; }

		public override bool IsClosed
		{
			get { return true; }
		}

		internal virtual ArcPath Path
		{
			get { return new ArcPath(Center.X, Center.Y, Center.Z, Radius, 0.0, 2.0 * Math.PI); }
		}

		public override IReadOnlyList<DxfPoint> Flatten(int arcDivisions)
		{
			// A closed circle needs at least a triangle; it does not repeat its first point.
			int divisions = Math.Max(arcDivisions, IsClosed ? 3 : 1);
			List<DxfPoint> points = new List<DxfPoint>();
			Path.AddPoints(points, new Ocs(Extrusion), divisions, 0, IsClosed ? divisions - 1 : divisions);
			return points;
		}

		internal override void AddExtents(DxfBounds bounds)
		{
			Path.AddExtents(bounds, new Ocs(Extrusion));
		}

		internal override bool ReadGroup(DxfGroup group)
		{
			switch (group.Code)
			{
				case 10:
					Center = new DxfPoint(group.ToDouble(), Center.Y, Center.Z);
					return true;
				case 20:
					Center = new DxfPoint(Center.X, group.ToDouble(), Center.Z);
					return true;
				case 30:
					Center = new DxfPoint(Center.X, Center.Y, group.ToDouble());
					return true;
				case 40:
					Radius = group.ToDouble();
					return true;
			}
			return base.ReadGroup(group);
		}
	}

	public class DxfArc : DxfCircle
	{
		/// <summary>
		/// Degrees, counter-clockwise about the normal from the object X axis.
		/// </summary>
		public double StartAngle { get; private set; }

		public double EndAngle { get; private set; }

		public override bool IsClosed
		{
			get { return false; }
		}

		/// <summary>
		/// The arc runs counter-clockwise from StartAngle to EndAngle; equal angles give the whole
		/// turn.
		/// </summary>
		internal override ArcPath Path
		{
			get
			{
				double sweep = (EndAngle - StartAngle) % 360.0;
				if (sweep <= 0.0)
				{
					sweep += 360.0;
				}
				return new ArcPath(Center.X, Center.Y, Center.Z, Radius, StartAngle * Math.PI / 180.0, sweep * Math.PI / 180.0);
			}
		}

		internal override bool ReadGroup(DxfGroup group)
		{
			switch (group.Code)
			{
				case 50:
					StartAngle = group.ToDouble();
					return true;
				case 51:
					EndAngle = group.ToDouble();
					return true;
			}
			return base.ReadGroup(group);
		}
	}

	/// <summary>
	/// A vertex of a polyline; Bulge is the tangent of a quarter of the included angle of the arc
	/// to the next vertex (positive counter-clockwise, 0 for a straight segment).
	/// </summary>
	public class DxfVertex
	{
		public double X { get; internal set; }

		public double Y { get; internal set; }

		public double Z { get; internal set; }

		public double Bulge { get; internal set; }
	}

	/// <summary>
	/// Both LWPOLYLINE and the older POLYLINE with VERTEX records. A 2D polyline lies in its object
	/// coordinate system at Elevation; a 3D polyline (POLYLINE flag 8) has world vertices and no
	/// bulges.
	/// </summary>
	public class DxfPolyline : DxfEntity
	{
		private readonly List<DxfVertex> mVertices = new List<DxfVertex>();
		private bool mClosed;
		private readonly bool mLightweight;

		internal DxfPolyline(bool lightweight)
		{
			mLightweight = lightweight;
		}

		public IReadOnlyList<DxfVertex> Vertices
		{
			get { return mVertices; }
		}

		public override bool IsClosed
		{
			get { return mClosed; }
		}

		public bool Is3D { get; private set; }

		public double Elevation { get; private set; }

		/// <summary>
		/// Polygon and polyface meshes (POLYLINE flags 16 and 64) are surfaces, not outlines.
		/// </summary>
		internal bool IsMesh { get; private set; }

		private Ocs Frame
		{
			get { return Is3D ? new Ocs(new DxfPoint(0.0, 0.0, 1.0)) : new Ocs(Extrusion); }
		}

		/// <summary>
		/// A closed polyline whose last vertex repeats the first is read without the repeat.
		/// </summary>
		private int Count
		{
			get
			{
				int count = mVertices.Count;
				if (mClosed && count > 1 && mVertices[0].X == mVertices[count - 1].X && mVertices[0].Y == mVertices[count - 1].Y && (!Is3D || mVertices[0].Z == mVertices[count - 1].Z))
				{
					count--;
				}
				return count;
			}
		}

		private DxfPoint VertexPoint(Ocs frame, DxfVertex vertex)
		{
			return frame.ToWorld(vertex.X, vertex.Y, Is3D ? vertex.Z : Elevation);
		}

		public override IReadOnlyList<DxfPoint> Flatten(int arcDivisions)
		{
			Ocs frame = Frame;
			int divisions = Math.Max(arcDivisions, 1);
			List<DxfPoint> points = new List<DxfPoint>();
			for (int i = 0; i < Count; i++)
			{
				points.Add(VertexPoint(frame, mVertices[i]));
				ArcPath? arc = SegmentArc(i);
				if (arc.HasValue)
				{
					arc.Value.AddPoints(points, frame, divisions, 1, divisions - 1);
				}
			}
			return points;
		}

		internal override void AddExtents(DxfBounds bounds)
		{
			Ocs frame = Frame;
			for (int i = 0; i < Count; i++)
			{
				bounds.Add(VertexPoint(frame, mVertices[i]));
				SegmentArc(i)?.AddExtents(bounds, frame);
			}
		}

		/// <summary>
		/// The arc from vertex i to the next one, or null for a straight (or missing) segment.
		/// </summary>
		private ArcPath? SegmentArc(int i)
		{
			int next = i + 1 < Count ? i + 1 : (mClosed ? 0 : -1);
			if (Is3D || next < 0 || next == i || mVertices[i].Bulge == 0.0)
			{
				return null;
			}
			return ArcPath.FromBulge(mVertices[i], mVertices[next], Elevation);
		}

		internal void AddVertex(DxfVertex vertex)
		{
			mVertices.Add(vertex);
		}

		internal override bool ReadGroup(DxfGroup group)
		{
			switch (group.Code)
			{
				case 70:
					int flags = group.ToInt();
					mClosed = (flags & 1) != 0;
					Is3D = !mLightweight && (flags & 8) != 0;
					IsMesh = !mLightweight && (flags & (16 | 64)) != 0;
					return true;
				case 38:
					Elevation = group.ToDouble();
					return true;
			}
			if (mLightweight)
			{
				// Every group 10 starts a new vertex; the 20 and 42 that follow belong to it.
				switch (group.Code)
				{
					case 10:
						mVertices.Add(new DxfVertex { X = group.ToDouble() });
						return true;
					case 20:
						if (mVertices.Count > 0)
						{
							mVertices[mVertices.Count - 1].Y = group.ToDouble();
						}
						return true;
					case 42:
						if (mVertices.Count > 0)
						{
							mVertices[mVertices.Count - 1].Bulge = group.ToDouble();
						}
						return true;
				}
			}
			else if (group.Code == 30)
			{
				// The Z of the POLYLINE's own point is the elevation of a 2D polyline.
				Elevation = group.ToDouble();
				return true;
			}
			return base.ReadGroup(group);
		}
	}

	/// <summary>
	/// The DXF arbitrary axis rule: the object X axis is Wy x N when N is within 1/64 of the world Z
	/// axis, otherwise Wz x N; the object Y axis is N x X.
	/// </summary>
	internal struct Ocs
	{
		private readonly double[] mX;
		private readonly double[] mY;
		private readonly double[] mZ;

		public Ocs(DxfPoint normal)
		{
			double[] n = Unit(new[] { normal.X, normal.Y, normal.Z });
			if (n == null)
			{
				n = new[] { 0.0, 0.0, 1.0 };
			}
			bool nearZ = Math.Abs(n[0]) < 1.0 / 64.0 && Math.Abs(n[1]) < 1.0 / 64.0;
			mX = Unit(Cross(nearZ ? new[] { 0.0, 1.0, 0.0 } : new[] { 0.0, 0.0, 1.0 }, n));
			mY = Unit(Cross(n, mX));
			mZ = n;
		}

		/// <summary>
		/// Component k (0 = X, 1 = Y, 2 = Z) of the world vectors of the object X and Y axes.
		/// </summary>
		public double AxisX(int k)
		{
			return mX[k];
		}

		public double AxisY(int k)
		{
			return mY[k];
		}

		public DxfPoint ToWorld(double x, double y, double z)
		{
			return new DxfPoint(
				x * mX[0] + y * mY[0] + z * mZ[0],
				x * mX[1] + y * mY[1] + z * mZ[1],
				x * mX[2] + y * mY[2] + z * mZ[2]);
		}

		private static double[] Cross(double[] a, double[] b)
		{
			return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
		}

		private static double[] Unit(double[] v)
		{
			double length = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
			return length == 0.0 ? null : new[] { v[0] / length, v[1] / length, v[2] / length };
		}
	}

	/// <summary>
	/// A circular arc in object coordinates: centre, radius, start angle and signed sweep in
	/// radians (positive counter-clockwise), at height Z.
	/// </summary>
	internal struct ArcPath
	{
		private readonly double mCenterX;
		private readonly double mCenterY;
		private readonly double mZ;
		private readonly double mRadius;
		private readonly double mStart;
		private readonly double mSweep;

		public ArcPath(double centerX, double centerY, double z, double radius, double start, double sweep)
		{
			mCenterX = centerX;
			mCenterY = centerY;
			mZ = z;
			mRadius = radius;
			mStart = start;
			mSweep = sweep;
		}

		/// <summary>
		/// The included angle is 4 atan(bulge); the centre lies off the chord's midpoint by
		/// chord / (2 tan(angle / 2)) along the chord's left normal.
		/// </summary>
		public static ArcPath FromBulge(DxfVertex from, DxfVertex to, double z)
		{
			double sweep = 4.0 * Math.Atan(from.Bulge);
			double dx = to.X - from.X;
			double dy = to.Y - from.Y;
			double chord = Math.Sqrt(dx * dx + dy * dy);
			double offset = chord / (2.0 * Math.Tan(sweep / 2.0));
			double centerX = (from.X + to.X) / 2.0 - dy / chord * offset;
			double centerY = (from.Y + to.Y) / 2.0 + dx / chord * offset;
			double radius = Math.Sqrt((from.X - centerX) * (from.X - centerX) + (from.Y - centerY) * (from.Y - centerY));
			return new ArcPath(centerX, centerY, z, radius, Math.Atan2(from.Y - centerY, from.X - centerX), sweep);
		}

		private DxfPoint PointAt(Ocs frame, double angle)
		{
			return frame.ToWorld(mCenterX + mRadius * Math.Cos(angle), mCenterY + mRadius * Math.Sin(angle), mZ);
		}

		/// <summary>
		/// Adds the points first..last of the arc divided into divisions equal steps.
		/// </summary>
		public void AddPoints(List<DxfPoint> points, Ocs frame, int divisions, int first, int last)
		{
			for (int i = first; i <= last; i++)
			{
				points.Add(PointAt(frame, mStart + mSweep * i / divisions));
			}
		}

		/// <summary>
		/// The end points, and for each world axis the two angles where the arc is furthest along
		/// it, when they lie within the sweep.
		/// </summary>
		public void AddExtents(DxfBounds bounds, Ocs frame)
		{
			bounds.Add(PointAt(frame, mStart));
			bounds.Add(PointAt(frame, mStart + mSweep));
			for (int k = 0; k < 3; k++)
			{
				if (frame.AxisX(k) == 0.0 && frame.AxisY(k) == 0.0)
				{
					continue;
				}
				double extreme = Math.Atan2(frame.AxisY(k), frame.AxisX(k));
				foreach (double angle in new[] { extreme, extreme + Math.PI })
				{
					double along = (mSweep >= 0.0 ? angle - mStart : mStart - angle) % (2.0 * Math.PI);
					if (along < 0.0)
					{
						along += 2.0 * Math.PI;
					}
					if (along <= Math.Abs(mSweep))
					{
						bounds.Add(PointAt(frame, angle));
					}
				}
			}
		}
	}
}
