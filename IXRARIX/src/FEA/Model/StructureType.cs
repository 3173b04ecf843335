/*
 * Six structure types: plane and space trusses and frames, plane grids and torsion shapes.
 */
namespace IXRARIX.FEA.Model
{
    public enum StructureType { PlaneTruss, PlaneFrame, SpaceTruss, SpaceFrame, PlaneGrid, TorsionShape };
}
