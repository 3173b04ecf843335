/*
 * Graphic layer that receives shape visuals; ModelLayers empties and refills it on each Update.
 */
using System.ComponentModel;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{

    public class ShapeLayer : GraphicObjectLayer
    {
        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
