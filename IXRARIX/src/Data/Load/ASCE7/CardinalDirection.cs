/*
 * Four compass directions numbered 0 to 3: North, South, East and West.
 */
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Data.Load.ASCE7 {
    public enum CardinalDirection {
        North = 0,

        South = 1,

        East = 2,

        West = 3
    }
}
