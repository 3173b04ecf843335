using IXRARIX.ShapeBuilder.Data.Model;
using System.Collections.Immutable;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    /// <summary>
    /// The stuff <see cref="FlatteningThread"/> needs to run.
    /// </summary>
    /// <seealso cref="FlatteningThread.DoIt"/>
    public class FlattenInput
    {
        /// <summary>
        /// The model that is being flattened.
        /// </summary>
        public ImmutableList<StructuralSectionPart> Shapes { get; }

        /// <summary>
        /// Does the <see cref="FlatteningThread"/> need to check if it is flattened already?
        /// If true, the input <see cref="Shapes"/> will be flattened already.
        /// </summary>
        public bool AutoFlatten { get; }

        /// <param name="shapes"><see cref="Shapes"/></param>
        /// <param name="autoFlatten"><see cref="AutoFlatten"/></param>
        public FlattenInput(System.Collections.Generic.IEnumerable<StructuralSectionPart> shapes, bool autoFlatten)
        {
            Debugging.AssertObject(shapes, "shapes sent to FlattenInput");

            // A snapshot copy, so the flattening thread's input does not change while it runs.
            Shapes = ImmutableList.ToImmutableList(shapes);
            AutoFlatten = autoFlatten;
        }
    }
}
