using IXRARIX.Core.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Data.Shapes.Parametric
{
	/// <summary>
	/// The catalogue of parametric shapes: the name shown for each, the tree category it is listed
	/// under and a new shape with default dimensions (inches).
	/// </summary>
	public static class ParametricShapeManager
	{
		public const string SIMPLE = "Simple Parametric";
		public const string ROLLED = "Rolled Parametric";
		public const string BENT = "Bent Parametric";

		private static readonly List<(string Name, string Category, Type Type, Func<BaseParametricShape> Make)> smShapes =
			new List<(string, string, Type, Func<BaseParametricShape>)>();

		static ParametricShapeManager()
		{
			Add<RectangleShape>("Rectangle", SIMPLE);
			Add<CircleShape>("Circle", SIMPLE);
			Add<PipeShape>("Pipe", SIMPLE);
			Add<RectangularTubeShape>("Rectangular Tube", SIMPLE);
			Add<IShape>("I-Shape", SIMPLE);
			Add<ChannelShape>("Channel", SIMPLE);
			Add<TeeShape>("Tee", SIMPLE);
			Add<TaperedTeeShape>("Tapered Tee", SIMPLE);
			Add<AngleShape>("Angle", SIMPLE);
			Add<DoubleAngleShape>("Double Angle", SIMPLE);
			Add<ZeeShape>("Zee", SIMPLE);
			Add<HatShape>("Hat", SIMPLE);
			Add<SpandrelShape>("Spandrel", SIMPLE);
			Add<RightTriangleShape>("Right Triangle", SIMPLE);
			Add<IsoscelesTriangleShape>("Isosceles Triangle", SIMPLE);
			Add<TrapezoidShape>("Trapezoid", SIMPLE);
			Add<RegularPolygonShape>("Regular Polygon", SIMPLE);
			Add<QuarterCircleShape>("Quarter Circle", SIMPLE);
			Add<FilletShape>("Fillet", SIMPLE);
			Add<PipeSectionShape>("Pipe Section", SIMPLE);
			Add<RolledIShape>("Rolled I-Shape", ROLLED);
			Add<RolledChannelShape>("Rolled Channel", ROLLED);
			Add<RolledTeeShape>("Rolled Tee", ROLLED);
			Add<RolledAngleShape>("Rolled Angle", ROLLED);
			Add<RolledDoubleAngleShape>("Rolled Double Angle", ROLLED);
			Add<RolledZeeShape>("Rolled Zee", ROLLED);
			Add<RolledTubeShape>("Rolled Tube", ROLLED);
			Add<RolledRectangleShape>("Rolled Rectangle", ROLLED);
			Add<BentAngleShape>("Bent Angle", BENT);
			Add<BentAngleLipsShape>("Bent Angle with Lips", BENT);
			Add<BentChannelShape>("Bent Channel", BENT);
			Add<BentChannelLipsShape>("Bent Channel with Lips", BENT);
			Add<BentZeeShape>("Bent Zee", BENT);
			Add<BentZeeLipsShape>("Bent Zee with Lips", BENT);
			Add<BentHatShape>("Bent Hat", BENT);
			Add<BentEaveStrutShape>("Bent Eave Strut", BENT);
		}

		private static void Add<T>(string name, string category) where T : BaseParametricShape, new()
		{
			smShapes.Add((name, category, typeof(T), () => new T()));
		}

		public static IEnumerable<string> DisplayNames(string category)
		{
			return smShapes.Where(s => s.Category == category).Select(s => s.Name).ToList();
		}

		/// <summary>
		/// The shown name of a shape type; a type outside the catalogue keeps its class name.
		/// </summary>
		public static string DisplayName(Type shapeType)
		{
			return smShapes.Where(s => s.Type == shapeType).Select(s => s.Name).FirstOrDefault() ?? shapeType.Name;
		}

		/// <summary>
		/// A new shape with default dimensions, or null for a name outside the catalogue.
		/// </summary>
		public static BaseParametricShape NewParametricShape(string displayName)
		{
			return smShapes.Where(s => s.Name == displayName).Select(s => s.Make()).FirstOrDefault();
		}

		public static string Image(string displayName, bool small)
		{
			var type = smShapes.Where(s => s.Name == displayName).Select(s => s.Type).FirstOrDefault();
			return type == null ? null : ShapeImage.Image(type, small);
		}

		internal static BaseParametricShape NewFromTypeName(string typeName)
		{
			return smShapes.Where(s => s.Type.Name == typeName).Select(s => s.Make()).FirstOrDefault();
		}
	}

	/// <summary>
	/// Picture keys of the three parametric tree categories.
	/// </summary>
	public sealed class Parametric_Simple { }

	public sealed class Parametric_Rolled { }

	public sealed class Parametric_Bent { }

	/// <summary>
	/// Picture and heading key shown when no parametric part is selected.
	/// </summary>
	public sealed class FlatPlate { }
}
