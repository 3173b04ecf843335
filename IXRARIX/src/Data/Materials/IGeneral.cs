/*
 * Read-only named material combining IMaterial and IMeshMaterial.
 */
using IXRARIX.Core.Engineering;

namespace IXRARIX.Data.Materials {
    public interface IGeneral : IMaterial, IMeshMaterial {
        string Name {
            get;
        }
    }
}
