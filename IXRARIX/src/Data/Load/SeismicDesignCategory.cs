/*
 * Seismic design categories A to F, numbered 0 to 5.
 */
namespace IXRARIX.Data.Load {
    public enum SeismicDesignCategory {
        A = 0,

        B = 1,

        C = 2,

        D = 3,

        E = 4,

        F = 5
    }
}
