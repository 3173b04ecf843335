/*
 * Wall position relative to the wind: windward, leeward or side.
 */
namespace IXRARIX.Data.Load.ASCE7 {
    public enum WindWallType {
        Windward = 0,

        Leeward = 1,

        Side = 2
    }
}
