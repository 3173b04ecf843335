/*
 * Adds inside and outside corner fillet radii to a rectangular tube. Both are tagged not-negative,
 * so square corners with zero radius fall within the range.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IRolledRectangularTube: IRectangularTube
    {
        [Category("Dimensions"), Description("Radius of the inside corner fillets, length units."), DisplayName("Inside Fillet, r1"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double InsideFillet { get; }

        [Category("Dimensions"), Description("Radius of the outside corner fillets, length units."), DisplayName("Outside Fillet, r2"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        double OutsideFillet { get; }
    }
}
