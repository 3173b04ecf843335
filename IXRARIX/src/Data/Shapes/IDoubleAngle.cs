/*
 * Describes two angles placed back to back, adding the leg thickness and the gap between them to
 * the shared cross-section properties.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IDoubleAngle : ICrossSectionProperties
    {
        [Category("Dimensions"), Description("Thickness of the legs, length units."), DisplayName("Thickness"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Thickness { get; }

        /// <summary>
        /// Tagged not-negative rather than positive, so a zero spacing with the legs touching is in
        /// range.
        /// </summary>
        [Category("Dimensions"), Description("Spacing between back-to-back legs, length units. "), DisplayName("Spacing"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double Spacing { get; }
    }
}
