/*
 * Roof shape choices: flat, mono, gable or hip, and mansard.
 */
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Data.Load.ASCE7 {
    public enum RoofType {
        Flat = 0,

        Mono = 1,

        Gable_Hip = 2,

        Mansard = 3
    }
}
