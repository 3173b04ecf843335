using System;
using System.Collections.Generic;
using System.Linq;

using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// Meshes flat areas lying in a global plane into one conforming quadrilateral mesh: no
	/// element crosses a boundary, a hole or an embedded area, and touching areas share nodes.
	/// </summary>
	public class Mesher3D
	{
		private readonly List<MeshArea> mAreas;
		private readonly double mTolerance;

		public Mesher3D(IEnumerable<MeshArea> areas, double tolerance, Cartesian plane)
		{
			Debugging.AssertObject(areas, nameof(areas) + " sent to " + nameof(Mesher3D));
			Debugging.AssertCondition(plane == Cartesian.XY, "the mesher works in the XY plane");
			mAreas = areas.ToList();
			mTolerance = tolerance;
		}

		public EventTaskProgress ProgressReporter { get; set; }

		/// <summary>
		/// Returns false, with a null mesh, when the areas cannot be meshed.
		/// </summary>
		public bool MeshIt(Action checkCancel, out Mesh mesh)
		{
			mesh = null;
			if (mAreas.Count == 0)
			{
				return false;
			}
			if (ProgressReporter != null)
			{
				ProgressReporter.ProgressMessage = "Meshing";
				ProgressReporter.Cycle = true;
			}

			double net = mAreas.Sum(a => a.Boundary.Area - a.Holes.Sum(h => h.Area));
			var sizes = mAreas.Where(a => a.MeshElementMaximumArea > 0.0).Select(a => a.MeshElementMaximumArea).ToList();
			double maxArea = sizes.Count > 0 ? sizes.Min() : net / 25.0;
			var regions = mAreas.Select(a =>
			{
				var region = new PlanarRegion
				{
					Outline = Loop(a.Boundary),
					SegmentSpacing = a.Options.SegmentConstraintSpacing,
				};
				region.Holes.AddRange(a.Holes.Select(Loop));
				region.Embedded.AddRange(a.EmbeddedAreas.Select(e => Loop(e.Boundary)));
				return region;
			});

			var mesher = new PlanarMesher(regions, maxArea, mAreas.Min(a => a.Options.MinimumAngle), checkCancel);
			if (!mesher.Run(mTolerance))
			{
				return false;
			}
			mesh = new Mesh();
			for (int i = 0; i < mesher.NodeX.Length; i++)
			{
				mesh.AddNode(mesher.NodeX[i], mesher.NodeY[i], 0.0);
			}
			foreach (int[] q in mesher.Quads)
			{
				mesh.AddElement(q[0], q[1], q[2], q[3]);
			}
			return true;
		}

		private static double[][] Loop(IPolygon3D polygon)
		{
			return new[] { polygon.CornerPoints.Select(p => p.X).ToArray(), polygon.CornerPoints.Select(p => p.Y).ToArray() };
		}
	}
}
