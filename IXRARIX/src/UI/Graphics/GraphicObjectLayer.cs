using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using IXRARIX.Data;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// A group of visuals in the viewport that is shown or hidden together. Its children are the visuals
    /// (BaseVisual3D) and nested layers.
    /// </summary>
    public class GraphicObjectLayer : ModelVisual3D
    {
        public enum DrawingQualityType
        {
            PICTURE_VIEW_QUALITY,
            LINE_VIEW_QUALITY,
            TRANSPARENT_PICTURE_VIEW_QUALITY,
            TRANSPARENT_LINE_VIEW_QUALITY
        }

        private bool mVisible = true;

        /// <summary>
        /// A hidden layer keeps its visuals but draws none of them.
        /// </summary>
        public bool Visible
        {
            get { return mVisible && (VisualTreeHelper.GetParent(this) as GraphicObjectLayer)?.Visible != false; }
            set
            {
                if (mVisible == value)
                    return;
                mVisible = value;
                foreach (var visual in AllVisualObjects())
                    visual.Update();
                visiblePropertyChanged(this, new PropertyChangedEventArgs(nameof(Visible)));
            }
        }

        /// <summary>
        /// Called when a filter property or the layer's visibility changed.
        /// </summary>
        protected virtual void visiblePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Every visual of this layer and its nested layers.
        /// </summary>
        public IEnumerable<BaseVisual3D> AllVisualObjects()
        {
            foreach (var child in Children)
            {
                if (child is BaseVisual3D visual)
                    yield return visual;
                else if (child is GraphicObjectLayer layer)
                    foreach (var inner in layer.AllVisualObjects())
                        yield return inner;
            }
        }

        public IEnumerable<BaseVisual3D> VisibleVisualObjects()
        {
            return Visible ? AllVisualObjects().Where(v => v.CurrentlyVisible) : Enumerable.Empty<BaseVisual3D>();
        }

        /// <summary>
        /// Takes every visual out of this layer and its nested layers (the layers stay).
        /// </summary>
        public void RemoveAllVisuals()
        {
            foreach (var child in Children.ToList())
            {
                if (child is BaseVisual3D visual)
                    visual.Remove();
                else if (child is GraphicObjectLayer layer)
                    layer.RemoveAllVisuals();
                else
                    Children.Remove(child);
            }
        }

        /// <summary>
        /// The visual of this layer that owns the hit instanced geometry, null when none does.
        /// </summary>
        public BaseVisual3D HitTest(Visual3D hit, RayMeshGeometry3DHitTestResult ray)
        {
            return AllVisualObjects().FirstOrDefault(v => v.Contains(hit) || (ray != null && v.Contains(ray.ModelHit)));
        }

        /// <summary>
        /// The data objects whose drawn bounds lie in a screen rectangle; crossing (a box dragged right to left)
        /// also takes those that only touch it.
        /// </summary>
        public void GetInsideObjects(Matrix3D worldToScreen, bool crossing, Rect screenRect, out List<BaseData> objects)
        {
            objects = new List<BaseData>();
            foreach (var visual in VisibleVisualObjects())
            {
                if (visual.DataObject == null || visual.Bounds.IsEmpty)
                    continue;
                Rect screen = Rect.Empty;
                foreach (var corner in Corners(visual.Bounds))
                {
                    var p = worldToScreen.Transform(corner);
                    screen.Union(new Point(p.X, p.Y));
                }
                if (crossing ? screenRect.IntersectsWith(screen) : screenRect.Contains(screen))
                    objects.Add(visual.DataObject);
            }
        }

        private static IEnumerable<Point3D> Corners(Rect3D b)
        {
            for (int i = 0; i < 8; i++)
                yield return new Point3D(b.X + ((i & 1) != 0 ? b.SizeX : 0), b.Y + ((i & 2) != 0 ? b.SizeY : 0), b.Z + ((i & 4) != 0 ? b.SizeZ : 0));
        }
    }
}
