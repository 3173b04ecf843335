/*
 * Site classes A to F, numbered 0 to 5, plus D_Default as 6.
 */
namespace IXRARIX.Data.Load {
    public enum SiteClass {
        A = 0,

        B = 1,

        C = 2,

        D = 3,

        E = 4,

        F = 5,

        D_Default = 6
    }
}
