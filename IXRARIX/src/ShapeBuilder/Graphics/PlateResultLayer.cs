/*
 * Graphic layer whose Content holds the plate contour that ResultLayers draws and clears.
 */
using System.ComponentModel;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class PlateResultLayer : GraphicObjectLayer
    {
        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
