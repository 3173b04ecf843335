/*
 * Writes a parametric shape to a binary stream as a version number, its class name, a count and
 * that many doubles, and reads that same layout back, so Write and Read must keep one field order.
 */
using IXRARIX.Core.Utility;
using System.IO;

namespace IXRARIX.Data.Shapes.Parametric
{
	/// <summary>
	/// Stores a parametric shape as its class name and its dimensions.
	/// </summary>
	public static class ParametricShapeFactory
	{
		private const int CURRENT_VERSION = 1;

		public static void Write(BinaryWriter stream, BaseParametricShape shape)
		{
			Debugging.AssertObject(shape, "shape sent to ParametricShapeFactory.Write");
			stream.Write(CURRENT_VERSION);
			stream.Write(shape.GetType().Name);
			stream.Write(shape.Dimensions.Count);
			foreach (double value in shape.Dimensions)
				stream.Write(value);
		}

		public static BaseParametricShape Read(BinaryReader stream)
		{
			int version = stream.ReadInt32();
			// Equal or older versions are read; only a larger number is rejected.
			if (version > CURRENT_VERSION)
				throw new IXRARIXException("Parametric shape stored by a newer version (" + version + ").");
			string typeName = stream.ReadString();
			var values = new double[stream.ReadInt32()];
			for (int i = 0; i < values.Length; i++)
				values[i] = stream.ReadDouble();
			// The shape is made by class name with default dimensions, and then the values read
			// from the stream replace them.
			var shape = ParametricShapeManager.NewFromTypeName(typeName);
			if (shape == null)
				throw new IXRARIXException("Unknown parametric shape " + typeName + ".");
			shape.SetDimensions(values);
			return shape;
		}
	}
}
