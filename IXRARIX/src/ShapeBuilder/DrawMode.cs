/*
 * Drawing modes: nothing, areas, or one of four dimension kinds.
 */
namespace IXRARIX.ShapeBuilder
{
    public enum DrawMode { DrawNothing, DrawAreas, DrawVerticalDimensions, DrawHorizontalDimensions, DrawParallelDimensions, DrawAngularDimensions }
}
