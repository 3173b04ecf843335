/*
 * Runs the advanced cross-section analysis on a background worker. DoIt first checks the flattened
 * model with Validate, then passes the mesh, the principal angle, I1 and centroid from the simple
 * results, the single flat area and the load to AdvancedShapeAnalysis.Run. A validation message or
 * an analysis error becomes a failed AdvancedResult; otherwise the properties and mesh results are
 * wrapped in a good one. QualifiesForAnalysis reuses the same checks so callers can ask
 * beforehand, and one shared instance is created lazily.
 */
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Pipeline;
using System.Threading;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    /// <summary>
    /// A background thread that runs the advanced analysis.
    /// </summary>
    public class AdvancedThread : SBThread<AdvancedInput, AdvancedResult>
    {
        /// <summary>
        /// The singleton <see cref="AdvancedThread"/>.
        /// </summary>
        public static AdvancedThread Instance
        {
            get
            {
                // mInstance is a Lazy, so the single instance is built on the first access to
                // Instance.
                return mInstance.Value;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain one.
        /// </summary>
        private AdvancedThread()
        {
        }

        /// <inheritdoc />
        protected override AdvancedResult MakeFaultedTask(PipelineError error)
        {
            return new AdvancedResult(error);
        }

        /// <summary>
        /// Actually do the analysis work.
        /// </summary>
        /// <param name="input">Needs to have a non-empty, fully meshed, flat area, and a simple analysis result.  Also needs a load.</param>
        protected override AdvancedResult DoIt(AdvancedInput input, EventTaskProgress progress, CancellationToken cancelToken)
        {
            // Validation guarantees exactly one area, so the Single() call below cannot throw.
            string? message = Validate(input.Flat);
            if (message != null)
            {
                return Fail(message);
            }


            // ThrowIfCancellationRequested is passed as a callback, so cancellation inside the
            // analysis surfaces as an OperationCanceledException rather than an error string.
            string? error = AdvancedShapeAnalysis.Run(input.Mesh, input.SimpleProperties.PrincipalAngle, input.SimpleProperties.I1, input.SimpleProperties.CentroidX, input.SimpleProperties.CentroidY,
                                         input.Flat.Single(), input.Load, progress, cancelToken.ThrowIfCancellationRequested, out var properties, out var meshResults);

            // A null string means success; any text is used as the failure message.
            if (error == null)
            {
                return new AdvancedResult(properties, meshResults);
            }
            else
            {
                return Fail(error);
            }
        }

        /// <summary>
        /// Determine if an area qualifies for advanced analysis.
        /// </summary>
        public static bool QualifiesForAnalysis(IReadOnlyList<IMeshArea> area)
        {
            return Validate(area) == null;
        }

        private static string? Validate(IReadOnlyList<IMeshArea> areas)
        {
            // Checks run in order (count, then embedded areas, then Poisson's ratio), and the
            // first failing rule supplies the message; two areas give ADV_ERROR even if one has Nu
            // of 1.5.
            if (areas.Count == 0)
            {
                return "There are no shapes to analyze.";
            }
            else if (areas.Count > 1)
            {
                return ADV_ERROR;
            }

            const double MIN_POISSON = 0.0;
            const double MAX_POISSON = 1.0;

            var area = areas[0];
            // An area with embedded areas gets the same message as several areas.
            if (area.EmbeddedAreas.Any())
            {
                return ADV_ERROR;
            }
            else if (area.Material.Nu < MIN_POISSON || area.Material.Nu > MAX_POISSON)
            {
                // Bounds are inclusive: Nu of 0 or 1 passes, 1.2 fails.
                return "Poisson's ratio must be between zero and one.";
            }
            else
            {
                return null;
            }
        }

        private const string ADV_ERROR = "Torsion section properties, shear stresses, and the warping function are only available for cross-sections with a single boundary and material.";

        private static Lazy<AdvancedThread> mInstance = new Lazy<AdvancedThread>(() => { return new AdvancedThread(); });
    }
}
