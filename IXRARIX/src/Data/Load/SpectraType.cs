/*
 * Spectrum source: UBC (0) or user data (1).
 */
namespace IXRARIX.Data.Load {
    public enum SpectraType {
        UBC = 0,
        USER_DATA = 1
    }
}
