/*
 * A wood material that adds one flag to IMaterial, not ISolidWood.
 */
namespace IXRARIX.Data.Materials
{
    public interface IWood : IMaterial
    {
        bool IsSouthernPine { get; }
    }
}
