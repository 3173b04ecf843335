/*
 * Wind load case selector: four numbered cases plus a minimum-wind case.
 */
namespace IXRARIX.Data.Load.ASCE7 {
    public enum DesignWindLC {
        Case1 = 0,

        Case2 = 1,

        Case3 = 2,

        Case4 = 3,

        MinimumWind = 4,
    }
}
