/*
 * Meshes flattened areas and tags each resulting element with a material, a display color and a
 * centroid. MeshingThread.DoIt checks the input: the ratio range, a non-empty model,
 * counterclockwise boundaries and clockwise holes. It then derives a maximum element area from the
 * refinement ratio and the total net area, prepares each area, and runs Mesher3D in the XY plane.
 * BuildResult takes the frozen mesh, finds every element's material by its centroid and gives each
 * material one color. ElementInfo, MeshingInput and MeshingResult are get-only carriers for the
 * data passed in and out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;

using IXRARIX.Core.Engineering;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;

using IXRARIX.Data.Materials;

using static IXRARIX.Core.Utility.Debugging;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
   /// <summary>
   /// Per-element record holding the display color, the material found at the element's centroid,
   /// and that centroid converted with ToImmutable.
   /// </summary>
   public class ElementInfo
   {
      public IXRARIXColor MaterialColor { get; }

      public Material Material { get; }

      public IPoint3D Centroid { get; }

      public ElementInfo(IXRARIXColor color, Material material, IPoint3D centroid)
      {
         AssertObject(color, nameof(color) + " sent to " + nameof(ElementInfo));
         AssertObject(material, nameof(material) + " sent to " + nameof(ElementInfo));
         AssertObject(centroid, nameof(centroid) + " sent to " + nameof(ElementInfo));
         MaterialColor = color;
         Material = material;
         Centroid = centroid.ToImmutable();
      }
   }

   public class MeshingInput
   {
      public ImmutableList<IMeshArea> FlatModel { get; }

      public SimpleProperties SimpleProperties { get; }

      public double MeshRefinementRatio { get; }

      public MesherOptions MesherOptions { get; }

      public MeshingInput(IEnumerable<IMeshArea> flatModel, SimpleProperties simpleProperties, double meshRatio, MesherOptions mesherOptions)
      {
         AssertObject(flatModel, nameof(flatModel) + " sent to " + nameof(MeshingInput));
         AssertObject(simpleProperties, nameof(simpleProperties) + " sent to " + nameof(MeshingInput));
         AssertObject(mesherOptions, "options sent to " + nameof(MeshingInput));
         // The areas are captured into an immutable list, so the meshing run works on a fixed set.
         FlatModel = flatModel.ToImmutableList();
         SimpleProperties = simpleProperties;
         MeshRefinementRatio = meshRatio;
         MesherOptions = mesherOptions;
      }

   }

   public class MeshingResult : IPipelineResult
   {
      public IReadOnlyList<ElementInfo> ElementInfo { get; }

      public Mesh Results { get; }

      public TaskInfo TaskInfo { get; }

      /// <summary>
      /// Failure form: it has no mesh and no element info, only a TaskInfo built from the error.
      /// </summary>
      public MeshingResult(PipelineError error)
      {
         AssertObject(error, nameof(error) + " sent to " + nameof(MeshingResult));

         Results = null;
         ElementInfo = null;
         TaskInfo = new TaskInfo(error);
      }

      /// <summary>
      /// Success form: the mesh must already be frozen, and BuildResult supplies one info entry per
      /// mesh element, in element order.
      /// </summary>
      public MeshingResult(Mesh results, ImmutableArray<ElementInfo> info)
      {

         AssertObject(results, nameof(results) + " sent to " + nameof(MeshingResult));
         AssertCondition(results.IsFrozen, nameof(results) + " should be frozen in " + nameof(MeshingResult));
         AssertObject(info, nameof(info) + " sent to " + nameof(MeshingResult));

         Results = results;
         ElementInfo = info;
         TaskInfo = TaskInfo.Default;
      }

      /// <summary>
      /// Used by WithLog: it keeps the same mesh and element info and replaces only the log inside
      /// TaskInfo.
      /// </summary>
      private MeshingResult(MeshingResult toCopy, PipelineLog log)
      {
         Results = toCopy.Results;
         ElementInfo = toCopy.ElementInfo;
         TaskInfo = toCopy.TaskInfo.WithLog(log);
      }

      #region Implementation of IPipelineResult

      IPipelineResult IPipelineResult.WithLog(PipelineLog log)
      {
         return new MeshingResult(this, log);
      }
      #endregion
   }

   public class MeshingThread : SBThread<MeshingInput, MeshingResult>
   {
      public static MeshingThread Instance => mInstance.Value;

      private MeshingThread()
      {
         // for singleton
      }

      protected override MeshingResult MakeFaultedTask(PipelineError error)
      {
         return new MeshingResult(error);
      }

      protected override MeshingResult DoIt(MeshingInput input, EventTaskProgress progress, CancellationToken cancel)
      {
         //Check that none of the share inputs are broken
         if (input.MeshRefinementRatio < 0.0 || input.MeshRefinementRatio > 10.0)
         {
            return Fail("Mesh refinement ratio must be between 0 and 10");
         }

         if (!input.FlatModel.Any())
         {
            return Fail("No model to mesh");
         }

         // Outer boundaries must run counterclockwise and holes clockwise; a mismatch in either
         // fails the task before any meshing.
         if (!input.FlatModel.All(shape => !shape.Boundary.HasClockwiseOrdering))
         {
            return Fail("Boundaries should have counter-clockwise point ordering.");
         }

         if (!input.FlatModel.SelectMany(s => s.Holes).All(h => h.HasClockwiseOrdering))
         {
            return Fail("Holes should have clockwise point ordering.");
         }

         // Net area adds up each boundary's area minus its holes; a boundary of 100 with a hole of
         // 20 gives 80.
         double flatModelArea = input.FlatModel.Sum(m => m.Boundary.Area - m.Holes.Sum(h => h.Area));

         double maxElementArea = CalculateMaxAreaFromRatio(input.MeshRefinementRatio, flatModelArea);

         // Each area becomes a MeshArea that carries the shared maximum element area, plus options
         // that CheckSegment may tighten for very thin areas.
         var prepped = input.FlatModel.Select(a => MeshArea.FromIMeshArea(a).Tee(x =>
         {
            MesherOptions options = CheckSegment(x, maxElementArea, input.MesherOptions);
            x.MeshElementMaximumArea = maxElementArea;
            x.SetOptions(options);
         })).ToList();
         // The tolerance comes from the area with the smallest extent but never drops below 1e-5;
         // a 200 by 50 area gives 5e-7, which is raised to 1e-5.
         double meshTolerance = Math.Max(prepped.Min(s => CalculateMeshTolerance(s)), 1e-5);

         var mesher = new Mesher3D(prepped, meshTolerance, Cartesian.XY)
         {
            ProgressReporter = progress
         };

         // A false return from MeshIt fails the task; cancellation reaches the mesher as the
         // token's ThrowIfCancellationRequested.
         if (!mesher.MeshIt(cancel.ThrowIfCancellationRequested, out Mesh meshResult))
         {
            return Fail("Meshing Failed");
         }

         // The mesh is frozen before the result is built because the MeshingResult constructor
         // asserts that the mesh is frozen.
         meshResult.Freeze();
         if (meshResult.ElementCount == 0 || meshResult.NodeCount == 0)
         {
            return Fail("Meshing resulted in an empty mesh.");
         }

         return BuildResult(meshResult, input);
      }

      private MeshingResult BuildResult(Mesh mesh, MeshingInput input)
      {
         // create ElementInfo for each element in the mesh

         // Random colors and the dictionary that will hold colors until a material has been found for all elements. This allows unique colors to be assigned to each material
         var random = new Random();
         // Colors are keyed through EqualMaterials, so materials that compare equal under it share
         // one color.
         var colors = new Dictionary<Material, IXRARIXColor>(EqualMaterials.Instance);

         // Nested functions to allow us to do that
         byte RandomByte() => (byte)random.Next(0, 255);
         // For a new material, the candidates are its own color with alpha scaled by 1.0, 0.6, 0.4
         // and 0.2, so alpha 255 gives 255, 153, 102 and 51. The first candidate no other material
         // holds is taken; if all are held, a random opaque color is used.
         IXRARIXColor AssignColorNext(Material material)
         {
            if (colors.TryGetValue(material, out IXRARIXColor color))
            {
               return color;
            }

            // If the material doesn't have a color yet, find a variance of its existing color that doesn't exist yet
            IXRARIXColor newColor = new double[] { 1.0, 0.6, 0.4, 0.2 }.Enumerate()
               .Select(factor => IXRARIXColor.FromArgb((byte)(material.Color.A * factor), material.Color.R, material.Color.G, material.Color.B))
               .FirstOrDefault(c => !colors.Any(x => x.Value == c)) ?? GetRandomColor();

            colors.Add(material, newColor);
            return newColor;
         }

         // Draws opaque random colors until one appears that no material holds yet; the loop ends
         // only when such a color is drawn.
         IXRARIXColor GetRandomColor()
         {
            // get a new color
            IXRARIXColor AssignRandom()
            {
               return IXRARIXColor.FromArgb(255, RandomByte(), RandomByte(), RandomByte());
            }

            // get random colors until one that isn't taken is found
            IXRARIXColor newColor;
            do
            {
               newColor = AssignRandom();
            } while (!ColorIsAvailable(newColor));

            return newColor;
         }

         bool ColorIsAvailable(IXRARIXColor color) => !colors.Any(x => x.Value == color);

         // Returns the generated ElementInfo
         ElementInfo ProcessPlate(MeshElement plate)
         {
            // The material comes from the centroid of the element's corner points, so
            // DetermineMaterial succeeds only if that centroid falls inside some area.
            Point3D centroid = plate.CornerPoints.Centroid();
            Material mat = DetermineMaterial(centroid, input);
            return new ElementInfo(AssignColorNext(mat), mat, centroid);
         }

         return new MeshingResult(mesh, mesh.Elements.Select(ProcessPlate).ToImmutableArray());
      }

      private static Material DetermineMaterial(IPoint3D centroid, MeshingInput input)
      {
         // The element's centroid picks the area that contains it and lies in none of its holes.
         // First throws if no area qualifies. A centroid lying inside embedded sub-areas takes
         // the material of the smallest, the innermost where embeds nest.
         IMeshArea mainArea = input.FlatModel.First(m => m.Boundary.IsPointContained(centroid, true) && (!m.Holes.Any(h => h.IsPointContained(centroid, false))));
         IMeshMaterial useMaterial = mainArea.Material;
         ISubMeshArea hole = mainArea.EmbeddedAreas.Where(ee => ee.Boundary.IsPointContained(centroid, true)).OrderBy(ee => ee.Boundary.Area).FirstOrDefault();
         if (hole != null)
         {
            useMaterial = hole.Material;
         }
         // The chosen material must be of type Material; any other IMeshMaterial throws.
         return useMaterial as Material ?? throw new IXRARIXException("Unexpected material in MeshingThread.");
      }

      private static double CalculateMeshTolerance(IMeshArea shape)
      {
         return Math.Min(shape.Boundary.MaximumLengthX, shape.Boundary.MaximumLengthY) / 1e8;
      }

      /// <summary>
      /// Maximum element area is shapeArea / (25·e^(0.6·ratio)). On an area of 100, ratio 0 gives 4
      /// and ratio 10 gives about 0.0099, so higher ratios mesh finer.
      /// </summary>
      public static double CalculateMaxAreaFromRatio(double ratio, double shapeArea)
      {
         double divideBy = 25.0 * Math.Exp(0.6 * ratio);
         return shapeArea / divideBy;
      }

      /// <summary>
      /// Custom options are returned unchanged. With default options, an area whose shortest side
      /// is under a hundredth of sqrt(0.5·max) gets a segment constraint spacing of a tenth of that
      /// length. For max 4 that length is about 1.414, so a side shorter than about 0.01414 sets a
      /// spacing of about 0.1414.
      /// </summary>
      private static MesherOptions CheckSegment(IMeshArea area, double max, MesherOptions options)
      {
         if (options != MesherOptions.Default)
         {
            return options;
         }

         double minDim = Math.Sqrt(0.5 * max);
         if (minDim / area.Boundary.ShortestSide > 100.0)
         {
            return options.WithSegmentConstraintSpacing(minDim / 10.0);
         }

         return options;
      }

      /// <summary>
      /// Single instance created lazily behind Instance; the private constructor stops other code
      /// from making more.
      /// </summary>
      private static Lazy<MeshingThread> mInstance = new Lazy<MeshingThread>(() => new MeshingThread());
   }
}
