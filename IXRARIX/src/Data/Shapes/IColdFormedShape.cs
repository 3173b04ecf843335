/*
 * Describes a cold-formed shape. It is an analysis blob but not an ICrossSectionProperties, so it
 * declares its own Depth and Width with the same attributes, and names the design file through
 * CFSPath.
 */
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using System.ComponentModel;

namespace IXRARIX.Data.Shapes
{
    public interface IColdFormedShape : IAnalysisBlob
    {
        [Description("Name of the .scl or .cfsl file containing this shape's cold formed design information.")]
        string CFSPath { get; }

        [Category("Dimensions"), Description("Overall length in the Y direction, length units."), DisplayName("Depth"), Abbreviation("d"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Depth { get; }

        [Category("Dimensions"), Description("Overall length in the X direction, length units."), DisplayName("Width"), Abbreviation("b"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        double Width { get; }

        string IsValid();
    }
}
