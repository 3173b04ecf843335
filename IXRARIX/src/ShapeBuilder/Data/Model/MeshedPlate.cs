/*
 * Holds a named mesh element together with an integer mesh index, both fixed when the plate is
 * constructed.
 */
using IXRARIX.Core.Mesher;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class MeshedPlate : IXRARIX.Data.BaseData
    {
        private readonly int mMeshIndex;
        private readonly IXRARIX.Core.Mesher.MeshElement mMeshElement;

        public MeshedPlate(string name,MeshElement element,int meshIndex) :base(name)
        {
            mMeshIndex = meshIndex;
            mMeshElement = element;
        }
        public int MeshIndex { get { return mMeshIndex; } }
        public MeshElement MeshElement { get { return mMeshElement; } }
        /// <summary>
        /// Always returns null, which the section part's IsValid treats as meaning no validation
        /// error.
        /// </summary>
        public override string IsValid()
        {
            return null;
        }
    }
}
