/*
 * Runs the flattening stage as one shared worker. It checks the input and flattens every shape
 * together with the flattener chosen by AutoFlatten. When there is more than one solid shape, it
 * then flattens each solid together with all holes to give per-part results. Failures become
 * FlattenResult errors through Fail, and cancellation reaches the flatteners as a callback.
 */
namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;    
    using System.Linq;
    using System.Threading;
    using IXRARIX.ShapeBuilder.Data.Model;
    using IXRARIX.ShapeBuilder.Data.Flattening;
    using IXRARIX.Core.Mesher;
    using IXRARIX.Core.Pipeline;
    using IXRARIX.Core.Utility;

    public class FlatteningThread : SBThread<FlattenInput, FlattenResult>
    {
        /// <summary>
        /// Lazy builds the single instance on first use of Instance, and its default mode lets only
        /// one thread create it.
        /// </summary>
        private static Lazy<FlatteningThread> mInstance = new Lazy<FlatteningThread>(() => new FlatteningThread());

        public static FlatteningThread Instance => mInstance.Value;

        private FlatteningThread()
        {
        }

        protected override FlattenResult MakeFaultedTask(PipelineError error)
        {
            return new FlattenResult(error);
        }

        protected override FlattenResult DoIt(FlattenInput copy, EventTaskProgress progress, CancellationToken cancelToken)
        {
            var shapes = copy?.Shapes;
            // A list holding only holes counts as empty, because there is nothing solid to
            // flatten.
            if (shapes == null || !shapes.Any(s => !s.IsAHole))
                return this.Fail("No shapes to flatten.");

            var result = FlattenAll(shapes, copy, progress, cancelToken);
            if (result.Error != null)
                return Fail(result.Error);
            if (result.Item.Count == 0)
                return Fail("No meshed areas were created");

            var parts = new List<FlatPart>();
            // Per-part flattening runs only with two or more solid shapes, so with one solid Parts
            // stays empty. For solids A and B with hole H, A is flattened with H and A, then B
            // with H and B, always by AutoFlattener.
            if (shapes.Count(s => !s.IsAHole) > 1)
            {
                progress.ProgressMessage = "Flattening parts";
                progress.Cycle = true;

                var holes = shapes.Where(s => s.IsAHole).ToList();
                foreach (var shape in shapes.Where(s => !s.IsAHole))
                {
                    var flat = AutoFlattener.Flatten(holes.Append(shape).ToList(), null, cancelToken.ThrowIfCancellationRequested);
                    // A part whose flattening reports no areas is skipped, while any other error
                    // fails the whole task.
                    if (flat.Error == "Flattener failed to produce any areas to be meshed")
                        continue;

                    if (flat.Error != null)
                        return this.Fail(flat.Error);
                    parts.Add(new FlatPart(PartName(shape), flat.Item, shape.Material));
                }
            }

            return new FlattenResult(result.Item, parts);
        }

        private static String PartName(StructuralSectionPart part)
        {
            // For an ArrayPart, the lambda adds the counts when either one is above 1, so a 3 by 1
            // array named Beam becomes "Beam (3x1)". Other parts keep their own name.
            return (part as ArrayPart)?.Map(p => p.Count1 > 1 || p.Count2 > 1
                                                 ? $"{p.Name} ({p.Count1}x{p.Count2})"
                                                 : p.Name) ?? part.Name;
        }

        private static Return<IReadOnlyList<IMeshArea>> FlattenAll(IReadOnlyList<IStructuralSectionPart> toFlatten, FlattenInput copy, EventTaskProgress progress, CancellationToken cancelToken)
        {
            // The token's ThrowIfCancellationRequested is passed as the callback, so a flattener
            // that calls it stops with an OperationCanceledException once cancellation is
            // requested.
            return GetFlattener(copy.AutoFlatten)(toFlatten, progress, cancelToken.ThrowIfCancellationRequested);
        }

        internal static Func<IReadOnlyList<IStructuralSectionPart>, TaskProgress, Action, Return<IReadOnlyList<IMeshArea>>> GetFlattener(bool auto)
        {
            if (auto)
                return AutoFlattener.Flatten;
            else
                return ManualFlattener.Flatten;
        }
    }
}
