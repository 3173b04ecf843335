using System.Collections.Immutable;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    /// <summary>
    /// Results of <see cref="AdvancedThread"/>.  Can either be an <see cref="AdvancedShapeAnalysis"/> that
    /// went well or not..
    /// </summary>
    public class AdvancedResult : IPipelineResult
    {
        /// <summary>
        /// ctor for a good result.
        /// </summary>
        public AdvancedResult(AdvancedShapeProperties properties, ShapeMeshResults meshResults)
        {
            Debugging.AssertObject(properties, "properties sent to AdvancedResult");
            Debugging.AssertObject(meshResults, "meshResults sent to AdvancedResult");

            Properties = properties;
            MeshResults = meshResults;
            // A good result carries the default TaskInfo; only the failed constructor stores an
            // error.
            TaskInfo = TaskInfo.Default;
        }

        /// <summary>
        /// ctor for a failed result.
        /// </summary>
        public AdvancedResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to AdvancedResult");

            // Both stay null on failure, so callers must check TaskInfo before using Properties or
            // MeshResults.
            Properties = null;
            MeshResults = null;
            TaskInfo = new TaskInfo(error);
        }

        private AdvancedResult(AdvancedResult toCopy, PipelineLog log)
        {
            Properties = toCopy.Properties;
            MeshResults = toCopy.MeshResults;
            // Results are shared with the copy; only the TaskInfo gets the log, so the original
            // stays unchanged.
            TaskInfo = toCopy.TaskInfo.WithLog(log);
        }

        /// <summary>
        /// Results of torsional constant, warping constant,
        /// shear center, and shear stress analysis.  <b>Can be null.</b>
        /// </summary>
        public AdvancedShapeProperties? Properties { get; }

        /// <summary>
        /// Results of warping analysis.  <b>Can be null.</b>
        /// </summary>
        public ShapeMeshResults? MeshResults { get; }

        /// <inheritdoc />
        public TaskInfo TaskInfo { get; }

        IPipelineResult IPipelineResult.WithLog(PipelineLog log)
        {
            return new AdvancedResult(this, log);
        }
    }
}
