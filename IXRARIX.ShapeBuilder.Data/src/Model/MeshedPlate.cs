/*
 * Names one mesh element together with its mesh index, as data whose validation always passes.
 */
using IXRARIX.Core.Mesher;
using IXRARIX.Data;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class MeshedPlate(string name, MeshElement element, int meshIndex) : BaseData(name)
    {
        public int MeshIndex { get; } = meshIndex;

        public MeshElement MeshElement { get; } = element;

        public override string IsValid()
        {
            return null;
        }
    }
}
