/*
 * Owns the layer for target visuals resolved to the project. It keeps those visuals in step with
 * the filter's PNA, centroid and shear center switches by updating every TargetVisual child when
 * one of them changes. The layer is held in a static field, so each construction replaces the
 * instance that ModelLayers uses for new target visuals.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Media3D;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class SectionPropertyLayer : GraphicObjectLayer
    {
        private static DimensionTargetLayer mDimensionTargetLayer;
        public static DimensionTargetLayer DimensionTargetLayer => mDimensionTargetLayer;

        public SectionPropertyLayer()
        {
            mDimensionTargetLayer = new DimensionTargetLayer();
            Children.Add(mDimensionTargetLayer);
        }

        protected override void visiblePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property name string is compared, so changes to any other filter property
            // leave the target visuals untouched.
            if (e.PropertyName == nameof(SBFilter.Filter.ShowPNA) ||
                e.PropertyName == nameof(SBFilter.Filter.ShowCentroid) ||
                e.PropertyName == nameof(SBFilter.Filter.ShowShearCenter))
            {
                // Children that are not TargetVisual are skipped, so other visuals in the layer
                // are never updated here.
                foreach (TargetVisual visual in mDimensionTargetLayer.Children.Where(v => v is TargetVisual))
                {
                    visual.Update();
                }
            }
        }

        public void DrawMeshedMembers()
        {
        }

        public void UpdateText(Ab3d.Cameras.TargetPositionCamera camera)
        {
        }
        private void UpdateVisibilityOfAllLayers()
        {
        }

        public void DrawMeshedPlates()
        {
        }

        public void DeleteMesh()
        {
        }
    }
}
