/*
 * Marks a load as not notional, or as notional along X, Y or Z.
 */
namespace IXRARIX.Data.Load {
    public enum NotionalLoad {
        Not_Notional = 0,

        NX_Notional = 1,

        NY_Notional = 2,

        NZ_Notional = 3
    }
}
