/*
 * Holds the outcome of the flattening stage: either an error with no areas or parts, or the
 * flattened mesh areas for the whole model plus per-part flattenings. FlatPart pairs one part's
 * name and material with that part's own areas. The pipeline attaches logs through WithLog, which
 * builds a new result that shares the same lists and replaces only the task info.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using IXRARIX.Data.Materials;
    using IXRARIX.Core.Mesher;
    using IXRARIX.Core.Pipeline;
    using IXRARIX.Core.Utility;

    public class FlattenResult : IPipelineResult
    {
        private readonly ImmutableList<IMeshArea> mResults;
        private readonly ImmutableList<FlatPart> mParts;
        private readonly TaskInfo mInfo;

        /// <summary>
        /// Failure form: Results and Parts stay null, so readers must check TaskInfo before using
        /// them.
        /// </summary>
        public FlattenResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to FlattenResult");
            this.mInfo = new TaskInfo(error);
            this.mResults = null;
            this.mParts = null;
        }

        /// <summary>
        /// Success form: the whole-model areas must not be empty, but parts may be, as when
        /// FlatteningThread flattens only one solid shape.
        /// </summary>
        public FlattenResult(IEnumerable<IMeshArea> flat, IEnumerable<FlatPart> parts)
        {
            Debugging.AssertObject(flat, "flat sent to FlattenResult");
            Debugging.AssertCondition(flat.Any(), "empty flat sent to FlattenResult");
            Debugging.AssertObject(parts, "parts sent to FlattenResult");

            this.mInfo = TaskInfo.Default;
            this.mResults = flat.ToImmutableList();
            this.mParts = parts.ToImmutableList();
        }

        private FlattenResult(FlattenResult toCopy, PipelineLog log)
        {
            this.mResults = toCopy.Results;
            this.mParts = toCopy.Parts;
            this.mInfo = toCopy.TaskInfo.WithLog(log);
        }

        public ImmutableList<IMeshArea> Results => this.mResults;

        public ImmutableList<FlatPart> Parts => this.mParts;

        public TaskInfo TaskInfo => this.mInfo;

        /// <summary>
        /// Explicit, so the logged copy is reached only through IPipelineResult, and the original
        /// result is left as it was.
        /// </summary>
        IPipelineResult IPipelineResult.WithLog(PipelineLog log) => new FlattenResult(this, log);
    }

    public class FlatPart
    {
        private readonly string mName;
        private readonly ImmutableList<IMeshArea> mFlat;
        private readonly Material mMaterial;

        public string Name => this.mName;

        public ImmutableList<IMeshArea> Flat => this.mFlat;

        public Material Material => this.mMaterial;

        /// <summary>
        /// Each part needs a name, a material and at least one area; FlatteningThread skips parts
        /// that report no areas before they get here.
        /// </summary>
        public FlatPart(string name, IEnumerable<IMeshArea> flat, Material material)
        {
            Debugging.AssertString(name, "name sent to FlatPart");
            Debugging.AssertObject(flat, "flat sent FlatPart");
            Debugging.AssertCondition(flat.Any(), "empty flat sent to FlatPart");
            Debugging.AssertObject(material, "material sent to FlatPart");

            this.mName = name;
            this.mFlat = flat.ToImmutableList();
            this.mMaterial = material;
        }
    }
}
