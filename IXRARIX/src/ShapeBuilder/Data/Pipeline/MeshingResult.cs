/*
 * Holds the outcome of the meshing stage: either an error with no mesh, or a frozen mesh with a
 * list of ElementInfo records giving material, colour and centroid. As with the flattening result,
 * WithLog returns a copy that shares the mesh and element data and replaces only the task info.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using IXRARIX.Core.Interfaces;
    using IXRARIX.Core.Mesher;
    using IXRARIX.Core.Pipeline;
    using IXRARIX.Core.Utility;
    using IXRARIX.Data.Materials;

    public class MeshingResult : IPipelineResult
    {
        private readonly IReadOnlyList<ElementInfo> mElementInfo;
        private readonly Mesh mResults;
        private readonly TaskInfo mInfo;

        /// <summary>
        /// Failure form: Results and ElementInfo stay null, so TaskInfo must be checked first.
        /// </summary>
        public MeshingResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to MeshingResult");

            this.mResults = null;
            this.mElementInfo = null;
            this.mInfo = new TaskInfo(error);
        }

        /// <summary>
        /// The mesh is expected to be frozen before it is handed over, and the array is exposed as
        /// the read-only ElementInfo list.
        /// </summary>
        public MeshingResult(Mesh results, ImmutableArray<ElementInfo> info)
        {
            Debugging.AssertObject(results, "results sent to MeshingResult");
            Debugging.AssertCondition(results.IsFrozen, "results should be frozen in MeshingResult");
            Debugging.AssertObject(info, "info sent to MeshingResult");

            this.mResults = results;
            this.mElementInfo = info;
            this.mInfo = TaskInfo.Default;
        }

        private MeshingResult(MeshingResult toCopy, PipelineLog log)
        {
            this.mResults = toCopy.Results;
            this.mElementInfo = toCopy.ElementInfo;
            this.mInfo = toCopy.TaskInfo.WithLog(log);
        }

        public IReadOnlyList<ElementInfo> ElementInfo => this.mElementInfo;

        public Mesh Results => this.mResults;

        public TaskInfo TaskInfo => this.mInfo;

        /// <summary>
        /// Explicit implementation that returns a new result carrying the log and leaves this one
        /// as it was.
        /// </summary>
        IPipelineResult IPipelineResult.WithLog(PipelineLog log) => new MeshingResult(this, log);
    }

    /// <summary>
    /// Display and material data for a mesh element: colour, material and centroid, each of them
    /// required.
    /// </summary>
    public class ElementInfo
    {
        private readonly IXRARIXColor mMaterialColor;
        private readonly Material mMaterial;
        private readonly IPoint3D mCentroid;

        public IXRARIXColor MaterialColor => this.mMaterialColor;

        public Material Material => this.mMaterial;

        public IPoint3D Centroid => this.mCentroid;

        public ElementInfo(IXRARIXColor color, Material material, IPoint3D centroid)
        {
            Debugging.AssertObject(color, "color sent to ElementInfo");
            Debugging.AssertObject(material, "material sent to ElementInfo");
            Debugging.AssertObject(centroid, "centroid sent to ElementInfo");

            this.mMaterialColor = color;
            this.mMaterial = material;
            // The centroid is stored as returned by ToImmutable rather than as passed in.
            this.mCentroid = centroid.ToImmutable();
        }
    }
}
