/*
 * Bundles the shape parts and the auto-flatten choice for the flattening stage into one read-only
 * value, with the shapes kept as an immutable list.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using IXRARIX.ShapeBuilder.Data.Model;
    using IXRARIX.Core.Pipeline;
    using IXRARIX.Core.Utility;

    public class FlattenInput
    {
        private readonly ImmutableList<StructuralSectionPart> mShapes;
        /// <summary>
        /// Read by FlatteningThread to pick AutoFlattener when true and ManualFlattener when false.
        /// </summary>
        private readonly bool mAutoFlatten;

        public ImmutableList<StructuralSectionPart> Shapes => this.mShapes;

        public bool AutoFlatten => this.mAutoFlatten;

        public FlattenInput(IEnumerable<StructuralSectionPart> shapes, bool autoFlatten)
        {
            Debugging.AssertObject(shapes, "shapes sent to FlattenInput");

            this.mShapes = shapes.ToImmutableList();
            this.mAutoFlatten = autoFlatten;
        }
    }
}
