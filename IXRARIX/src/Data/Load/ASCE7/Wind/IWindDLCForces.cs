/*
 * The primary force is always present; the secondary force and torsional moment may be null.
 */
namespace IXRARIX.Data.Load.ASCE7.Wind {
    public interface IWindDLCForces {
        double PrimaryForce { get; }
        double? SecondaryForce { get; }
        double? TorsionalMoment { get; }
    }
}
