/*
 * Shows one of the project's section targets (shear centre, centre of gravity or plastic neutral
 * axis) as a small coloured sphere at the target's location, with a short label and a fly-over
 * text. Its kind is found once, in the constructor, by comparing the target with the project's
 * three target objects, and that kind sets its colour, its names and which filter switch shows it.
 * The sphere mesh and fallback preferences are static, and a preferences-changed event rebuilds
 * them. When the centroid and PNA are close and both are shown, each of their labels reads "CG &
 * PNA".
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data;
using SB = IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
	public class TargetVisual : SBBaseVisual3D
	{
		/// <summary>
		/// Stays 0 until UpdateStaticObjects runs; a visual built before that gets zero-size
		/// preferences, and Preferences then hands back the transparent static ones.
		/// </summary>
		public static int sphereRadius;

		private DimensionTarget mProjectPoint;

		public static IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData preferences;

		/// <summary>
		/// One frozen sphere mesh shared by every target visual.
		/// </summary>
		private static Geometry3D mSphere;

		private string mName;

		private string mLongName;

		private IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData mPreferences;

		private TargetVisual.TargetType mType;

		static TargetVisual()
		{
			BaseGraphics.PreferencesChangedEvent += new System.EventHandler(OnPreferencesChange);
		}

		private static void OnPreferencesChange(object sender, System.EventArgs args)
		{
			UpdateStaticObjects();
		}

		/// <summary>
		/// Builds a sphere of radius 5 at the origin and freezes it so all instances can share it.
		/// The fallback preferences are fully transparent.
		/// </summary>
		public static void UpdateStaticObjects()
		{
			TargetVisual.sphereRadius = 5;
			var sphere = new Ab3d.Meshes.SphereMesh3D(new Point3D(0, 0, 0), TargetVisual.sphereRadius, 5);
			TargetVisual.mSphere = sphere.Geometry;
			TargetVisual.mSphere.Freeze();
			TargetVisual.preferences = new IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData(1.0, new SolidColorBrush(Colors.Transparent), new SolidColorBrush(Colors.Transparent));
		}

		/// <summary>
		/// The line view and picture view share one visual collection and one transform, so placing
		/// the transform in SetTransformation moves both. A target that matches none of the
		/// project's three targets stays Undefined, transparent and unnamed.
		/// </summary>
		public TargetVisual(DimensionTarget v, IXRARIX.UI.Graphics.GraphicObjectLayer myLayer)
		: base(v, IXRARIX.UI.Graphics.BaseVisual3D.VisualObjectType.RESULT_OBJECT, myLayer)
		{
			this.mName = "";
			this.mLongName = "";
			this.mProjectPoint = v;
			this.lineViewTransform = new IXRARIX.UI.Graphics.VisualTransform(IXRARIX.UI.Graphics.VisualTransform.ETTransformType.PIXEL_ALL_TRANFORM | IXRARIX.UI.Graphics.VisualTransform.ETTransformType.LINE_TRANSFORM | IXRARIX.UI.Graphics.VisualTransform.ETTransformType.SELECTION_ALL_EXPANDER | IXRARIX.UI.Graphics.VisualTransform.ETTransformType.OFFSET_TRANSFORM);
			this.pictureViewTransform = this.lineViewTransform;
			this.pictureViewLines = new GeometryModel3D();
			this.pictureViewLines.Geometry = TargetVisual.mSphere;
			this.pictureViewLines.Material = base.Material;
			this.pictureViewVisuals.Children.Add(this.pictureViewLines);
			this.lineViewVisuals = this.pictureViewVisuals;
			this.pictureViewVisuals.Transform = this.lineViewTransform.Transform;
			Color black = Colors.Transparent;
			this.mType = TargetVisual.TargetType.Undefined;
			if (SB.Controller.Project.ShearCenterTarget == v)
			{
				black = ColorUtility.ToMediaColor(SBColors.ShearCenter.ColorValue);
				this.mName = "SC";
				this.mLongName = "Shear Center";
				this.mType = TargetVisual.TargetType.ShearCenter;
			}
			else if (SB.Controller.Project.CentroidTarget == v)
			{
				black = ColorUtility.ToMediaColor(SBColors.Centroid.ColorValue);
				this.mName = "CG";
				this.mLongName = "Center of Gravity";
				this.mType = TargetVisual.TargetType.CenterOfGravity;
			}
			else if (SB.Controller.Project.PNATarget == v)
			{
				black = ColorUtility.ToMediaColor(SBColors.PNA.ColorValue);
				this.mName = "PNA";
				this.mLongName = "Plastic Neutral Axis";
				this.mType = TargetVisual.TargetType.PlasticNeutralAxis;
			}
			// Pixel size is taken from sphereRadius as it stands now, so it is 0 if the statics
			// have not been built yet.
			this.mPreferences = new IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData(TargetVisual.sphereRadius, new SolidColorBrush(black), new SolidColorBrush(black));
		}

		public override bool CanHaveFlyBy
		{
			get
			{
				return true;
			}
		}

		protected override void InitializeClass()
		{
			if (TargetVisual.mSphere == null)
			{
				TargetVisual.UpdateStaticObjects();
			}
		}

		public DimensionTarget Vertex
		{
			get
			{
				return this.mProjectPoint;
			}
		}

		protected override IXRARIX.UI.Graphics.BaseVisual3D.PreferenceData Preferences
		{
			get
			{
				if (TargetVisual.mSphere == null)
				{
					TargetVisual.UpdateStaticObjects();
				}
				// A zero pixel size means this visual was made before the sphere size was set; the
				// shared transparent preferences are used instead.
				if (this.mPreferences.PixelSize == 0.0)
				{
					return TargetVisual.preferences;
				}
				return this.mPreferences;
			}
		}

		protected override void SetTransformation(BaseVisual3D.ETGraphicChangeType type = BaseVisual3D.ETGraphicChangeType.Everything)
		{
			base.SetTransformation(type);
			if (type == BaseVisual3D.ETGraphicChangeType.Position || type == BaseVisual3D.ETGraphicChangeType.Everything)
			{
				// Z of 0.01 puts the sphere just above the section plane.
				this.CurrentTransform.UpdatePosition(this.mProjectPoint.CurrentLocation.X, this.mProjectPoint.CurrentLocation.Y, .01);
			}
		}

		public override bool FilterVisible
		{
			get
			{
				// Undefined targets are never shown.
				switch (this.mType)
				{
				case TargetVisual.TargetType.CenterOfGravity:
					return SBFilter.Filter.ShowCentroid;
				case TargetVisual.TargetType.ShearCenter:
					return SBFilter.Filter.ShowShearCenter;
				case TargetVisual.TargetType.PlasticNeutralAxis:
					return SBFilter.Filter.ShowPNA;
				default:
					return false;
				}
			}
		}

		/// <summary>
		/// True only for the CG or PNA visual, when both are switched on in the filter and the two
		/// points lie close together.
		/// </summary>
		private bool ShowTogether
		{
			get
			{
				var showTogether = false;
				IPoint3D ac = SB.Controller.Project.Centroid();
				if (ac != null)
				{
					var flag = false;
					Point3D centroid = new Point3D(ac.X, ac.Y, 0);
					Point3D pna = default;
					var simpleProperties = SB.Controller.Project.SimpleSectionProperties;
					if (simpleProperties != null)
					{
						if (simpleProperties.Xpna.HasValue)
						{
							if (simpleProperties.Ypna.HasValue)
							{
								flag = true;
								pna = new Point3D(simpleProperties.Xpna.Value, simpleProperties.Ypna.Value, 0);
							}
						}
					}
					// With no PNA coordinates the distance stays 100, well past the limit, so the
					// labels stay apart.
					var distance = 100.0;
					if (flag)
					{
						// This is the squared distance, so the 0.08 limit means the points lie
						// less than about 0.28 apart.
						distance = (centroid.X - pna.X) * (centroid.X - pna.X) + (centroid.Y - pna.Y) * (centroid.Y - pna.Y);
					}
					if (distance < 0.08 && (SBFilter.Filter.ShowCentroid || SBFilter.Filter.ShowPNA) && (SBFilter.Filter.ShowCentroid && SBFilter.Filter.ShowPNA))
					{
						showTogether = true;
					}
				}
				return showTogether && (this.mType == TargetVisual.TargetType.CenterOfGravity || this.mType == TargetVisual.TargetType.PlasticNeutralAxis);
			}
		}

		public override System.Collections.Generic.List<IXRARIX.UI.Graphics.GraphicText> Text
		{
			get
			{
				System.Collections.Generic.List<IXRARIX.UI.Graphics.GraphicText> list = new System.Collections.Generic.List<IXRARIX.UI.Graphics.GraphicText>();
				// No label is made when the target has no location or has no name, as for an
				// Undefined target.
				if (this.mProjectPoint.CurrentLocation != null && this.mName.Length > 0)
				{
					IXRARIX.UI.Graphics.GraphicText graphicText = new IXRARIX.UI.Graphics.GraphicText();
					graphicText.Location3D = this.mProjectPoint.CurrentLocation.ToMediaPoint3D();
					graphicText.Paragraph = new string[1];
					graphicText.Paragraph[0] = this.mName;
					if (this.ShowTogether)
					{
						graphicText.Paragraph[0] = "CG & PNA";
					}
					list.Add(graphicText);
				}
				return list;
			}
		}

		public override string FlyOverText
		{
			get
			{
				if (this.mLongName.Length > 0)
				{
					string text = this.mLongName + "\n";
					if (this.ShowTogether)
					{
						text = "CG & PNA\n";
					}
					// X is shown with its unit and Y without one, both in the large length unit.
					text = text + " X: " + IXRARIX.Core.Units.Unit.show(IXRARIX.Core.Units.ETUnit.LENGTH_LARGE_UNIT, this.Vertex.CurrentLocation.X, IXRARIX.Core.Units.ETUnitFormat.NICE_UNIT, -1, IXRARIX.Core.Units.ETShowUnit.SHOW_UNIT) + "\n";
					text = text + " Y: " + IXRARIX.Core.Units.Unit.show(IXRARIX.Core.Units.ETUnit.LENGTH_LARGE_UNIT, this.Vertex.CurrentLocation.Y, IXRARIX.Core.Units.ETUnitFormat.NICE_UNIT, -1, IXRARIX.Core.Units.ETShowUnit.NO_UNIT);
					return text;
				}
				return "";
			}
		}

		private enum TargetType
		{
			CenterOfGravity,
			ShearCenter,
			PlasticNeutralAxis,
			Undefined
		}
	}
}
