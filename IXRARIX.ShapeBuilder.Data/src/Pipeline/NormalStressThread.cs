/*
 * Computes normal stress at each corner of each mesh element for a section load, and switches to a
 * plastic solution when the elastic stresses pass yield. NormalStressThread.DoIt checks the
 * shear-center requirement and resolves the load into centroidal moments. It builds a QuadResult
 * per element from the combined axial and biaxial-bending formula, scaled by each element's
 * stiffness ratio. If plastic results are wanted and any corner exceeds its material's minimum
 * yield, PlasticNormalStress.CalcStress replaces those results. NormalStressInput and
 * NormalStressResult carry the data in and out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;

using IXRARIX.Core.Engineering;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Pipeline;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;

using IXRARIX.Data.Materials;

using IXRARIX.FEA.ShapeAnalysis;

using IXRARIX.ShapeBuilder.Data.Loads;

using static IXRARIX.Core.Utility.Debugging;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
   public class NormalStressInput
   {
      public Material BaseMaterial { get; }

      public IReadOnlyList<ElementInfo> ElementInfo { get; }

      public Mesh Mesh { get; }

      public SimpleProperties Properties { get; }

      public Load Load { get; }

      public ImmutablePoint3D ShearCenter { get; }

      public bool WantPlastic { get; }

      public NormalStressInput(Material baseMaterial, IReadOnlyList<ElementInfo> info, Mesh mesh, SimpleProperties props, Load load, IPoint3D sc, bool wantPlastic)
      {
         BaseMaterial = baseMaterial;
         ElementInfo = info;
         Mesh = mesh;
         Properties = props;
         Load = load;
         // A missing shear center is kept as null; DoIt requires it only for shear-center loads
         // with a nonzero P.
         ShearCenter = sc != null ? sc.ToImmutable() : null;
         WantPlastic = wantPlastic;
      }
   }

   public class NormalStressResult : IPipelineResult
   {
      public MeshResult Results { get; }

      public TaskInfo TaskInfo { get; }

      public NormalStressResult(PipelineError error)
      {
         AssertObject(error, nameof(error) + " sent to " + nameof(NormalStressResult));
         Results = null;
         TaskInfo = new TaskInfo(error);
      }

      public NormalStressResult(MeshResult results)
      {
         AssertObject(results, nameof(results) + " sent to " + nameof(NormalStressResult));
         Results = results;
         TaskInfo = TaskInfo.Default;
      }

      private NormalStressResult(NormalStressResult toCopy, PipelineLog log)
      {
         Results = toCopy.Results;
         TaskInfo = toCopy.TaskInfo.WithLog(log);
      }

      #region Implementation of IPipelineResult

      IPipelineResult IPipelineResult.WithLog(PipelineLog log)
      {
         return new NormalStressResult(this, log);
      }



      #endregion Implementation of IPipelineResult
   }

   public class NormalStressThread : SBThread<NormalStressInput, NormalStressResult>
   {
      public static NormalStressThread Instance => mInstance.Value;

      private NormalStressThread()
      {
         // for singleton
      }

      protected override NormalStressResult MakeFaultedTask(PipelineError error)
      {
         return new NormalStressResult(error);
      }

      protected override NormalStressResult DoIt(NormalStressInput input, EventTaskProgress progress, CancellationToken cancel)
      {
         // make sure the shear center needed for that load type is set
         if (input.Load.CoordinateSystem == ShapeLoadCoordinates.ShearCenter && input.Load.P.NotZero() && input.ShearCenter == null)
         {
            return Fail("The location of the shear center is unknown, please pick a different coordinate system for your load.");
         }

         // get load in Section coordinate system
         EngineShapeLoad load = input.Load.GetTotalMoments(input.ShearCenter?.X ?? 0.0, input.ShearCenter?.Y ?? 0.0, input.Properties.CentroidX, input.Properties.CentroidY, input.Properties.PrincipalAngle);

         // convert load in section coordinate system to normal stress and store in general results
         var mr = new MeshResult(input.Mesh, Enumerable.Range(0, input.Mesh.ElementCount).Select(plate => BuildQuad(plate, load, input)).ToImmutableList());

         // if we need to do iterative stress-strain analysis based on a parameterized material model go get new results now
         if (input.WantPlastic && Yielded(mr, input.ElementInfo))
         {
            // The plastic solver works from the same resolved load and input; a null return means
            // no distribution balances the load, and the task fails.
            mr = PlasticNormalStress.CalcStress(load, input, cancel);
            if (mr == null)
            {
               return Fail("No plastic stress distribution balances the load; it is beyond what the section can carry.");
            }
         }

         return new NormalStressResult(mr);
      }

      /// <summary>
      /// Each element's four corner values are tested against its material's FyMin, and the first
      /// value that exceeds it ends the scan. Element info and mesh results are indexed alike,
      /// element by element.
      /// </summary>
      private static bool Yielded(MeshResult mr, IReadOnlyList<ElementInfo> info)
      {
         // yield exists so check for yield using minimum values
         for (int ie = 0; ie < info.Count; ie++)
         {
            for (int inode = 0; inode < 4; inode++)
            {
               if (System.Math.Abs(mr.Value(ie, inode)) > MinYield(info[ie]))
               {
                  // yielded material exists
                  return true;
               }
            }
         }

         return false;
      }



      private static double MinYield(ElementInfo elementInfo)
      {
         // Materials without IYield report double.MaxValue, so they never trigger plastic
         // analysis.
         return elementInfo.Material is IYield yieldingMaterial ? yieldingMaterial.FyMin : double.MaxValue;
      }

      private static QuadResult BuildQuad(int iPlate, EngineShapeLoad load, NormalStressInput input)
      {
         // Folds the four corner stresses into QuadResult.Zero, each computed from that node's X
         // and Y and the element's stiffness ratio.
         return Enumerable.Range(0, 4).Aggregate(QuadResult.Zero, (result, inode) => result.With(inode, CombinedNormalStress(input.Mesh.Element(iPlate).Node(inode).X, input.Mesh.Element(iPlate).Node(inode).Y, input.Properties, load, Ratio(iPlate, input))));
      }

      private static double CombinedNormalStress(double x, double y, SimpleProperties props, EngineShapeLoad loads, double ratio)
      {
         // Pure Axial force part of calculation
         double axialPart = loads.P / props.Area;

         // transform x and y coordinates to centroidal technique from global
         double xc = x - props.CentroidX;
         double yc = y - props.CentroidY;

         //Moment part of calculation
         double denom = props.Ix * props.Iy - props.Ixy * props.Ixy;
         // Unsymmetric bending term: ((Mx·Iy + My·Ixy)·yc − (My·Ix + Mx·Ixy)·xc) / (Ix·Iy − Ixy²).
         // With P 100, A 10, Mx 50, My 0, Ix 100, Iy 200, Ixy 0, xc 1, yc 2 and ratio 2, the axial
         // part is 10, the moment part is 1 and the result is 22.
         double momentPart = (((loads.CentroidalMx * props.Iy) + (loads.CentroidalMy * props.Ixy))*yc / denom) - (((loads.CentroidalMy * props.Ix) + (loads.CentroidalMx * props.Ixy)) * xc / denom);

         return (axialPart + momentPart) * ratio;
      }

      private static double Ratio(int plate, NormalStressInput input)
      {
         // Ratio of element stiffness to base stiffness; E 200000 over a base of 100000 gives 2,
         // which doubles that element's stress.
         return input.ElementInfo[plate].Material.E / input.BaseMaterial.E;
      }

      /// <summary>
      /// Single instance created lazily behind Instance.
      /// </summary>
      private static Lazy<NormalStressThread> mInstance = new Lazy<NormalStressThread>(() => new NormalStressThread());
   }
}
