/*
 * Three-way choice for a value: ignore it, calculate it, or override it.
 */
namespace IXRARIX.Data.Load.ASCE7 {
    public enum UseOption {
        Ignore = 0,
        Calculate = 1,
        Override = 2,
    }
}
