/*
 * Bundles the structural shapes, their flattened mesh areas, the flat parts and the base material
 * as input to a pipeline step. The constructor asserts each argument is non-null and snapshots the
 * sequences into immutable lists, so later changes to the callers' collections do not reach it.
 */
using IXRARIX.Core.Mesher;
using System.Collections.Generic;
using System.Collections.Immutable;
using IXRARIX.Data.Materials;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	public class SimpleInput
	{
		public ImmutableList<StructuralSectionPart> Shapes { get; }
		public ImmutableList<IMeshArea> Flat { get; }
		public ImmutableList<FlatPart> FlatParts { get; }
		public Material BaseMaterial { get; }

		public SimpleInput(
			IEnumerable<StructuralSectionPart> shapes,
			IEnumerable<IMeshArea> flat,
			IEnumerable<FlatPart> parts,
			Material baseMaterial)
		{
			Debugging.AssertObject(shapes, $"shapes sent to {nameof(SimpleInput)}");
			Debugging.AssertObject(flat, $"flat sent to {nameof(SimpleInput)}");
			Debugging.AssertObject(parts, $"parts sent to {nameof(SimpleInput)}");
			Debugging.AssertObject(baseMaterial, $"base material sent to {nameof(SimpleInput)}");
			Shapes = shapes.ToImmutableList();
			Flat = flat.ToImmutableList();
			FlatParts = parts.ToImmutableList();
			BaseMaterial = baseMaterial;
		}
	}
}
