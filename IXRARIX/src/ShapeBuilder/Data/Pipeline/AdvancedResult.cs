/*
 * Holds the outcome of the advanced shape analysis stage: either computed properties and mesh
 * results with a default TaskInfo, or a TaskInfo built from a pipeline error with both data fields
 * null. Attaching a log gives a new result and leaves this one unchanged.
 */
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{

    public class AdvancedResult : IPipelineResult
    {
        private readonly AdvancedShapeProperties mProperties;
        private readonly ShapeMeshResults mMeshResults;
        private readonly TaskInfo mTaskInfo;

        /// <summary>
        /// Failure form: Properties and MeshResults stay null, so TaskInfo carries the only
        /// information.
        /// </summary>
        public AdvancedResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to AdvancedResult");
            mProperties = null;
            mMeshResults = null;
            mTaskInfo = new TaskInfo(error);
        }

        public AdvancedResult(AdvancedShapeProperties properties, ShapeMeshResults meshResults)
        {
            Debugging.AssertObject(properties, "properties sent to AdvancedResult");
            Debugging.AssertObject(meshResults, "meshResults sent to AdvancedResult");
            mProperties = properties;
            mMeshResults = meshResults;
            mTaskInfo = TaskInfo.Default;
        }

        /// <summary>
        /// Used only by WithLog. It shares the same property and mesh objects and swaps in a
        /// TaskInfo that carries the log.
        /// </summary>
        private AdvancedResult(AdvancedResult toCopy, PipelineLog log)
        {
            mProperties = toCopy.Properties;
            mMeshResults = toCopy.MeshResults;
            mTaskInfo = toCopy.TaskInfo.WithLog(log);
        }

        public AdvancedShapeProperties Properties => mProperties;

        public ShapeMeshResults MeshResults => mMeshResults;

        public TaskInfo TaskInfo => mTaskInfo;

        IPipelineResult IPipelineResult.WithLog(PipelineLog log)
            => new AdvancedResult(this, log);
    }

}
