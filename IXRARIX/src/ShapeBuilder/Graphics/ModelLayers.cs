/*
 * Builds and refreshes the model view. The constructor creates the shape, dimension, vertex and
 * shear flow layers, then points the static graphics factories of parts, dimensions and dimension
 * targets at this instance, so each new visual is bound to the matching layer. Update clears the
 * shape and vertex layers, resets every part and each of its dimension targets, and then calls
 * UpdateDimensions. UpdateDimensions clears the dimension layer, resets each project dimension and
 * refreshes the shear flow lines. Because the factories are static, the most recently constructed
 * ModelLayers receives all newly created visuals.
 */
using System.ComponentModel;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{

    public class ModelLayers : GraphicObjectLayer
    {
        private readonly ShapeLayer mShapeLayer;
        private readonly DimensionLayer mDimensionLayer;
        private readonly VertexLayer mVertexLayer;
        private readonly ShearFlowVisuals mLines;

        public ModelLayers()
        {
            mShapeLayer = new ShapeLayer();
            mDimensionLayer = new DimensionLayer();
            mVertexLayer = new VertexLayer();
            mLines = new ShearFlowVisuals();
            Children.Add(mShapeLayer);
            Children.Add(mDimensionLayer);
            Children.Add(mVertexLayer);
            Children.Add(mLines);
            // These assignments overwrite any earlier instance's hooks, so visuals always land in
            // this object's layers from now on.
            StructuralSectionPart.GraphicsFactory = UpdatePart;
            SBDimension.GraphicsFactory = InitializeDimensionVisuals;
            DimensionTarget.GraphicsFactory = InitializeVertexVisuals;
        }

        /// <summary>
        /// A target whose resolver is the project itself becomes a TargetVisual in the shared
        /// DimensionTargetLayer of SectionPropertyLayer; any other target becomes a VertexVisual in
        /// this instance's vertex layer.
        /// </summary>
        private IVisual CreateTargetVisual(DimensionTarget target)
        {
            if (ReferenceEquals(target.TargetResolver, SB.Controller.Project))
            {
                return new TargetVisual(target, SectionPropertyLayer.DimensionTargetLayer);
            }

            return new VertexVisual(target, mVertexLayer);
        }

        protected override void visiblePropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Erstellen der visuellen Elemente für Bauteile und Bemaßungsziele
        /// </summary>
        public void Update()
        {
            // Only shape and vertex visuals are cleared here; dimension visuals are cleared inside
            // UpdateDimensions.
            mShapeLayer.RemoveAllVisuals();
            mVertexLayer.RemoveAllVisuals();

            foreach (StructuralSectionPart part in SB.Controller.Project.Model.ShapeParts)
            {
                part.ResetVisual();
                (part.Visual as BaseVisual3D)?.Update();

                foreach (DimensionTarget target in part.DimensionTargets)
                {
                    target.ResetVisual();
                    (target.Visual as BaseVisual3D)?.Update();
                }
            }
            
            // Dimensions and shear flow lines are rebuilt last, through the same path used when
            // only dimensions change.
            UpdateDimensions();
        }

        /// <summary>
        /// Aktualisieren der Bemaßungen und Schubflusslinien
        /// </summary>
        public void UpdateDimensions()
        {
            mDimensionLayer.RemoveAllVisuals();
            foreach (SBDimension dimension in SB.Controller.Project.Dimensions)
            {
                dimension.ResetVisual();
                (dimension.Visual as BaseVisual3D)?.Update();
            }

            // Shear flow lines are refreshed together with dimensions, so calling UpdateDimensions
            // alone also redraws them.
            mLines.Refresh();
        }

        private void UpdatePart(StructuralSectionPart n)
        {
            n.SetVisual(new ShapeVisual(n, mShapeLayer));
        }

        private void InitializeDimensionVisuals(SBDimension d)
        {
            d.SetVisual(new DimensionVisual(d, mDimensionLayer));
        }

        private void InitializeVertexVisuals(DimensionTarget t)
        {
            t.SetVisual(CreateTargetVisual(t));
        }
    }
}
