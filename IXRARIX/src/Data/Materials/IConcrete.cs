/*
 * Read-only concrete material with a name and strength Fc, labeled f'c and tagged as a positive
 * stress.
 */
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    public interface IConcrete : IMaterial, IMeshMaterial {
        string Name { get; }

        [DisplayName("f'c")]
        [Description("28-day compressive strength")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fc {
            get;
        }
    }
}
