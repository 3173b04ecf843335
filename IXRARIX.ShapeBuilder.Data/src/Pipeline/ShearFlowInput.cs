/*
 * Carries everything ShearFlowThread needs: the load, the named parts, the custom cut locations,
 * the mesh with its per-element info, the base material and the section properties. The
 * constructor asserts each argument is non-null and copies the collections into immutable lists.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Mesher;
using IXRARIX.Data.Materials;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
	public class ShearFlowInput
	{
		public Load Load { get; }
		public ImmutableList<FlatPart> Parts { get; }
		public ShearFlowLocations CustomLocations { get; }
		public Mesh Mesh { get; }
		public ImmutableList<ElementInfo> ElementInfo { get; }
		public Material BaseMaterial { get; }
		public SimpleProperties Properties { get; }

		public ShearFlowInput(
			Load load,
			IEnumerable<FlatPart> parts,
			ShearFlowLocations locations,
			Mesh mesh,
			IReadOnlyList<ElementInfo> elementInfo,
			Material baseMaterial,
			SimpleProperties properties)
		{
			Debugging.AssertObject(load, $"load sent to {nameof(ShearFlowInput)}");
			Debugging.AssertObject(parts, $"parts sent to {nameof(ShearFlowInput)}");
			Debugging.AssertObject(locations, $"locations sent to {nameof(ShearFlowInput)}");
			Debugging.AssertObject(mesh, $"mesh sent to {nameof(ShearFlowInput)}");
			Debugging.AssertObject(elementInfo, $"element info sent to {nameof(ShearFlowInput)}");
			Debugging.AssertObject(baseMaterial, $"baseMaterial sent to {nameof(ShearFlowInput)}");
			Debugging.AssertObject(properties, $"properties sent to {nameof(ShearFlowInput)}");
			Load = load;
			Parts = parts.ToImmutableList();
			CustomLocations = locations;
			Mesh = mesh;
			// ShearFlowThread pairs ElementInfo with Mesh.Elements by index using Zip, so the two
			// must line up. Extra entries on either side are dropped.
			ElementInfo = elementInfo.ToImmutableList();
			BaseMaterial = baseMaterial;
			Properties = properties;
		}
	}
}
