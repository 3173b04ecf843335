/*
 * Adds center and edge fillet radii to IZee, with the same attributes as the rolled channel's
 * fillets. Both may be zero under the not-negative range tag.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledZee : IZee
    {
        [Category("Dimensions"), Description("Radius of the fillet at the intersection of the flange and web, length units."), DisplayName("Center Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double CenterFillet { get; }

        [Category("Dimensions"), Description("Radius of the fillet at the end of the flange, length units."), DisplayName("Edge Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double EdgeFillet { get; }
    }
}
