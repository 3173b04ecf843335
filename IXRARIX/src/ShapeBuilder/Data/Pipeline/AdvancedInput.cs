/*
 * Bundles the load, the flat list of mesh areas, the simple section properties and the mesh into
 * one read-only object for the pipeline. Each argument is passed to
 * Core.Utility.Debugging.AssertObject with a label naming it and is then stored. The model
 * sequence is copied into an immutable list, and all four values are exposed through get-only
 * properties.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.ShapeCalculator;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class AdvancedInput
    {
        public Loads.Load Load => mLoad;

        public ImmutableList<IMeshArea> Flat => mModel;

        public SimpleProperties SimpleProperties => mSimpleProperties;

        public Mesh Mesh => mMesh;



        private readonly Loads.Load mLoad;
        private readonly ImmutableList<IMeshArea> mModel;
        private readonly SimpleProperties mSimpleProperties;
        private readonly Mesh mMesh;

        public AdvancedInput(Loads.Load load, IEnumerable<IMeshArea> model, SimpleProperties simpleProperties, Mesh mesh)
        {
            Core.Utility.Debugging.AssertObject(load,
                @"load sent to AdvancedInput");
            Core.Utility.Debugging.AssertObject(model,
                @"model sent to AdvancedInput");
            Core.Utility.Debugging.AssertObject(simpleProperties,
                @"simpleProperties sent to AdvancedInput");
            Core.Utility.Debugging.AssertObject(mesh,
                @"mesh sent to AdvancedInput");

            mLoad = load;
            // ToImmutableList takes a snapshot, so later changes to the caller's sequence do not
            // reach Flat.
            mModel = model.ToImmutableList();
            mSimpleProperties = simpleProperties;
            mMesh = mesh;
        }
    }
}
