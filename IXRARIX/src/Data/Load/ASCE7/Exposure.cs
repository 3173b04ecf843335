/*
 * Exposure categories B, C and D, numbered 0, 1 and 2.
 */
namespace IXRARIX.Data.Load.ASCE7 {
    public enum Exposure {
        B = 0,

        C = 1,

        D = 2
    }
}
