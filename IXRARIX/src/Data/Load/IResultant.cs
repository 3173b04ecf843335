using IXRARIX.Core.Engineering;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Load {
    /// <summary>
    /// Reports a load element's net force or moment in a global degree of freedom.
    /// </summary>
    public interface IResultant {
        double Resultant(GlobalDOF dof);
        /// <summary>
        /// Point where the resultant acts, used together with Resultant for equilibrium checks.
        /// </summary>
        IPoint3D LoadLocation();
        BaseData DataElement { get; }

        /// <summary>
        /// Returns the resultant of the load data element in this direction over the
        /// specified boundary.  It is intended to be used to verify overall base shear
        /// or other checks where there are loads over areas.
        /// </summary>
        double ResultantOverBoundary(IPolygon3D boundary);
    }
}
