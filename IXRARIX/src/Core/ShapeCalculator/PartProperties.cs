using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.ShapeCalculator
{
	/// <summary>
	/// The section properties of one part, computed against the whole section's base material.
	/// </summary>
	public class PartProperties
	{
		public PartProperties(string name, IMeshMaterial material, SimpleProperties properties)
		{
			Debugging.AssertObject(properties, nameof(properties) + " sent to " + nameof(PartProperties));
			Name = name;
			Material = material;
			Properties = properties;
		}

		public string Name { get; }

		public IMeshMaterial Material { get; }

		public SimpleProperties Properties { get; }
	}
}
