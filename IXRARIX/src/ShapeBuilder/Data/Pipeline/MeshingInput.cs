/*
 * Packs what the meshing stage needs into one read-only value: the flattened areas, the section's
 * simple properties, a refinement ratio and the mesher options.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using IXRARIX.Core.Mesher;
    using IXRARIX.Core.ShapeCalculator;
    using IXRARIX.Core.Utility;

    public class MeshingInput
    {
        private readonly ImmutableList<IMeshArea> mFlatModel;
        private readonly SimpleProperties mSimpleProperties;
        /// <summary>
        /// Exposed as MeshRefinementRatio. Unlike the three reference arguments, it is stored as
        /// given, with no check here.
        /// </summary>
        private readonly double mMeshRatio;
        private readonly MesherOptions mMesherOptions;

        public ImmutableList<IMeshArea> FlatModel => this.mFlatModel;

        public SimpleProperties SimpleProperties => this.mSimpleProperties;

        public double MeshRefinementRatio => this.mMeshRatio;

        public MesherOptions MesherOptions => this.mMesherOptions;

        public MeshingInput(IEnumerable<IMeshArea> flatModel,
                            SimpleProperties simpleProperties,
                            double meshRatio,
                            MesherOptions mesherOptions)
        {
            Debugging.AssertObject(flatModel, "flatModel sent to MeshingInput");
            Debugging.AssertObject(simpleProperties, "simpleProperties sent to MeshingInput");
            Debugging.AssertObject(mesherOptions, "options sent to MeshingInput");

            // Kept as an immutable list, so the list the mesher reads cannot be changed through
            // this object.
            this.mFlatModel = flatModel.ToImmutableList();
            this.mSimpleProperties = simpleProperties;
            this.mMeshRatio = meshRatio;
            this.mMesherOptions = mesherOptions;
        }
    }
}
