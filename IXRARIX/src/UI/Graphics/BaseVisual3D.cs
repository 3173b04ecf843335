using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data;
using IXRARIX.UI.Filters;
using Vector3D = IXRARIX.Core.Geometry.Vector3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// The drawing of one data object in its layer. A subclass fills pictureViewVisuals (filled drawing) and
    /// lineViewVisuals (line drawing) in RefreshGeometry and places them through the two transforms;
    /// Update shows the drawing fitting the filter's quality, coloured by selection and highlight.
    /// </summary>
    public abstract class BaseVisual3D : ModelVisual3D, IVisual
    {
        #region Nested types

        public enum VisualObjectType
        {
            MODEL_OBJECT,
            RESULT_OBJECT
        }

        public enum ETGraphicChangeType
        {
            Everything,
            Shape,
            Position
        }

        /// <summary>
        /// Size and brushes of a kind of visual.
        /// </summary>
        public class PreferenceData
        {
            public PreferenceData(double pixelSize, SolidColorBrush normalBrush, SolidColorBrush lineBrush)
                : this(pixelSize, normalBrush, lineBrush, 1.0, new SolidColorBrush(smHighlightedColor), 1.0)
            {
            }

            public PreferenceData(double pixelSize, SolidColorBrush normalBrush, SolidColorBrush lineBrush, double opacity, SolidColorBrush highlightBrush, double highlightOpacity)
            {
                PixelSize = pixelSize;
                NormalBrush = normalBrush;
                LineBrush = lineBrush;
                Opacity = opacity;
                HighlightBrush = highlightBrush;
                HighlightOpacity = highlightOpacity;
            }

            public double PixelSize { get; set; }

            public SolidColorBrush NormalBrush { get; set; }

            public SolidColorBrush LineBrush { get; set; }

            public double Opacity { get; set; }

            public SolidColorBrush HighlightBrush { get; set; }

            public double HighlightOpacity { get; set; }
        }

        /// <summary>
        /// A small marker at a point of a visual that the mouse snaps to.
        /// </summary>
        public class SnapPoint : ModelVisual3D
        {
            public SnapPoint(Point3D point, double size)
            {
                Point = point;
                var mesh = Line(new Point3D(0, 0, -size / 2), new Point3D(0, 0, size / 2), size, 4, false, false);
                Content = new GeometryModel3D(mesh, new DiffuseMaterial(new SolidColorBrush(smAdornerColor)))
                {
                    Transform = new TranslateTransform3D(point.X, point.Y, point.Z)
                };
            }

            public Point3D Point { get; }

            public double X => Point.X;

            public double Y => Point.Y;

            public double Z => Point.Z;
        }

        #endregion
        #region Statics

        private static readonly List<BaseVisual3D> smAllVisuals = new List<BaseVisual3D>();
        private static Color smSelectedColor = Colors.MediumVioletRed;
        private static Color smHighlightedColor = Colors.Teal;
        private static Color smAdornerColor = Colors.Red;
        private static BaseVisual3D smHighlighted;

        protected static Color selectedMaterialColor { get { return smSelectedColor; } set { smSelectedColor = value; } }

        protected static Color highlightedColor { get { return smHighlightedColor; } set { smHighlightedColor = value; } }

        protected static Color adornerColor { get { return smAdornerColor; } set { smAdornerColor = value; } }

        /// <summary>
        /// The shared marker model of snap points no filter shows.
        /// </summary>
        public static GeometryModel3D InvisibleAdorner { get; set; }

        /// <summary>
        /// The visual under the mouse; setting it redraws the old and the new one.
        /// </summary>
        public static BaseVisual3D HighlightedVisual
        {
            get { return smHighlighted; }
            set
            {
                var old = smHighlighted;
                smHighlighted = value;
                old?.SetMaterial(false);
                smHighlighted?.SetMaterial(true);
            }
        }

        /// <summary>
        /// Takes every visual out of its layer.
        /// </summary>
        public static void ClearAllVisuals()
        {
            foreach (var visual in smAllVisuals.ToList())
                visual.Remove();
            smHighlighted = null;
        }

        /// <summary>
        /// Rebuilds what the visuals share after a colour preference changed.
        /// </summary>
        public static void UpdateStaticObjects()
        {
            foreach (var visual in smAllVisuals.ToList())
                visual.SetMaterial(visual == smHighlighted);
        }

        public static void UpdateVisualMaterial(VisualObjectType type)
        {
            foreach (var visual in smAllVisuals.Where(v => v.ObjectType == type).ToList())
                visual.SetMaterial(visual == smHighlighted);
        }

        /// <summary>
        /// Rescales pixel-sized visuals after a zoom: pixelSize is world units per screen pixel.
        /// </summary>
        public static void UpdatePixelSizeTransform(double pixelSize)
        {
            foreach (var visual in smAllVisuals.ToList())
                visual.ApplyPixelSize(pixelSize);
        }

        /// <summary>
        /// A square tube of the given width from start to end (sides facets round), as drawn for lines.
        /// </summary>
        public static MeshGeometry3D Line(Point3D start, Point3D end, double width, int sides, bool capStart, bool capEnd)
        {
            var mesh = new MeshGeometry3D();
            var axis = end - start;
            if (axis.Length <= 0 || sides < 3)
                return mesh;
            axis.Normalize();
            var side = Math.Abs(axis.Z) < 0.9 ? System.Windows.Media.Media3D.Vector3D.CrossProduct(axis, new System.Windows.Media.Media3D.Vector3D(0, 0, 1)) : System.Windows.Media.Media3D.Vector3D.CrossProduct(axis, new System.Windows.Media.Media3D.Vector3D(1, 0, 0));
            side.Normalize();
            var up = System.Windows.Media.Media3D.Vector3D.CrossProduct(axis, side);
            double r = width / 2;
            for (int i = 0; i < sides; i++)
            {
                double a = 2 * Math.PI * i / sides;
                var offset = r * (Math.Cos(a) * side + Math.Sin(a) * up);
                mesh.Positions.Add(start + offset);
                mesh.Positions.Add(end + offset);
            }
            for (int i = 0; i < sides; i++)
            {
                int a = 2 * i, b = 2 * ((i + 1) % sides);
                mesh.TriangleIndices.Add(a); mesh.TriangleIndices.Add(b); mesh.TriangleIndices.Add(a + 1);
                mesh.TriangleIndices.Add(b); mesh.TriangleIndices.Add(b + 1); mesh.TriangleIndices.Add(a + 1);
            }
            for (int i = 1; i + 1 < sides; i++)
            {
                if (capStart)
                {
                    mesh.TriangleIndices.Add(0); mesh.TriangleIndices.Add(2 * (i + 1)); mesh.TriangleIndices.Add(2 * i);
                }
                if (capEnd)
                {
                    mesh.TriangleIndices.Add(1); mesh.TriangleIndices.Add(2 * i + 1); mesh.TriangleIndices.Add(2 * (i + 1) + 1);
                }
            }
            return mesh;
        }

        #endregion
        #region Fields

        protected readonly BaseData dataObject;
        protected readonly GraphicObjectLayer myLayer;
        protected DiffuseMaterial myMaterial;
        protected VisualTransform lineViewTransform;
        protected VisualTransform pictureViewTransform;
        protected Model3DGroup pictureViewVisuals = new Model3DGroup();
        protected Model3DGroup lineViewVisuals = new Model3DGroup();
        protected GeometryModel3D pictureViewObject;
        protected GeometryModel3D pictureViewLines;
        protected Model3DGroup mWireFrame = new Model3DGroup();
        protected int maximumLoadArrowCount = 10;
        private readonly ModelVisual3D mSnapPoints = new ModelVisual3D();
        private readonly List<Point3D> mSnapLocations = new List<Point3D>();

        #endregion

        protected BaseVisual3D(BaseData o, VisualObjectType type, GraphicObjectLayer layer)
        {
            dataObject = o;
            ObjectType = type;
            myLayer = layer;
            InitializeClass();
            myMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Gray));
            layer?.Children.Add(this);
            Children.Add(mSnapPoints);
            smAllVisuals.Add(this);
        }

        #region Properties

        public BaseData DataObject => dataObject;

        public VisualObjectType ObjectType { get; }

        public Material Material => myMaterial;

        /// <summary>
        /// The transform of the drawing now shown.
        /// </summary>
        public VisualTransform CurrentTransform => IsLineView ? lineViewTransform : pictureViewTransform;

        public GraphicObjectLayer.DrawingQualityType DrawingQuality
        {
            get
            {
                bool line = (Filter?.DrawingQuality ?? ModelDrawingQuality) == GraphicQuality.LINE_VIEW;
                if (IsTransparent)
                    return line ? GraphicObjectLayer.DrawingQualityType.TRANSPARENT_LINE_VIEW_QUALITY : GraphicObjectLayer.DrawingQualityType.TRANSPARENT_PICTURE_VIEW_QUALITY;
                return line ? GraphicObjectLayer.DrawingQualityType.LINE_VIEW_QUALITY : GraphicObjectLayer.DrawingQualityType.PICTURE_VIEW_QUALITY;
            }
        }

        private bool IsLineView => DrawingQuality == GraphicObjectLayer.DrawingQualityType.LINE_VIEW_QUALITY || DrawingQuality == GraphicObjectLayer.DrawingQualityType.TRANSPARENT_LINE_VIEW_QUALITY;

        /// <summary>
        /// A model object seen in the result view is drawn see-through and is not picked.
        /// </summary>
        public bool IsTransparent => ObjectType == VisualObjectType.MODEL_OBJECT && ActiveViewType == GraphicMode.Results;

        /// <summary>
        /// The world bounds of the drawing now shown.
        /// </summary>
        public Rect3D Bounds => Content?.Bounds ?? Rect3D.Empty;

        /// <summary>
        /// The centre of the drawing's bounds; null while nothing is drawn.
        /// </summary>
        public Core.Geometry.Point3D GraphicCenter
        {
            get
            {
                var b = Bounds;
                return b.IsEmpty ? null : new Core.Geometry.Point3D(b.X + b.SizeX / 2, b.Y + b.SizeY / 2, b.Z + b.SizeZ / 2);
            }
        }

        public bool IsHighlighted => smHighlighted == this;

        public List<IPoint3D> SnapPointLocations => mSnapLocations.Select(p => (IPoint3D)new Core.Geometry.Point3D(p.X, p.Y, p.Z)).ToList();

        #endregion
        #region Overridables

        protected abstract PreferenceData Preferences { get; }

        protected virtual void InitializeClass()
        {
        }

        public abstract GraphicMode ActiveViewType { get; }

        public abstract GraphicQuality ModelDrawingQuality { get; }

        public abstract IBaseFilter Filter { get; }

        public abstract bool FilterVisible { get; }

        public virtual bool CurrentlyVisible => FilterVisible && IsLayerVisible(myLayer);

        public virtual bool CanHaveFlyBy => true;

        public virtual string FlyOverText => dataObject?.Name ?? string.Empty;

        public virtual List<GraphicText> Text => new List<GraphicText>();

        public virtual bool DrawLoadsAway => false;

        protected virtual double DisplacementAmplificationFactor => 0;

        protected virtual bool HaveSnapPoints => false;

        public virtual int loadArrowCount(double loadLength, double loadArrowLength) => maximumLoadArrowCount;

        protected virtual Brush DrawingBrush
        {
            get
            {
                var preferences = Preferences;
                return DrawingQuality == GraphicObjectLayer.DrawingQualityType.LINE_VIEW_QUALITY ? preferences?.LineBrush : preferences?.NormalBrush;
            }
        }

        /// <summary>
        /// The point of the text canvas (screen) where a world point is drawn.
        /// </summary>
        protected abstract Point GetTextCanvasPoint(Point3D pt);

        /// <summary>
        /// Builds the drawing again from the data object and shows it.
        /// </summary>
        protected virtual void RefreshGeometry()
        {
            SetTransformation(ETGraphicChangeType.Everything);
            ShowContent();
        }

        /// <summary>
        /// Places the drawing after the data object moved or changed; the base keeps pixel-sized parts at the
        /// current zoom, subclasses place their models through the transforms.
        /// </summary>
        protected virtual void SetTransformation(ETGraphicChangeType type = ETGraphicChangeType.Everything)
        {
            ApplyPixelSize(BaseGraphics.mPixelSize);
        }

        /// <summary>
        /// Pixel-sized models are drawn one model unit per screen pixel.
        /// </summary>
        private void ApplyPixelSize(double pixelSize)
        {
            lineViewTransform?.UpdatePixelSize(pixelSize);
            if (pictureViewTransform != lineViewTransform)
                pictureViewTransform?.UpdatePixelSize(pixelSize);
        }

        public virtual void Update()
        {
            if (!CurrentlyVisible)
            {
                Content = null;
                mSnapPoints.Children.Clear();
                return;
            }
            RefreshGeometry();
            UpdateSnapPoints();
        }

        public virtual void UpdateSelection()
        {
            SetMaterial(IsHighlighted);
        }

        public virtual void UpdateSnapPoints()
        {
            if (HaveSnapPoints)
                CreateSnapPoints(null, 0.0);
        }

        /// <summary>
        /// Colours the drawing: highlighted, selected, or the kind's normal brush.
        /// </summary>
        protected virtual void AssignMaterial(Model3D model)
        {
            if (model is Model3DGroup group)
            {
                foreach (var child in group.Children)
                    AssignMaterial(child);
            }
            else if (model is GeometryModel3D geometry && !geometry.IsFrozen)
            {
                geometry.Material = myMaterial;
                geometry.BackMaterial = myMaterial;
            }
        }

        #endregion
        #region Drawing

        public bool IsLayerVisible(GraphicObjectLayer layer) => layer == null || layer.Visible;

        /// <summary>
        /// Sets the colour of the drawing from the selection of the data object, or the highlight colour.
        /// </summary>
        public void SetMaterial(bool highlighted)
        {
            var preferences = Preferences;
            Color color;
            if (highlighted)
                color = preferences?.HighlightBrush?.Color ?? smHighlightedColor;
            else if (dataObject != null && dataObject.IsSelected)
                color = smSelectedColor;
            else
                color = (DrawingBrush as SolidColorBrush)?.Color ?? Colors.Gray;
            var brush = new SolidColorBrush(color) { Opacity = IsTransparent ? 0.3 : (highlighted ? preferences?.HighlightOpacity : preferences?.Opacity) ?? 1.0 };
            myMaterial = new DiffuseMaterial(brush);
            AssignMaterial(pictureViewVisuals);
            if (lineViewVisuals != pictureViewVisuals)
                AssignMaterial(lineViewVisuals);
            AssignMaterial(mWireFrame);
        }

        private void ShowContent()
        {
            var group = new Model3DGroup();
            group.Children.Add(IsLineView ? lineViewVisuals : pictureViewVisuals);
            if (mWireFrame.Children.Count > 0 && !IsLineView)
                group.Children.Add(mWireFrame);
            Content = group;
            SetMaterial(IsHighlighted);
        }

        /// <summary>
        /// Drops the pixel scaling of the transforms, so the next zoom sets it again.
        /// </summary>
        protected void ClearPixelTransformations()
        {
            lineViewTransform?.ClearPixelSize();
            pictureViewTransform?.ClearPixelSize();
            ApplyPixelSize(BaseGraphics.mPixelSize);
        }

        /// <summary>
        /// Adds the outlines (in the XY plane) as lines at both ends of the extrusion from start to end.
        /// </summary>
        protected void AddWireFrame(List<List<Point>> outlines, Point3D start, Point3D end, Vector3D up, bool dense, int maximumSegments, bool closed)
        {
            double width = Math.Max(BaseGraphics.mPixelSize, 1e-6) * (Preferences?.PixelSize ?? 1.0) * 0.5;
            foreach (var outline in outlines)
            {
                int count = closed ? outline.Count : outline.Count - 1;
                for (int i = 0; i < count; i++)
                {
                    var a = outline[i];
                    var b = outline[(i + 1) % outline.Count];
                    foreach (double z in new[] { start.Z, end.Z })
                        mWireFrame.Children.Add(new GeometryModel3D(Line(new Point3D(a.X, a.Y, z), new Point3D(b.X, b.Y, z), width, 4, false, false), myMaterial));
                }
            }
        }

        /// <summary>
        /// Puts snap markers at the corners of the data object (given points, or the bounds' corners in the XY
        /// plane when points is null).
        /// </summary>
        protected void CreateSnapPoints(IEnumerable<Point3D> points, double size)
        {
            mSnapPoints.Children.Clear();
            mSnapLocations.Clear();
            if (points == null)
            {
                var b = Bounds;
                if (b.IsEmpty)
                    return;
                points = new[] { new Point3D(b.X, b.Y, 0), new Point3D(b.X + b.SizeX, b.Y, 0), new Point3D(b.X + b.SizeX, b.Y + b.SizeY, 0), new Point3D(b.X, b.Y + b.SizeY, 0) };
            }
            if (size <= 0)
                size = Math.Max(BaseGraphics.mPixelSize, 1e-6) * 6;
            foreach (var p in points)
            {
                mSnapLocations.Add(p);
                mSnapPoints.Children.Add(new SnapPoint(p, size));
            }
        }

        /// <summary>
        /// True when the model or visual is part of this visual's drawing.
        /// </summary>
        public bool Contains(object hit)
        {
            if (hit == null)
                return false;
            if (ReferenceEquals(hit, this) || mSnapPoints.Children.Contains(hit as Visual3D))
                return true;
            return hit is Model3D model && (Contains(pictureViewVisuals, model) || Contains(lineViewVisuals, model));
        }

        private static bool Contains(Model3DGroup group, Model3D model)
        {
            return group.Children.Any(c => c == model || (c is Model3DGroup g && Contains(g, model)));
        }

        /// <summary>
        /// Takes the visual out of its layer for good.
        /// </summary>
        public void Remove()
        {
            (VisualTreeHelper.GetParent(this) as ModelVisual3D)?.Children.Remove(this);
            smAllVisuals.Remove(this);
            if (smHighlighted == this)
                smHighlighted = null;
        }

        #endregion
    }
}
