/*
 * Data that can build its UIObject through ToBuilder.
 */
namespace IXRARIX.Data.Load.Building_Codes.ASCE7 {
    public interface IASCE7Data {
        UIObject ToBuilder();
    }
}
