/*
 * Runs the advanced torsion, shear stress and warping analysis on one shared pipeline thread. DoIt
 * first checks that the flattened input is exactly one area with no embedded areas and a Poisson's
 * ratio in range, and turns any message into a failed result. Otherwise it hands the mesh, simple
 * properties and load to AdvancedShapeAnalysis.Run and wraps the outputs. QualifiesForAnalysis
 * exposes the same check, so callers can test input without running the analysis.
 */
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class AdvancedThread : SBThread<AdvancedInput, AdvancedResult>
    {
        /// <summary>
        /// One lazily created instance serves every caller; the private constructor keeps it the
        /// only one.
        /// </summary>
        private static Lazy<AdvancedThread> mInstance = new Lazy<AdvancedThread>(() => new AdvancedThread());
        public static AdvancedThread Instance => mInstance.Value;

        private AdvancedThread() { }

        protected override AdvancedResult MakeFaultedTask(PipelineError error)
            => new AdvancedResult(error);

        protected override AdvancedResult DoIt(AdvancedInput input, EventTaskProgress progress, CancellationToken cancelToken)
        {
            var err = Validate(input.Flat);
            if (err != null)
                return Fail(err);

            // Single() cannot throw here because Validate has already required exactly one area.
            // Passing ThrowIfCancellationRequested lets the analysis stop by exception once the
            // token is cancelled.
            var status = AdvancedShapeAnalysis.Run(
                input.Mesh, input.SimpleProperties.PrincipalAngle, input.SimpleProperties.I1, input.SimpleProperties.CentroidX, input.SimpleProperties.CentroidY,
                input.Flat.Single(), input.Load,
                progress, cancelToken.ThrowIfCancellationRequested,
                out var p, out var m);

            // A null status means success; any other string is the error message.
            return status == null ? new AdvancedResult(p, m) : Fail(status);
        }

        public static bool QualifiesForAnalysis(IReadOnlyList<IMeshArea> area)
            => Validate(area) == null;

        /// <summary>
        /// Returns null when the areas qualify, otherwise a user-facing message. The checks run in
        /// order, so an empty list reports "no shapes" before any other rule is tried.
        /// </summary>
        private static string Validate(IReadOnlyList<IMeshArea> areas)
        {
            if (areas.Count == 0)
                return "There are no shapes to analyze.";

            if (areas.Count > 1)
                return "Torsion section properties, shear stresses, and the warping function are only available for cross-sections " +
                    "with a single boundary and material.";

            var single = areas[0];
            if (single.EmbeddedAreas.Any())
                return "Torsion section properties, shear stresses, and the warping function are only available for cross-sections " +
                    "with a single boundary and material.";

            // Bounds are inclusive: 0, 0.3 and 1 pass, while -0.1 or 1.2 fail.
            if (single.Material.Nu < 0 || single.Material.Nu > 1)
                return "Poisson's ratio must be between zero and one.";

            return null;
        }
    }

}
