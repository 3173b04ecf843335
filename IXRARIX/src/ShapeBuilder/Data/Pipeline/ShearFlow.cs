/*
 * Data types for the shear flow pipeline stage. ShearFlowInput bundles the load, flat parts,
 * custom locations, mesh, per-element info, base material and section properties. ShearFlowResult
 * carries either a list of ShearFlowPart results or a pipeline error, and WithLog copies it with a
 * log attached. ShearFlowLine is a part whose shown name is built from a label and a coordinate.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline {
    using System.Collections.Immutable;
    using System.Collections.Generic;
    using Core.Mesher;
    using Core.Pipeline;
    using Core.ShapeCalculator;
    using Core.Utility;
    using Core.Units;
    using IXRARIX.Data.Materials;
    using Data.Model;
    using Data.Loads;

    public class ShearFlowInput {
        readonly Load mLoad;
        readonly ImmutableList<FlatPart> mParts;
        readonly ShearFlowLocations mCustomLocations;
        readonly Mesh mMesh;
        readonly ImmutableList<ElementInfo> mElementInfo;
        readonly Material mBaseMaterial;
        readonly SimpleProperties mProperties;

        public Load Load => mLoad;
        public ImmutableList<FlatPart> Parts => mParts;
        public ShearFlowLocations CustomLocations => mCustomLocations;
        public Mesh Mesh => mMesh;
        public ImmutableList<ElementInfo> ElementInfo => mElementInfo;
        public Material BaseMaterial => mBaseMaterial;
        public SimpleProperties Properties => mProperties;

        public ShearFlowInput(Load load, IEnumerable<FlatPart> parts, ShearFlowLocations locations, Mesh mesh,
                              IReadOnlyList<ElementInfo> elementInfo, Material baseMaterial, SimpleProperties properties) {
            Debugging.AssertObject(load, "load sent to ShearFlowInput");
            Debugging.AssertObject(parts, "parts sent to ShearFlowInput");
            Debugging.AssertObject(locations, "locations sent to ShearFlowInput");
            Debugging.AssertObject(mesh, "mesh sent to ShearFlowInput");
            Debugging.AssertObject(elementInfo, "element info sent to ShearFlowInput");
            Debugging.AssertObject(baseMaterial, "baseMaterial sent to ShearFlowInput");
            Debugging.AssertObject(properties, $"{nameof(properties)} sent to {nameof(ShearFlowInput)}");

            mLoad = load;
            // Parts and element info are copied into immutable lists, so later changes to the
            // caller's collections don't reach the stored input.
            mParts = parts.ToImmutableList();
            mCustomLocations = locations;
            mMesh = mesh;
            mElementInfo = elementInfo.ToImmutableList();
            mBaseMaterial = baseMaterial;
            mProperties = properties;
        }
    }

    public class ShearFlowResult: IPipelineResult {
        readonly ImmutableList<ShearFlowPart> mResults;
        readonly TaskInfo      mTaskInfo;

        /// <summary>
        /// An error result leaves Results null, so readers must check for that before using the
        /// list.
        /// </summary>
        public ShearFlowResult(PipelineError error) {
            Debugging.AssertObject(error, "error sent to ShearFlowResult");

            mResults = null;
            mTaskInfo = new TaskInfo(error);
        }

        public ShearFlowResult(ImmutableList<ShearFlowPart> results) {
            Debugging.AssertObject(results, "results sent to ShearFlowResult");

            mResults = results;
            mTaskInfo = TaskInfo.Default;
        }

        /// <summary>
        /// Used only by WithLog. It shares the immutable result list and replaces only TaskInfo
        /// with a copy that carries the log.
        /// </summary>
        ShearFlowResult(ShearFlowResult toCopy, PipelineLog log) {
            mResults = toCopy.Results;
            mTaskInfo = toCopy.TaskInfo.WithLog(log);
        }

        public ImmutableList<ShearFlowPart> Results => mResults;
        public TaskInfo TaskInfo => mTaskInfo;

        IPipelineResult IPipelineResult.WithLog(PipelineLog log) => new ShearFlowResult(this, log);
    }

    public class ShearFlowPart {
        readonly string mName;
        readonly double mQx;
        readonly double mQy;
        readonly double mFvx;
        readonly double mFvy;

        public virtual string Name => mName;
        public double Qx => mQx;
        public double Qy => mQy;
        public double Fvx => mFvx;
        public double Fvy => mFvy;

        public ShearFlowPart(string name, double qx, double qy, double fvx, double fvy) {
            Debugging.AssertString(name, "name sent to ShearFlowPart");
            // Shear flows qx and qy must be non-negative, while the forces fvx and fvy are not
            // checked and may be signed.
            Debugging.AssertCondition(qx >= 0, "qx sent to ShearFlowPart");
            Debugging.AssertCondition(qy >= 0, "qy sent to ShearFlowPart");

            mName = name;
            mQx = qx;
            mQy = qy;
            mFvx = fvx;
            mFvy = fvy;
        }
    }

    public class ShearFlowLine: ShearFlowPart {
        readonly string mLabel;
        readonly double mCoordinate;

        /// <summary>
        /// The base gets the fixed string "name". Name is overridden below, so readers of Name
        /// never see it.
        /// </summary>
        public ShearFlowLine(string label, double coordinate, double qx, double qy, double fvx, double fvy) : base("name", qx, qy, fvx, fvy) {
            Debugging.AssertString(label, "label sent to ShearFlowLine");

            mLabel = label;
            mCoordinate = coordinate;
        }

        /// <summary>
        /// For label "x", this gives "x = " followed by the coordinate, formatted in the small
        /// length unit with its unit shown.
        /// </summary>
        public override string Name => $"{mLabel} = {Show(mCoordinate)}";

        static string Show(double v) => Unit.show(ETUnit.LENGTH_SMALL_UNIT, v, ETUnitFormat.NICE_UNIT, -1, ETShowUnit.SHOW_UNIT);
    }
}
