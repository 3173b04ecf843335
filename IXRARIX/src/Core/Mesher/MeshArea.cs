using System.Collections.Generic;
using System.Linq;

using IXRARIX.Core.Engineering;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Mesher
{
	/// <summary>
	/// A region for the mesher and the section calculator, with the element size and options the
	/// mesher uses for it.
	/// </summary>
	public class MeshArea : IMeshArea
	{
		private readonly List<IPolygon3D> mHoles = new List<IPolygon3D>();
		private readonly List<ISubMeshArea> mEmbeds = new List<ISubMeshArea>();

		public MeshArea(int ownerID, string name, IPolygon3D boundary, IMeshMaterial material, double thickness)
		{
			Debugging.AssertObject(boundary, nameof(boundary) + " sent to " + nameof(MeshArea));
			OwnerID = ownerID;
			Name = name;
			Boundary = new Polygon3D(boundary);
			Material = material;
			Thickness = thickness;
		}

		/// <summary>
		/// An area of no particular material, owner or name.
		/// </summary>
		public MeshArea(IPolygon3D boundary) : this(0, string.Empty, boundary, null, 1.0)
		{
		}

		public int OwnerID { get; }

		public string Name { get; }

		public IPolygon3D Boundary { get; }

		public IReadOnlyList<IPolygon3D> Holes => mHoles;

		public IReadOnlyList<ISubMeshArea> EmbeddedAreas => mEmbeds;

		public IMeshMaterial Material { get; }

		public double Thickness { get; }

		/// <summary>
		/// Largest element area the mesher may make here; 0 leaves it to the mesher.
		/// </summary>
		public double MeshElementMaximumArea { get; set; }

		public MesherOptions Options { get; private set; } = MesherOptions.Default;

		public void SetOptions(MesherOptions options)
		{
			Debugging.AssertObject(options, nameof(options) + " sent to " + nameof(SetOptions));
			Options = options;
		}

		public static MeshArea FromIMeshArea(IMeshArea area)
		{
			Debugging.AssertObject(area, nameof(area) + " sent to " + nameof(FromIMeshArea));
			var copy = new MeshArea(area.OwnerID, area.Name, area.Boundary, area.Material, area.Thickness);
			copy.mHoles.AddRange(area.Holes.Select(h => new Polygon3D(h)));
			copy.mEmbeds.AddRange(area.EmbeddedAreas);
			if (area is MeshArea meshArea)
			{
				copy.MeshElementMaximumArea = meshArea.MeshElementMaximumArea;
				copy.Options = meshArea.Options;
			}
			return copy;
		}

		public IMeshArea Clone()
		{
			return FromIMeshArea(this);
		}

		/// <summary>
		/// Adds the hole, clockwise, when it lies inside the boundary and clear of the other holes
		/// and embedded areas; returns whether it was added.
		/// </summary>
		public bool AddHole(IPolygon3D hole)
		{
			if (hole == null || !Polygon3DClipper.Default.IsPolygonContained(Boundary, hole, false) || OverlapsEmbedOrHole(hole))
			{
				return false;
			}
			AddTrustWorthyHole(hole);
			return true;
		}

		/// <summary>
		/// Adds the hole, clockwise, without checking where it lies.
		/// </summary>
		public void AddTrustWorthyHole(IPolygon3D hole)
		{
			Debugging.AssertObject(hole, nameof(hole) + " sent to " + nameof(AddTrustWorthyHole));
			mHoles.Add(new Polygon3D(hole.ReverseIf(!hole.HasClockwiseOrdering)));
		}

		/// <summary>
		/// Adds an embedded area; with mustBeInside it has to lie inside the boundary, and with
		/// mustBeClear it may not overlap a hole or another embedded area. Returns whether it was
		/// added.
		/// </summary>
		public bool AddEmbed(SubMeshArea embed, bool mustBeInside, bool mustBeClear)
		{
			Debugging.AssertObject(embed, nameof(embed) + " sent to " + nameof(AddEmbed));
			if (mustBeInside && !Polygon3DClipper.Default.IsPolygonContained(Boundary, embed.Boundary, true))
			{
				return false;
			}
			if (mustBeClear && OverlapsEmbedOrHole(embed.Boundary))
			{
				return false;
			}
			mEmbeds.Add(embed);
			return true;
		}

		public void RemoveEmbed(ISubMeshArea embed)
		{
			mEmbeds.Remove(embed);
		}

		public bool OverlapsEmbedOrHole(IPolygon3D polygon)
		{
			return mHoles.Any(h => Polygon3DClipper.Default.HaveIntersection(h, polygon))
				|| mEmbeds.Any(e => Polygon3DClipper.Default.HaveIntersection(e.Boundary, polygon));
		}
	}
}
