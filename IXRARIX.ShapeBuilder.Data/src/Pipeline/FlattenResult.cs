/*
 * Holds the outcome of the flattening stage. On success it carries the combined flat mesh areas
 * and a per-part breakdown, where each FlatPart has a name, its areas and a material. On failure
 * both lists are null and TaskInfo carries the error. WithLog makes a copy that shares the same
 * lists and attaches the log to TaskInfo.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.Data.Materials;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    /// <summary>
    /// Stuff needed from <see cref="FlatteningThread"/> when completed (or not).
    /// </summary>
    public class FlattenResult : IPipelineResult
    {
        /// <summary>
        /// ctor for a successful result.
        /// </summary>
        /// <param name="flat"><see cref="Results"/></param>
        /// <param name="parts"><see cref="Parts"/></param>
        public FlattenResult(IEnumerable<IMeshArea> flat, IEnumerable<FlatPart> parts)
        {
            Debugging.AssertObject(flat, "flat sent to FlattenResult");
            // A successful result must have at least one flat area; failures use the error
            // constructor instead.
            Debugging.AssertCondition(flat.Any(), "empty flat sent to FlattenResult");
            Debugging.AssertObject(parts, "parts sent to FlattenResult");

            // Success uses the default task info; only the error constructor builds one from an
            // error.
            TaskInfo = TaskInfo.Default;
            Results = ImmutableList.ToImmutableList(flat);
            Parts = ImmutableList.ToImmutableList(parts);
        }

        /// <summary>
        /// ctor for an error result.
        /// </summary>
        /// <param name="error">The pipeline error.</param>
        public FlattenResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to FlattenResult");

            TaskInfo = new TaskInfo(error);
            // Both lists are null on failure, so readers must check for null before use.
            Results = null;
            Parts = null;
        }

        private FlattenResult(FlattenResult toCopy, PipelineLog log)
        {
            // The immutable lists are shared with the original; only TaskInfo is replaced with one
            // carrying the log.
            Results = toCopy.Results;
            Parts = toCopy.Parts;
            TaskInfo = toCopy.TaskInfo.WithLog(log);
        }


        /// <summary>
        /// The results.  <b>Can be null.</b>
        /// </summary>
        public ImmutableList<IMeshArea>? Results { get; }

        /// <summary>
        /// Per-part breakdown, null exactly when Results is null, given the two public
        /// constructors.
        /// </summary>
        public ImmutableList<FlatPart>? Parts { get; }

        /// <inheritdoc />
        public TaskInfo TaskInfo { get; }

        IPipelineResult IPipelineResult.WithLog(PipelineLog log)
        {
            return new FlattenResult(this, log);
        }
    }

    /// <summary>
    /// One named part of the model, reduced to its flat mesh areas and paired with its material.
    /// </summary>
    public class FlatPart
    {
        public string Name { get; }

        public ImmutableList<IMeshArea> Flat { get; }

        public Material Material { get; }
        public FlatPart(string name, IEnumerable<IMeshArea> flat, Material material)
        {
            Debugging.AssertString(name, "name sent to FlatPart");
            Debugging.AssertObject(flat, "flat sent FlatPart");
            // A part must contribute at least one flat area.
            Debugging.AssertCondition(flat.Any(), "empty flat sent to FlatPart");
            Debugging.AssertObject(material, "material sent to FlatPart");

            Name = name;
            // Copied into an immutable list, so later changes to the caller's sequence do not
            // reach the part.
            Flat = ImmutableList.ToImmutableList(flat);
            Material = material;
        }
    }
}
