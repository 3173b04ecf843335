/*
 * Axis and plane directions X, Y, Z, XY, YZ and ZX, with implicit values 0 to 5.
 */
namespace IXRARIX.Data.Load {
    public enum LSDirection {
        LSD_X,
        LSD_Y,
        LSD_Z,
        LSD_XY,
        LSD_YZ,
        LSD_ZX
    };
}
