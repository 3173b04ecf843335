/*
 * Describes a solid circular section by its diameter, and redeclares Depth and Width under the
 * derived-dimensions category.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface ICircle : ICrossSectionProperties
    {
        [Category("Dimensions"), Description("Diameter of the circular section, length units."), DisplayName("Diameter"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Diameter { get; }

        /// <summary>
        /// Same signature as the base Depth, so it hides it, and one implementing property
        /// satisfies both.
        /// </summary>
        [Category("Derived Dimensions")]
        double Depth { get; }

        [Category("Derived Dimensions")]
        double Width { get; }
    }
}
