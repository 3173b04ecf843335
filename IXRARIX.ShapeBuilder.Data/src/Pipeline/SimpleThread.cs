/*
 * Runs the simple section-property calculation as a pipeline step. It validates the input,
 * computes properties for the whole flat model, and, when the input has separate parts, computes
 * each part's properties and attaches them to the whole-section result. Faulted runs are wrapped
 * in a SimpleResult through MakeFaultedTask.
 */
using System;
using System.Linq;

using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class SimpleThread : SBThread<SimpleInput, SimpleResult>
    {
        private SimpleThread()
        {
        }

        /// <summary>
        /// One shared instance, created on first access through Lazy; the private constructor
        /// prevents any other instance.
        /// </summary>
        public static SimpleThread Instance => mInstance.Value;
        private static readonly Lazy<SimpleThread> mInstance = new Lazy<SimpleThread>(() => { return new SimpleThread(); });

        protected override SimpleResult MakeFaultedTask(PipelineError error) { return new SimpleResult(error); }

        protected override SimpleResult DoIt(SimpleInput input, EventTaskProgress progress, System.Threading.CancellationToken token)
        {
            if (!input.Shapes.Any() || !input.Flat.Any())
            {
                return Fail("No shapes to calculate simple properties for.");
            }
            // At least one non-hole shape must have the base material, otherwise the calculation
            // stops here.
            if (!input.Shapes.Any(p => !p.IsAHole && p.Material.IsSameMaterial(input.BaseMaterial)))
            {
                return Fail("Base material doesn't match any of the part materials.");
            }

            // The cancellation check is passed as a callback, so the calculator can stop a long
            // run by throwing once the token is cancelled.
            SimpleProperties results = SimpleCalculator.Calculate(input.Flat, input.BaseMaterial, progress, token.ThrowIfCancellationRequested);

            if (input.FlatParts.Any())
            {
                progress.ProgressMessage = "Calculating part properties.";
                progress.Cycle = true;

                // Part results go into a builder seeded from the whole-section results and are
                // then frozen again. The returned result holds both the totals and each part's own
                // properties, computed against the same base material.
                SimpleProperties.Builder partBuilder = results.ToBuilder();
                foreach (FlatPart part in input.FlatParts)
                {
                    SimpleProperties partProperties = SimpleCalculator.Calculate(part.Flat, input.BaseMaterial, progress, token.ThrowIfCancellationRequested);
                    partBuilder.AddPart(new PartProperties(part.Name, part.Material, partProperties));
                }
                results = partBuilder.ToImmutable();
            }

            return new SimpleResult(results);
        }
    }
}
