/*
 * Computes simple section properties for a whole cross-section and for each of its flat parts, as
 * a singleton pipeline thread. SimpleInput gathers the shapes, their flat mesh areas, the flat
 * parts and the base material into immutable lists. SimpleThread.DoIt checks these inputs and runs
 * SimpleCalculator on the whole section, then once per part, adding each part's result to the
 * section result through its builder. SimpleResult carries either those properties or the error of
 * a failed run, together with task info, and can be copied with a log attached.
 */
using System;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Threading;
    using Core.Engineering;
    using Core.Mesher;
    using Core.Pipeline;
    using Core.ShapeCalculator;
    using Core.Utility;
    using Data.Model;

    /// <summary>
    /// The constructor copies every sequence into an immutable list, so the thread reads lists that
    /// cannot change under it.
    /// </summary>
    public class SimpleInput
    {
        private readonly ImmutableList<StructuralSectionPart> mShapes;
        private readonly ImmutableList<IMeshArea> mFlat;
        private readonly ImmutableList<FlatPart> mParts;
        private readonly IXRARIX.Data.Materials.Material mBase;

        public ImmutableList<StructuralSectionPart> Shapes => mShapes;
        public ImmutableList<IMeshArea> Flat => mFlat;
        public ImmutableList<FlatPart> FlatParts => mParts;
        public IXRARIX.Data.Materials.Material BaseMaterial => mBase;

        public SimpleInput(IEnumerable<StructuralSectionPart> shapes, IEnumerable<IMeshArea> flat, IEnumerable<FlatPart> parts, IXRARIX.Data.Materials.Material baseMaterial)
        {
            Debugging.AssertObject(shapes, "shapes sent to SimpleInput");
            Debugging.AssertObject(flat, "flat sent to SimpleInput");
            Debugging.AssertObject(parts, "parts sent to SimpleInput");
            Debugging.AssertObject(baseMaterial, "base material sent to SimpleInput");
            mShapes = shapes.ToImmutableList();
            mFlat = flat.ToImmutableList();
            mParts = parts.ToImmutableList();
            mBase = baseMaterial;
        }
    }

    public class SimpleResult : IPipelineResult
    {
        private readonly SimpleProperties mResults;
        private readonly TaskInfo mInfo;

        /// <summary>
        /// A faulted result has null Results, so callers must look to TaskInfo for the error before
        /// reading properties.
        /// </summary>
        public SimpleResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to SimpleResult");
            mResults = null;
            mInfo = new TaskInfo(error);
        }

        public SimpleResult(SimpleProperties results)
        {
            Debugging.AssertObject(results, "results sent to SimpleResult");
            mResults = results;
            // A successful result starts with the default task info and no log.
            mInfo = IXRARIX.Core.Pipeline.TaskInfo.Default;
        }
        /// <summary>
        /// WithLog uses this constructor: it keeps the same results and attaches the log to a new
        /// TaskInfo.
        /// </summary>
        private SimpleResult(SimpleResult toCopy, PipelineLog log)
        {
            this.mResults = toCopy.Results;
            this.mInfo = toCopy.TaskInfo.WithLog(log);
        }

        public SimpleProperties Results => mResults;

        public TaskInfo TaskInfo => mInfo;

        IPipelineResult IPipelineResult.WithLog(IXRARIX.Core.Pipeline.PipelineLog log) => new SimpleResult(this, log);
    }

    public class SimpleThread : SBThread<SimpleInput, SimpleResult>
    {
        /// <summary>
        /// As with the other threads, Lazy creates one shared instance on first access.
        /// </summary>
        private static readonly Lazy<SimpleThread> mInstance = new Lazy<SimpleThread>(() => new SimpleThread());


        // Singleton functionality
        public static SimpleThread Instance => mInstance.Value;

        private SimpleThread()
        {
        }

        protected override sealed SimpleResult MakeFaultedTask(PipelineError error) => new SimpleResult(error);

        protected sealed override SimpleResult DoIt(SimpleInput input, EventTaskProgress progress, CancellationToken token)
        {
            // If either the shapes or the flat areas are empty, the run fails before any
            // calculation.
            if (!input.Shapes.Any() || !input.Flat.Any()) return Fail("No shapes to calculate simple properties for.");
            // At least one non-hole shape must use the base material; otherwise the run fails.
            if (!input.Shapes.Any(p => !p.IsAHole && p.Material.IsSameMaterial(input.BaseMaterial))) return Fail("Base material doesn't match any of the part materials.");
            // ThrowIfCancellationRequested is passed as a callback, so each call the calculator
            // makes can abort the run with OperationCanceledException.
            var result = SimpleCalculator.Calculate(input.Flat, input.BaseMaterial, progress, token.ThrowIfCancellationRequested);
            // Part properties are added only when parts exist; otherwise the whole-section result
            // is returned as calculated.
            if (input.FlatParts.Any())
            {
                progress.ProgressMessage = "Calculating part properties.";
                progress.Cycle = true;
                var builder = result.ToBuilder();
                foreach (var part in input.FlatParts)
                {
                    // Each part is calculated against the same base material as the whole section,
                    // and its properties are stored with its name and own material.
                    var partResult = SimpleCalculator.Calculate(part.Flat, input.BaseMaterial, progress, token.ThrowIfCancellationRequested);
                    builder.AddPart(new PartProperties(part.Name, part.Material, partResult));
                }

                // The builder is turned back into an immutable result so the returned properties
                // include every part.
                result = builder.ToImmutable();
            }
            return new SimpleResult(result);
        }
    }
}
