/*
 * Adds the center and edge fillet radii of a rolled angle to IAngle. Both are tagged not-negative,
 * so a zero radius, a sharp corner, is within the range.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledAngle : IAngle
    {
        [Category("Dimensions"), Description("Radius of the fillet at the intersection of the legs, length units."), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double CenterFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillets at the ends of the legs, length units."), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double EdgeFillet { get; }
    }
}
