/*
 * Gives the ShapeBuilder's 3D visuals shared behaviour on top of BaseVisual3D: filter-based
 * visibility, snap points for section parts, load-arrow counts, brushes chosen by drawing quality,
 * and material assignment. Static colours and a shared adorner sphere are set up when the first
 * instance is constructed, and again whenever UpdateStaticObjects is called. Visibility, filtering
 * and the active view are read from the ShapeBuilder's global filter and graphics objects rather
 * than kept per instance.
 */
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.UI.Filters;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VisualObjectType = IXRARIX.UI.Graphics.BaseVisual3D.VisualObjectType;


namespace IXRARIX.ShapeBuilder.Graphics
{
    public abstract class SBBaseVisual3D : BaseVisual3D
    {
        #region Defaults

        /// <summary>
        /// Set by UpdateStaticObjects, so the constructor triggers the static setup only for the
        /// first visual.
        /// </summary>
        private static bool HaveSetStatic;

        /// <summary>
        /// Respond to preference changes by forcing update of static objects
        /// </summary>
        private static void OnPreferencesChange(object sender, EventArgs args)
        {
            // Re-runs the whole static setup so colours and the adorner follow the changed
            // preferences.
            UpdateStaticObjects();
        }

        /// <summary>
        /// Update static objects
        /// </summary>
        public static void UpdateStaticObjects()
        {
            HaveSetStatic = true;

            selectedMaterialColor = ColorUtility.ToMediaColor(IXRARIXColor.MediumVioletRed);
            highlightedColor = System.Windows.Media.Colors.Teal;
            adornerColor = System.Windows.Media.Colors.Red;

            // The base update runs after the three colours are assigned and before the adorner is
            // built, so the adorner assigned below is the one left in place.
            BaseVisual3D.UpdateStaticObjects();

            // A sphere mesh centred at the origin; its geometry, material and model are all frozen
            // so the one shared instance can be reused by every visual.
            var sphereMesh = new Ab3d.Meshes.SphereMesh3D(new Point3D(0, 0, 0), 5, 5);
            BaseVisual3D.InvisibleAdorner = new System.Windows.Media.Media3D.GeometryModel3D();
            BaseVisual3D.InvisibleAdorner.Geometry = (MeshGeometry3D)sphereMesh.Geometry;
            BaseVisual3D.InvisibleAdorner.Geometry.Freeze();
            var mat = new DiffuseMaterial(new SolidColorBrush(System.Windows.Media.Colors.Red){Opacity=1});
            mat.Freeze();
            BaseVisual3D.InvisibleAdorner.Material = mat;
            BaseVisual3D.InvisibleAdorner.Freeze();
        }
        #endregion
        #region Constructors

        public SBBaseVisual3D(BaseData o, VisualObjectType type, GraphicObjectLayer layer)
            : base(o, type, layer)
        {
            // Sets up the static objects the first time any visual is constructed.
            if (!HaveSetStatic)
            {
                UpdateStaticObjects();
            }
        }

        #endregion

        public override GraphicMode ActiveViewType => BaseGraphics.ActiveViewType;

        protected override Point GetTextCanvasPoint(Point3D pt)
        {
            return MainWindow.AppWindow.TabbedWindowFrame.GraphicController.GetTextCanvasPoint(pt);
        }

        public override bool FilterVisible
        {
            get { return SBFilter.Filter.Visible((dataObject)); }
        }

        public override IXRARIX.UI.Filters.GraphicQuality ModelDrawingQuality
        {
            get { return IXRARIX.UI.Filters.GraphicQuality.PICTURE_VIEW; }
        }

        public override void UpdateSnapPoints()
        {
            // Transparent drawing qualities get no snap points.
            if (DrawingQuality == GraphicObjectLayer.DrawingQualityType.TRANSPARENT_LINE_VIEW_QUALITY ||
                DrawingQuality == GraphicObjectLayer.DrawingQualityType.TRANSPARENT_PICTURE_VIEW_QUALITY) return;

            if (HaveSnapPoints)
                CreateSnapPoints(null, 0.0);
        }

        protected override bool HaveSnapPoints
        {
            // Only structural section parts provide snap points.
            get { return (dataObject is StructuralSectionPart); }
        }

        /// <summary>
        /// True only when the filter accepts the data object, its layer is shown, and it is a model
        /// or result object; any other object type is never reported visible.
        /// </summary>
        public override bool CurrentlyVisible => FilterVisible && IsLayerVisible(myLayer) &&
            (ObjectType == VisualObjectType.MODEL_OBJECT || ObjectType == VisualObjectType.RESULT_OBJECT);

        public override bool DrawLoadsAway => true;

        protected override double DisplacementAmplificationFactor => 0;

        public override int loadArrowCount(double loadLength, double loadArrowLength)
        {
            int ac = maximumLoadArrowCount;
            // Keeps the maximum count unless that would space arrows closer than one arrow length,
            // then fits as many as the length allows, rounded, never below 3. E.g. length 10,
            // arrow 2, max 20: 10/20 = 0.5 < 2, so ac = (int)(5 + 0.5) = 5; length 1 gives 1,
            // raised to 3.
            if (loadLength / ac < loadArrowLength)
                ac = (int)(loadLength / loadArrowLength + 0.5);

            return Math.Max(3, ac);
        }

        public override IBaseFilter Filter
        {
            get { return SBFilter.Filter; }
        }

        protected override Brush DrawingBrush
        {
            get
            {
                // Line view draws with the preference line brush; every other quality uses the
                // normal brush.
                return DrawingQuality == GraphicObjectLayer.DrawingQualityType.LINE_VIEW_QUALITY
                       ? Preferences.LineBrush
                       : Preferences.NormalBrush;
            }
        }

        protected override void AssignMaterial(Model3D m3)
        {
            // Walks groups recursively so every leaf geometry is considered.
            if (m3 is Model3DGroup)
            {
                Model3DGroup g = m3 as Model3DGroup;
                foreach (Model3D m2 in g.Children)
                    AssignMaterial(m2);
            }
            else if (m3 is GeometryModel3D)
            {
                GeometryModel3D gm = m3 as GeometryModel3D;
                // Only unfrozen models whose material is null or frozen, and not already
                // myMaterial, are changed; frozen models keep their materials, and an unfrozen
                // material is left in place.
                if (gm.Material == null || gm.Material.IsFrozen)
                {
                    if (!gm.IsFrozen && gm.Material != myMaterial)
                    {
                        if (gm.Material is DiffuseMaterial dm)
                        {
                            // A geometry-drawing brush is cloned rather than replaced so its
                            // pattern is kept and only its fill takes myMaterial's solid brush; if
                            // that brush is not solid, the clone keeps the old fill.
                            if (dm.Brush is System.Windows.Media.DrawingBrush db)
                            {
                                if (db.Drawing is GeometryDrawing geomDrawing)
                                {
                                    System.Windows.Media.DrawingBrush newDrawingBrush = db.Clone();
                                    GeometryDrawing newDrawing = geomDrawing.Clone();
                                    SolidColorBrush mscb = myMaterial.Brush as SolidColorBrush;
                                    if (mscb != null)
                                        newDrawing.Brush = mscb;
                                    
                                    newDrawingBrush.Drawing = newDrawing;

                                    gm.Material = new DiffuseMaterial(newDrawingBrush);
                                    gm.Material.Freeze();
                                    // Returning skips the plain replacement by myMaterial below.
                                    return;
                                }
                            }
                        }

                        // Any other material, or none, is replaced outright by the visual's own
                        // material.
                        gm.Material = myMaterial;
                    }

                }
            }
        }
    }
}
