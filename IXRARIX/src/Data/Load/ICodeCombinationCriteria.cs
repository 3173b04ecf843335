/*
 * Read-only load-combination inputs: Rho and Omega per axis, the vertical direction, SDS, the
 * seismic design category, a type 5 irregularity flag, and whether notional load cases are needed.
 */
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Load {
    public interface ICodeCombinationCriteria {
        double RhoX { get; }

        double RhoY { get; }

        double RhoZ { get; }

        double OmegaX { get; }

        double OmegaY { get; }

        double OmegaZ { get; }

        Cartesian VerticalDirection { get; }

        double SDS { get; }

        SeismicDesignCategory SeismicDesignCategory { get; }

        bool Type5Irregularity { get; }

        bool NeedNotionalLoadCases { get; }
    }
}
