/*
 * Combination purpose: none, strength, allowable, deflections, or allowable with deflections.
 */
namespace IXRARIX.Data.Load {
    public enum CombinationType {
        NoDesign = 0,

        Strength = 1,

        Allowable = 2,

        Deflections = 3,

        AllowableAndDeflections = 4
    }
}
