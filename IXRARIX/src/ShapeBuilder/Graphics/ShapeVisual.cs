/*
 * Draws one structural section part as a 3D solid: the part's cross-section is meshed and extruded
 * by one unit along Z, and a wire-frame outline can be laid over it. SetTransformation drives the
 * work: a Shape change rebuilds the mesh through SetupCrossSection and a Position change moves
 * both view transforms to the extrusion's end points. The extrusion depth comes from this part's
 * boundary area compared with every shape part in the open project, so the depth of each part
 * depends on the whole model. Colours come from static preference objects that all instances
 * share, and the Preferences getter rewrites them to match the part being drawn.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using SB = IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = IXRARIX.Core.Geometry.Vector3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
	public class ShapeVisual : SBBaseVisual3D
	{
		/// <summary>
		/// The part being drawn; every geometry, colour and label query reads from it.
		/// </summary>
		private IXRARIX.ShapeBuilder.Data.Model.StructuralSectionPart mShape;

		/// <summary>
		/// Per instance, so each new visual rebuilds the shared static preferences once, the first
		/// time its Preferences are read.
		/// </summary>
		private bool mInitialized;

		/// <summary>
		/// Depth in Z of the extruded mesh, and the distance between the two end points from
		/// EndPoints.
		/// </summary>
		public const double EXTRUDED_LENGTH = 1.0;

		/// <summary>
		/// Shared by every non-hole part; Preferences overwrites its brushes with the colour of
		/// whichever part asked last.
		/// </summary>
		private static IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData shapePreferences;

		private static IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData holePreferences;

		/// <summary>
		/// Set only while RefreshGeometry runs, so a Shape change raised during that pass does not
		/// rebuild the cross-section a second time.
		/// </summary>
		private bool refreshing;

		static ShapeVisual()
		{
			shapePreferences = ShapeVisual.ShapePrefs();
			holePreferences = ShapeVisual.HolePrefs();
		}

		/// <summary>
		/// Rebuilds the base statics first and then replaces both preference objects, which drops
		/// any colour written into shapePreferences by Preferences.
		/// </summary>
		public static void UpdateStaticObjects()
		{
			SBBaseVisual3D.UpdateStaticObjects();
			shapePreferences = ShapeVisual.ShapePrefs();
			holePreferences = ShapeVisual.HolePrefs();
		}

		private static IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData ShapePrefs()
		{
			return new IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData(3.0, Brushes.DimGray, new SolidColorBrush(Colors.Gray), 0.8, ShapeVisual.HighlightBrush(), 1.0);
		}

		private static IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData HolePrefs()
		{
			return new IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData(3.0, Brushes.WhiteSmoke, new SolidColorBrush(Colors.WhiteSmoke), 0.8, ShapeVisual.HighlightBrush(), 1.0);
		}

		private static SolidColorBrush HighlightBrush()
		{
			return new SolidColorBrush(IXRARIX.UI.Utilities.ColorUtility.ToMediaColor(SBColors.Highlight.ColorValue));
		}

		public ShapeVisual(IXRARIX.ShapeBuilder.Data.Model.StructuralSectionPart p, IXRARIX.UI.Graphics.GraphicObjectLayer myLayer)
		: base(p, IXRARIX.UI.Graphics.BaseVisual3D.VisualObjectType.MODEL_OBJECT, myLayer)
		{
			this.mShape = p;
			this.lineViewTransform = new IXRARIX.UI.Graphics.VisualTransform(IXRARIX.UI.Graphics.VisualTransform.ETTransformType.PIXEL_XY_TRANSFORM | IXRARIX.UI.Graphics.VisualTransform.ETTransformType.LINE_TRANSFORM | IXRARIX.UI.Graphics.VisualTransform.ETTransformType.SMALL_SELECTION_XY_EXPANDER | IXRARIX.UI.Graphics.VisualTransform.ETTransformType.OFFSET_TRANSFORM);
			this.pictureViewTransform = new IXRARIX.UI.Graphics.VisualTransform(IXRARIX.UI.Graphics.VisualTransform.ETTransformType.OFFSET_TRANSFORM);
		}

		protected override void InitializeClass()
		{
			if (!this.mInitialized)
			{
				this.mInitialized = true;
				ShapeVisual.UpdateStaticObjects();
			}
		}

		/// <summary>
		/// Holes always get the fixed hole colours. Other parts swap the shared normal and line
		/// brush to the part's colour only when it differs, so repeated reads for one part make no
		/// new brush.
		/// </summary>
		protected override IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData Preferences
		{
			get
			{
				this.InitializeClass();
				if (this.mShape != null)
				{
					if (this.mShape.IsAHole)
					{
						return ShapeVisual.holePreferences;
					}
					IXRARIXColor color = this.mShape.Color;
					if (ShapeVisual.shapePreferences.NormalBrush.Color != IXRARIX.UI.Utilities.ColorUtility.ToMediaColor(color))
					{
						ShapeVisual.shapePreferences.NormalBrush = new SolidColorBrush(IXRARIX.UI.Utilities.ColorUtility.ToMediaColor(color));
						ShapeVisual.shapePreferences.LineBrush = ShapeVisual.shapePreferences.NormalBrush;
					}
				}
				return ShapeVisual.shapePreferences;
			}
		}

		/// <summary>
		/// Meshes each geometry part as an outer boundary with its holes, extrudes the areas by
		/// EXTRUDED_LENGTH, puts the result in the picture view, and then redraws the wire frame.
		/// </summary>
		private void SetupCrossSection()
		{
			if (this.pictureViewObject == null)
			{
				this.pictureViewObject = new GeometryModel3D();
			}
			var areas = from part in this.mShape.Geometry
					   select this.ToMeshArea(part);
			this.pictureViewObject.Geometry = CreateMeshGeometry.Create(areas, EXTRUDED_LENGTH);
			this.pictureViewObject.Material = base.Material;
			this.pictureViewObject.Transform = this.pictureViewTransform.Transform;
			this.pictureViewVisuals.Children.Clear();
			this.pictureViewVisuals.Children.Add(this.pictureViewObject);
			this.AddWireFrame();
			base.ClearPixelTransformations();
		}

		/// <summary>
		/// Holes are added with AddTrustWorthyHole, so each hole polygon is passed on as given.
		/// </summary>
		private IXRARIX.Core.Mesher.MeshArea ToMeshArea(IGeometryPart part)
		{
			IXRARIX.Core.Mesher.MeshArea meshArea = new IXRARIX.Core.Mesher.MeshArea(part.Boundary.ReverseIf(false));
			foreach (IPolygon3D current in part.Holes)
			{
				meshArea.AddTrustWorthyHole(current);
			}
			return meshArea;
		}
		
		protected override void RefreshGeometry()
		{
			this.refreshing = true;
			base.RefreshGeometry();
			this.refreshing = false;
		}

		/// <summary>
		/// Flattens every boundary and hole to X/Y points and hands them to the base wire-frame
		/// builder between the same end points the solid uses. The wire frame is cleared first, so
		/// turning the filter off leaves no outline.
		/// </summary>
		private void AddWireFrame()
		{
			this.mWireFrame.Children.Clear();
			if (SBFilter.Filter.ShowWireFrame)
			{
				System.Collections.Generic.List<System.Collections.Generic.List<Point>> outlines = new System.Collections.Generic.List<System.Collections.Generic.List<Point>>();
				foreach (IGeometryPart part in this.mShape.Geometry)
				{
					System.Collections.Generic.List<Point> boundary = new System.Collections.Generic.List<Point>();
					foreach (IPoint3D corner in part.Boundary.CornerPoints)
					{
						boundary.Add(new Point(corner.X, corner.Y));
					}
					outlines.Add(boundary);
					foreach (IPolygon3D holePolygon in part.Holes)
					{
						System.Collections.Generic.List<Point> hole = new System.Collections.Generic.List<Point>();
						foreach (IPoint3D corner in holePolygon.CornerPoints)
						{
							hole.Add(new Point(corner.X, corner.Y));
						}
						outlines.Add(hole);
					}
				}
				Point3D sb;
				Point3D eb;
				this.EndPoints(out sb, out eb);
				// The flag passed next is true when any single outline has more than 20 corners.
				int maxCorners = outlines.Max((System.Collections.Generic.List<Point> p) => p.Count);
				base.AddWireFrame(outlines, sb, eb, Vector3D.GlobalY, maxCorners > 20,8,true);
			}
		}

		/// <summary>
		/// Places the extrusion from z = -depth to z = -depth + 1. With a depth of 1.0 it runs from
		/// -1 to 0; with 1.01 it runs from -1.01 to -0.01.
		/// </summary>
		private void EndPoints(out Point3D p1, out Point3D p2)
		{
			double num = this.ExtrusionDepth();
			p1 = new Point3D(0.0, 0.0, -num);
			p2 = new Point3D(0.0, 0.0, -num + EXTRUDED_LENGTH);
		}

		/// <summary>
		/// The transform is frozen before the base call. An Everything change is handled by calling
		/// this method again for Shape and then for Position.
		/// </summary>
		protected override void SetTransformation(BaseVisual3D.ETGraphicChangeType type = BaseVisual3D.ETGraphicChangeType.Everything)
		{
			this.Transform.Freeze();
			base.SetTransformation(type);
			if (type == BaseVisual3D.ETGraphicChangeType.Everything)
			{
				this.SetTransformation(BaseVisual3D.ETGraphicChangeType.Shape);
				this.SetTransformation(BaseVisual3D.ETGraphicChangeType.Position);
				return;
			}
			switch (type)
			{
			case BaseVisual3D.ETGraphicChangeType.Position:
			{
				Point3D sb;
				Point3D eb;
				this.EndPoints(out sb, out eb);
				this.lineViewTransform.UpdateLineLocation(sb, eb, Vector3D.GlobalY, false, false, 1.0);
				this.pictureViewTransform.UpdateLineLocation(sb, eb, Vector3D.GlobalY, false, false, 1.0);
				return;
			}
			case BaseVisual3D.ETGraphicChangeType.Shape:
				// The mesh is rebuilt here only in Draft quality and outside a refresh; Update
				// rebuilds it in every case.
				if (base.DrawingQuality == UiSettings.Quality.Draft && !this.refreshing)
				{
					this.SetupCrossSection();
				}
				break;
			default:
				return;
			}
		}

		public override void Update()
		{
			this.SetupCrossSection();
			base.Update();
		}

		public override System.Collections.Generic.List<IXRARIX.UI.Graphics.GraphicText> Text
		{
			get
			{
				return new System.Collections.Generic.List<IXRARIX.UI.Graphics.GraphicText>();
			}
		}

		public override string FlyOverText
		{
			get
			{
				return "Part: " + this.mShape.Name + "\nShape = " + this.mShape.ContainedName;
			}
		}

		/// <summary>
		/// Moves the view transforms back to the part's end points before the base selection
		/// update.
		/// </summary>
		public override void UpdateSelection()
		{
			this.SetTransformation(BaseVisual3D.ETGraphicChangeType.Position);
			base.UpdateSelection();
		}

		/// <summary>
		/// Calls DoubleUtility.LinearInterpolateY3 with the smallest part area paired with 1.0, the
		/// largest paired with 1.01, and this part's area. When all parts have equal area it
		/// returns 1.0, so every part ends at z = 0. Max and Min need at least one shape part in
		/// the model.
		/// </summary>
		private double ExtrusionDepth()
		{
			double maxArea = SB.Controller.Project.Model.ShapeParts.Max((StructuralSectionPart p) => ShapeVisual.PartArea(p));
			double minArea = SB.Controller.Project.Model.ShapeParts.Min((StructuralSectionPart p) => ShapeVisual.PartArea(p));
			if (!DoubleUtility.Equals(maxArea, minArea))
			{
				return DoubleUtility.LinearInterpolateY3(minArea, 1.0, maxArea, 1.01, ShapeVisual.PartArea(this.mShape));
			}
			return 1.0;
		}

		/// <summary>
		/// Adds up only the outer boundary areas of the part's geometry; hole areas are not
		/// subtracted.
		/// </summary>
		internal static double PartArea(IStructuralSectionPart part)
		{
			return part.Geometry.Sum((IGeometryPart g) => g.Boundary.Area);
		}
    }
}
