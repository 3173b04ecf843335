/*
 * Graphic layer for target visuals bound to the project, created by SectionPropertyLayer and
 * reached statically.
 */
using System.ComponentModel;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder.Graphics
{

    public class DimensionTargetLayer : GraphicObjectLayer
    {
        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
