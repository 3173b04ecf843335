/*
 * Reports how many outer boundaries and holes a shape has.
 */
namespace IXRARIX.Data.Shapes
{
    public interface IShapeOutline
    {
        int Outlines { get; }
        
        int Holes { get; }
    }
}
