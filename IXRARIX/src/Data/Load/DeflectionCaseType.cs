/*
 * Kind of deflection case: live only, wind or snow, dead plus live, or other.
 */
namespace IXRARIX.Data.Load {
    public enum DeflectionCaseType {
        LiveOnly = 0,

        WindOrSnow = 1,

        DeadPlusLive = 2,

        Other = 3
    }
}
