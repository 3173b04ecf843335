/*
 * Topographic feature shapes: 2D escarpment, 2D ridge and 3D asymmetric hill.
 */
namespace IXRARIX.Data.Load.ASCE7 {
    public enum TopoHillShape {
        Escarpment2D = 0,
        Ridge2D = 1,
        Asymmetric3D = 2
    }
}
