// Stand-in for the Ab3d.PowerToys 3D toolkit: visuals, mesh and model factories. Text becomes a
// flat quad painted with the text's outline, and a sphere mesh is a real latitude/longitude mesh, so
// WPF draws both. Lines would be screen-space lines of the toolkit's own renderer, which the
// stand-in does not have: line models and line visuals keep their data and draw nothing.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Ab3d.Common;
using Ab3d.Common.Models;

namespace Ab3d.Common
{
	/// <summary>
	/// Which point of the text its Position is.
	/// </summary>
	public enum PositionTypes
	{
		Center
	}
}

namespace Ab3d.Common.Models
{
	public enum LineCap
	{
		Flat,
		Arrow
	}
}

namespace Ab3d.Meshes
{
	public class SphereMesh3D
	{
		/// <summary>
		/// segments divisions around the sphere and segments / 2 (at least 2) from pole to pole.
		/// </summary>
		public SphereMesh3D(Point3D center, double radius, int segments)
		{
			int around = Math.Max(segments, 3);
			int rings = Math.Max(segments / 2, 2);
			MeshGeometry3D mesh = new MeshGeometry3D();
			for (int ring = 0; ring <= rings; ring++)
			{
				double polar = Math.PI * ring / rings;
				for (int i = 0; i <= around; i++)
				{
					double azimuth = 2.0 * Math.PI * i / around;
					Vector3D normal = new Vector3D(Math.Sin(polar) * Math.Cos(azimuth), Math.Cos(polar), Math.Sin(polar) * Math.Sin(azimuth));
					mesh.Positions.Add(center + normal * radius);
					mesh.Normals.Add(normal);
				}
			}
			for (int ring = 0; ring < rings; ring++)
			{
				for (int i = 0; i < around; i++)
				{
					int a = ring * (around + 1) + i;
					int b = a + around + 1;
					mesh.TriangleIndices.Add(a);
					mesh.TriangleIndices.Add(a + 1);
					mesh.TriangleIndices.Add(b);
					mesh.TriangleIndices.Add(a + 1);
					mesh.TriangleIndices.Add(b + 1);
					mesh.TriangleIndices.Add(b);
				}
			}
			Geometry = mesh;
		}

		public MeshGeometry3D Geometry { get; }
	}
}

namespace Ab3d.Models
{
	public static class Line3DFactory
	{
		/// <summary>
		/// A line model with an empty mesh: the stand-in draws no screen-space lines.
		/// </summary>
		public static GeometryModel3D CreateLine3D(Point3D startPosition, Point3D endPosition, double lineThickness, Color lineColor, LineCap startLineCap, LineCap endLineCap, Visual3D parentVisual)
		{
			return new GeometryModel3D(new MeshGeometry3D(), new DiffuseMaterial(new SolidColorBrush(lineColor)));
		}

		public static GeometryModel3D CreateLineArc3D(Point3D center, Vector3D normal, double radius, Vector3D zeroAngleDirection, double startAngle, double endAngle, int segments, double lineThickness, Color lineColor, LineCap startLineCap, LineCap endLineCap, Visual3D parentVisual)
		{
			return new GeometryModel3D(new MeshGeometry3D(), new DiffuseMaterial(new SolidColorBrush(lineColor)));
		}
	}

	public static class Text3DFactory
	{
		/// <summary>
		/// The text, fontSize high, centred on center and reading along textDirection.
		/// </summary>
		public static Model3D CreateCenteredText3D(Point3D center, Vector3D textDirection, Vector3D upDirection, string text, Color textColor, double fontSize, double lineThickness, Visual3D parentVisual)
		{
			return TextModel(center, textDirection, upDirection, text, new SolidColorBrush(textColor), fontSize, new FontFamily("Arial"));
		}

