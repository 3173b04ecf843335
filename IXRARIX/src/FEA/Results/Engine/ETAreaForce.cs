/*
 * Names the five area force results. Each one carries a Description attribute with its display
 * text and the axis label in brackets, plus a Units attribute. The Units attribute gives the unit
 * category used to show and convert its values.
 */
using IXRARIX.Core.Units;
using IXRARIX.FEA.LoadGeneration;
using IXRARIX.FEA.Results.Engine;
using IXRARIX.FEA.Model;
using ui = IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Geometry;
using System.ComponentModel;
using DataTable = System.Data.DataTable;

namespace IXRARIX.FEA.Results.Engine
{
    public enum ETAreaForce
    {
        /// <summary>
        /// All five members share FORCE_POINT_UNIT, so shears and moments here are converted alike.
        /// </summary>
        [ui.Units(ETUnit.FORCE_POINT_UNIT)]
        [Description("In-plane Shear (MXY)")]
        AREA_INPLANE_SHEAR,

        [ui.Units(ETUnit.FORCE_POINT_UNIT)]
        [Description("In-plane Axial (MX)")]
        AREA_INPLANE_AXIAL,

        [ui.Units(ETUnit.FORCE_POINT_UNIT)]
        [Description("Flexural Shear (MZX)")]
        AREA_FLEXURAL_SHEAR,

        [ui.Units(ETUnit.FORCE_POINT_UNIT)]
        [Description("Flexural Moment (MY)")]
        AREA_FLEXURAL_MOMENT,

        [ui.Units(ETUnit.FORCE_POINT_UNIT)]
        [Description("Overturning Moment (MZ)")]
        AREA_OVERTURNING_MOMENT
    }
}
