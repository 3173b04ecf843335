/*
 * Graphic layer that holds dimension visuals; ModelLayers clears it before rebuilding every
 * project dimension.
 */
using System.ComponentModel;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{

    public class DimensionLayer : GraphicObjectLayer
    {
        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