		/// <summary>
		/// A quad painted with the outline of the text, both faces.
		/// </summary>
		internal static GeometryModel3D TextModel(Point3D center, Vector3D textDirection, Vector3D upDirection, string text, Brush foreground, double fontSize, FontFamily fontFamily)
		{
			FormattedText formatted = new FormattedText(text ?? "", CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
				new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 100.0, foreground, 1.0);
			Geometry outline = formatted.BuildGeometry(new Point(0.0, 0.0));
			DrawingBrush brush = new DrawingBrush(new GeometryDrawing(foreground, null, outline))
			{
				Viewbox = new Rect(0.0, 0.0, Math.Max(formatted.WidthIncludingTrailingWhitespace, 1.0), formatted.Height),
				ViewboxUnits = BrushMappingMode.Absolute,
				Stretch = Stretch.Fill
			};
			textDirection.Normalize();
			upDirection.Normalize();
			Vector3D across = textDirection * (fontSize * brush.Viewbox.Width / brush.Viewbox.Height / 2.0);
			Vector3D up = upDirection * (fontSize / 2.0);
			MeshGeometry3D mesh = new MeshGeometry3D
			{
				Positions = new Point3DCollection { center - across + up, center - across - up, center + across - up, center + across + up },
				TextureCoordinates = new PointCollection { new Point(0.0, 0.0), new Point(0.0, 1.0), new Point(1.0, 1.0), new Point(1.0, 0.0) },
				TriangleIndices = new Int32Collection { 0, 1, 2, 0, 2, 3 }
			};
			DiffuseMaterial material = new DiffuseMaterial(brush);
			return new GeometryModel3D(mesh, material) { BackMaterial = material };
		}
	}
}

namespace Ab3d.Utilities
{
	public class LinesUpdater
	{
		private LinesUpdater()
		{
		}

		public static LinesUpdater Instance { get; } = new LinesUpdater();

		/// <summary>
		/// The stand-in's lines have no screen-space geometry to bring up to date.
		/// </summary>
		public void Refresh(bool forceUpdate)
		{
		}
	}
}

namespace Ab3d.Visuals
{
	/// <summary>
	/// A text visual whose content is the text quad (see Text3DFactory), rebuilt when a property
	/// changes.
	/// </summary>
	public class TextBlockVisual3D : ModelVisual3D
	{
		private Point3D mPosition;
		private Vector3D mTextDirection = new Vector3D(1.0, 0.0, 0.0);
		private Vector3D mUpDirection = new Vector3D(0.0, 1.0, 0.0);
		private string mText = "";
		private Brush mForeground = Brushes.Black;
		private double mFontSize = 1.0;
		private FontFamily mFontFamily = new FontFamily("Arial");

		public TextBlockVisual3D()
		{
			Rebuild();
		}

		public Point3D Position
		{
			get { return mPosition; }
			set { mPosition = value; Rebuild(); }
		}

		public Vector3D TextDirection
		{
			get { return mTextDirection; }
			set { mTextDirection = value; Rebuild(); }
		}

		public Vector3D UpDirection
		{
			get { return mUpDirection; }
			set { mUpDirection = value; Rebuild(); }
		}

		public string Text
		{
			get { return mText; }
			set { mText = value; Rebuild(); }
		}

		public Brush Foreground
		{
			get { return mForeground; }
			set { mForeground = value; Rebuild(); }
		}

		public double FontSize
		{
			get { return mFontSize; }
			set { mFontSize = value; Rebuild(); }
		}

		public FontFamily FontFamily
		{
			get { return mFontFamily; }
			set { mFontFamily = value; Rebuild(); }
		}

		/// <summary>
		/// One line of text is always centred; these are kept only.
		/// </summary>
		public TextAlignment TextAlignment { get; set; }

		public HorizontalAlignment TextHorizontalAlignment { get; set; }

		public PositionTypes PositionType { get; set; }

		private void Rebuild()
		{
			Content = Ab3d.Models.Text3DFactory.TextModel(mPosition, mTextDirection, mUpDirection, mText, mForeground, mFontSize, mFontFamily);
		}
	}

	/// <summary>
	/// Line segments between each pair of Positions; kept, not drawn (no screen-space lines).
	/// </summary>
	public class MultiLineVisual3D : ModelVisual3D
	{
		public Point3DCollection Positions { get; set; }

		public Color LineColor { get; set; }

		public double LineThickness { get; set; }
	}

	public class PlaneVisual3D : ModelVisual3D
	{
	}

	public class CircleVisual3D : ModelVisual3D
	{
	}

	public class InstancedMeshGeometryVisual3D : ModelVisual3D
	{
	}
}
