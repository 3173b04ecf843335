using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    /// <summary>
    /// Base for glued-laminated timber materials; Ft is shared by all of them.
    /// </summary>
    public interface IGlulam : IMaterial, IMeshMaterial {
        [Description("Tension parallel to the grain")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Ft {
            get;
        }
    }
}
