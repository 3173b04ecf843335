/*
 * Joins the general cross-section properties with the analysis properties and adds angle
 * dimensions: one thickness for both legs and two derived values.
 */
using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// Properties of an angle shape.
    /// </summary>
    public interface IAngle : ICrossSectionProperties, IAnalysisBlob
    {
        /// <summary>
        /// Only this property carries an Abbreviation attribute and a positive range.
        /// </summary>
        [Description("Thickness of the legs, length units.")]
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Abbreviation("t")]
        [Category("Dimensions")]
        [DisplayName("Thickness")]
        double Thickness { get; }
        /// <summary>
        /// Kdes and Beta1 declare a unit type but no range, so their attributes do not reject
        /// negative values.
        /// </summary>
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT)]
        [Category("Derived Dimensions")]
        [DisplayName("kdes")]
        [Description("Design distance from the bottom surface of the horizontal leg to the intersection of the vertical leg and center fillet, length units.")]
        double Kdes { get; }
        [Category("Derived Dimensions")]
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT)]
        [Description("Mono-Symmetry factor about major principal axis.")]
        [DisplayName("Β1")]
        double Beta1 { get; }
    }
}
