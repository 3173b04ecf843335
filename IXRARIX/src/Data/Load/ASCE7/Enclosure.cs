/*
 * Building enclosure classes, from Enclosed (0) to Open (3).
 */
namespace IXRARIX.Data.Load.ASCE7 {
    public enum Enclosure {
        Enclosed = 0,

        PartiallyEnclosed = 1,

        PartiallyOpen = 2,

        Open = 3
    }
}
