using System;
using System.IO;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Geometry
{
	/// <summary>
	/// A location that can be moved in place.
	/// </summary>
	public class Point3D : IPoint3D
	{
		public Point3D()
		{
		}

		public Point3D(double x, double y, double z = 0.0)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Point3D(IPoint3D point) : this(point.X, point.Y, point.Z)
		{
		}

		public static IPoint3D Origin { get; } = new ImmutablePoint3D(0.0, 0.0, 0.0);

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public static Point3D operator *(Point3D point, double factor)
		{
			return new Point3D(point.X * factor, point.Y * factor, point.Z * factor);
		}

		public void MoveBy(double dx, double dy, double dz)
		{
			X += dx;
			Y += dy;
			Z += dz;
		}

		public void MoveTo(IPoint3D point)
		{
			X = point.X;
			Y = point.Y;
			Z = point.Z;
		}

		/// <summary>
		/// Turns the point by angle (radians, counter-clockwise looking down the axis) about the axis through center.
		/// </summary>
		public void RotateAbout(IPoint3D center, double angle, IVector3D axis)
		{
			double length = Math.Sqrt(axis.Dot(axis));
			double kx = axis.X / length, ky = axis.Y / length, kz = axis.Z / length;
			double vx = X - center.X, vy = Y - center.Y, vz = Z - center.Z;
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			double along = (kx * vx + ky * vy + kz * vz) * (1.0 - cos);
			X = center.X + vx * cos + (ky * vz - kz * vy) * sin + kx * along;
			Y = center.Y + vy * cos + (kz * vx - kx * vz) * sin + ky * along;
			Z = center.Z + vz * cos + (kx * vy - ky * vx) * sin + kz * along;
		}

		#region cylindrical coordinates

		// The cylinder's axis is global X for Cartesian.X, global Y for Cartesian.Y and global Z for the others;
		// theta runs from the next axis in turn (Y, Z, X) towards the one after it.

		public double CylindricalRadius(Cartesian axis)
		{
			var (u, v, _) = Cylindrical(axis);
			return Math.Sqrt(u * u + v * v);
		}

		public double CylindricalTheta(Cartesian axis)
		{
			var (u, v, _) = Cylindrical(axis);
			return Math.Atan2(v, u);
		}

		public void SetCylindrical(Cartesian axis, double radius, double theta, double height)
		{
			double u = radius * Math.Cos(theta);
			double v = radius * Math.Sin(theta);
			switch (axis)
			{
				case Cartesian.X:
					(Y, Z, X) = (u, v, height);
					break;
				case Cartesian.Y:
					(Z, X, Y) = (u, v, height);
					break;
				default:
					(X, Y, Z) = (u, v, height);
					break;
			}
		}

		private (double u, double v, double height) Cylindrical(Cartesian axis)
		{
			switch (axis)
			{
				case Cartesian.X:
					return (Y, Z, X);
				case Cartesian.Y:
					return (Z, X, Y);
				default:
					return (X, Y, Z);
			}
		}

		#endregion

		#region file

		public void Write(BinaryWriter stream)
		{
			stream.Write(X);
			stream.Write(Y);
			stream.Write(Z);
		}

		public void Read(BinaryReader stream)
		{
			X = stream.ReadDouble();
			Y = stream.ReadDouble();
			Z = stream.ReadDouble();
		}

		#endregion
	}
}
