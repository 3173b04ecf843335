/*
 * Declares the dimensions a tee reports in addition to its section properties; the attributes on
 * each member carry its category, display name, description, abbreviation and unit kind, with the
 * thicknesses limited to positive values.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// Tee contract: a flange on top of a single web.
    /// </summary>
    public interface ITee : ICrossSectionProperties
    {
        [Category("Dimensions"), Description("Thickness of the web, length units."), DisplayName("Web Thickness"), Abbreviation("tw"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double WebThickness { get; }

        [Category("Dimensions"), Description("Average thickness of the flange, length units."), DisplayName("Flange Thickness"), Abbreviation("tf"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double FlangeThickness { get; }

        /// <summary>
        /// Kdes carries a unit kind but no value range.
        /// </summary>
        [Category("Derived Dimensions"), Description("Design distance from the outer face of the flange to the web toe of the fillet, length units."), DisplayName("kdes"), Units(ETUnit.LENGTH_SMALL_UNIT)]
        double Kdes { get; }
    }
}
