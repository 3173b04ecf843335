using System;
using System.IO;

using IXRARIX.Core.Interfaces;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// How the mesher shapes its elements. Immutable; two options with the same values are equal.
	/// </summary>
	public class MesherOptions : IEquatable<MesherOptions>
	{
		private const int CurrentVersion = 20180123;

		public static MesherOptions Default { get; } = new MesherOptions(20.0, 0.0);

		/// <param name="minimumAngle">Smallest triangle angle in degrees the mesher aims for before
		/// splitting a triangle into quadrilaterals.</param>
		/// <param name="segmentConstraintSpacing">Longest piece a boundary side is cut into; 0 for
		/// no limit beyond the element size.</param>
		public MesherOptions(double minimumAngle, double segmentConstraintSpacing)
		{
			MinimumAngle = minimumAngle;
			SegmentConstraintSpacing = segmentConstraintSpacing;
		}

		public MesherOptions(BinaryReader stream)
		{
			int version = stream.CheckVersion("MesherOptions", CurrentVersion);
			MinimumAngle = stream.ReadDouble();
			SegmentConstraintSpacing = stream.ReadDouble();
			stream.DoubleCheckVersion(version);
		}

		public double MinimumAngle { get; }

		public double SegmentConstraintSpacing { get; }

		public MesherOptions WithSegmentConstraintSpacing(double spacing)
		{
			return new MesherOptions(MinimumAngle, spacing);
		}

		/// <summary>
		/// Null when the options can be used, otherwise what is wrong.
		/// </summary>
		public string IsValid()
		{
			if (!(MinimumAngle >= 0.0 && MinimumAngle <= 30.0))
			{
				return "The minimum angle must be between 0 and 30 degrees.";
			}
			if (!(SegmentConstraintSpacing >= 0.0) || double.IsInfinity(SegmentConstraintSpacing))
			{
				return "The segment spacing must be zero or positive.";
			}
			return null;
		}

		public void Write(BinaryWriter stream)
		{
			stream.Write(CurrentVersion);
			stream.Write(MinimumAngle);
			stream.Write(SegmentConstraintSpacing);
			stream.Write(CurrentVersion);
		}

		public bool Equals(MesherOptions other)
		{
			return other is not null && MinimumAngle == other.MinimumAngle && SegmentConstraintSpacing == other.SegmentConstraintSpacing;
		}

		public override bool Equals(object obj) => Equals(obj as MesherOptions);

		public override int GetHashCode() => HashCode.Combine(MinimumAngle, SegmentConstraintSpacing);

		public static bool operator ==(MesherOptions a, MesherOptions b) => a is null ? b is null : a.Equals(b);

		public static bool operator !=(MesherOptions a, MesherOptions b) => !(a == b);
	}
}
