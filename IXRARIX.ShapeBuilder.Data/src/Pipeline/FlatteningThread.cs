/*
 * Turns a section's structural parts into flat mesh areas, first for the whole set and then, when
 * there are several solid parts, once for each solid part together with every hole. DoIt fails
 * unless at least one non-hole part exists. It then runs the flattener chosen by the input's
 * AutoFlatten flag, whose areas become the main result, and lists the per-part flats beside them
 * as FlatParts. The single instance is created lazily on first access to Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;

using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.Utility;

using IXRARIX.ShapeBuilder.Data.Flattening;
using IXRARIX.ShapeBuilder.Data.Model;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
   public class FlatteningThread : SBThread<FlattenInput, FlattenResult>
   {
      public static FlatteningThread Instance => mInstance.Value;

      private FlatteningThread()
      {
         // for singleton
      }

      protected override FlattenResult MakeFaultedTask(PipelineError error)
      {
         return new FlattenResult(error);
      }

      protected override FlattenResult DoIt(FlattenInput copy, EventTaskProgress progress, CancellationToken cancelToken)
      {
         ImmutableList<StructuralSectionPart> shapes = copy?.Shapes;
         // Holes alone cannot be flattened, so a null input, an empty list or a list holding only
         // holes fails before any flattener runs.
         if (shapes == null || !shapes.Any(s => !s.IsAHole))
         {
            return Fail("No shapes to flatten.");
         }

         Return<IReadOnlyList<IMeshArea>> flatResult = Flatten(shapes, copy, progress, cancelToken);
         if (flatResult.Error != null)
         {
            return Fail(flatResult.Error);
         }
         if (flatResult.Item.Count == 0)
         {
            return Fail("No meshed areas were created");
         }

         var flatModels = new List<FlatPart>();
         // With just one solid part the per-part list stays empty, because the whole-model flatten
         // already covers that part.
         if (shapes.Count(s => !s.IsAHole) > 1)
         {
            progress.ProgressMessage = "Flattening parts";
            progress.Cycle = true;
            // For each shape create the flat thing, include all holes. if a flat results an error other than nothing to mesh, return the error. otherwise append it to the list of flat items
            List<StructuralSectionPart> holes = shapes.Where(s => s.IsAHole).ToList();
            foreach (StructuralSectionPart toUse in shapes.Where(s => !s.IsAHole))
            {
               // Per-part flattening calls AutoFlattener whichever flattener the whole-model pass
               // used, passes no progress object, and checks cancellation through the token's
               // ThrowIfCancellationRequested.
               Return<IReadOnlyList<IMeshArea>> subResult = AutoFlattener.Flatten(holes.Append(toUse).ToList(), null, cancelToken.ThrowIfCancellationRequested);
               // A part that yields no meshable areas is skipped rather than failing the run; any
               // other error ends the whole task.
               if (subResult.Error == "Flattener failed to produce any areas to be meshed")
               {
                  continue;
               }
               if (subResult.Error != null)
               {
                  return Fail(subResult.Error);
               }
               flatModels.Add(new FlatPart(PartName(toUse), subResult.Item, toUse.Material));
            }
         }

         return new FlattenResult(flatResult.Item, flatModels);
      }

      private static string PartName(StructuralSectionPart part)
      {
         // Array parts repeated in either direction get their counts appended, so Name with Count1
         // 3 and Count2 2 becomes "Name (3x2)"; a 1x1 array or any other part keeps its plain
         // name.
         return (part as ArrayPart)?.Map(p => (p.Count1 > 1 || p.Count2 > 1) ? $"{p.Name} ({p.Count1}x{p.Count2})" : p.Name) ?? part.Name;
      }

      private static Return<IReadOnlyList<IMeshArea>> Flatten(IReadOnlyList<IStructuralSectionPart> toFlatten, FlattenInput copy, EventTaskProgress progress, CancellationToken cancelToken)
      {
         return SelectFlatteningFunction(copy.AutoFlatten)(toFlatten, progress, cancelToken.ThrowIfCancellationRequested);
      }

      /// <summary>
      /// Returns AutoFlattener when auto is true and ManualFlattener otherwise, both wrapped in the
      /// same delegate type so callers can invoke either the same way.
      /// </summary>
      internal static System.Func<IReadOnlyList<IStructuralSectionPart>, TaskProgress, System.Action, Return<IReadOnlyList<IMeshArea>>> SelectFlatteningFunction(bool auto)
      {
         return auto ? (System.Func<IReadOnlyList<IStructuralSectionPart>, TaskProgress, System.Action, Return<IReadOnlyList<IMeshArea>>>)(
            (toFlatten, taskProgress, cancel) => AutoFlattener.Flatten(toFlatten, taskProgress, cancel)
         ) : (input, taskProgress, cancel) => ManualFlattener.Flatten(input, taskProgress, cancel);
      }

      private static Lazy<FlatteningThread> mInstance = new Lazy<FlatteningThread>(() => new FlatteningThread());
   }
}
