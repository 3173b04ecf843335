/*
 * Display choices: the flat model, the mesh only, flexural normal stress, then the shear results,
 * named as in AdvResult.
 */
namespace IXRARIX.ShapeBuilder.Data
{
    public enum ResultDisplay { FlatModel, MeshOnly, FlexuralNormalStress, 

        StVenantTauXZ,
        StVenantTauYZ,
        WarpingFunction,
        FlexuralShearStressXZ,
        FlexuralShearStressYZ,
        TotalCombinedShearStressXZ,
        TotalCombinedShearStressYZ,
        ResultantShearStress,
        
    }
}
