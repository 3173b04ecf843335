/*
 * Graphic layer that receives VertexVisual targets; ModelLayers empties and refills it on each
 * Update.
 */
using System.ComponentModel;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{

    public class VertexLayer : GraphicObjectLayer
    {
        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
