/*
 * Computes the normal stress at the four corners of every mesh element under a section load, and
 * can switch to a plastic distribution. NormalStressInput bundles the mesh, per-element info,
 * section properties, load, base material and optional shear center. DoIt turns the load into
 * total moments and builds an elastic QuadResult per element, scaled by each element's stiffness
 * ratio. If plastic results are wanted and any corner is over its material's minimum yield,
 * PlasticNormalStress.CalcStress replaces the elastic result, and a null from it becomes a
 * failure. NormalStressResult holds either the MeshResult or an error inside TaskInfo.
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
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Usefuls;
using IXRARIX.Data.Materials;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Loads;


namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    public class NormalStressInput
    {
        private readonly bool wantPlastic;
        public Material BaseMaterial { get;}
        public IReadOnlyList<ElementInfo> ElementInfo { get; }
        public Mesh                       Mesh        { get; }
        public SimpleProperties           Properties  { get; }
        public Load                       Load        { get; }
        public ImmutablePoint3D           ShearCenter { get; }
        public bool                       WantPlastic => wantPlastic;

        public NormalStressInput(Material baseMaterial, IReadOnlyList<ElementInfo> info, Mesh mesh,
                                 SimpleProperties props, Load load, IPoint3D sc, bool wantPlastic)
        {
            BaseMaterial = baseMaterial;
            ElementInfo  = info;
            Mesh         = mesh;
            Properties   = props;
            Load         = load;
            // A null shear center stays null and means its location is unknown; otherwise it is
            // stored as an immutable point.
            ShearCenter  = sc?.ToImmutable();
            this.wantPlastic = wantPlastic;
        }
    }

    public class NormalStressThread : SBThread<NormalStressInput,NormalStressResult>
    {
        static NormalStressThread() => mInstance = new Lazy<NormalStressThread>(() => new NormalStressThread());

        private NormalStressThread() {}

        public static NormalStressThread Instance => mInstance.Value;
        private static Lazy<NormalStressThread> mInstance;

        protected override NormalStressResult MakeFaultedTask(PipelineError error) => new NormalStressResult(error);

        protected override NormalStressResult DoIt(NormalStressInput input, EventTaskProgress progress,
                                                   CancellationToken cancel)
        {
            // A missing shear center is an error only for a shear-center load with a nonzero P; in
            // every other case the center falls back to 0,0 below.
            if (input.Load.CoordinateSystem == ShapeLoadCoordinates.ShearCenter 
             && input.Load.P.NotZero() && input.ShearCenter == null)
            {
                return Fail("The location of the shear center is unknown, please pick a different coordinate system for your load.");
            }

            var load = input.Load.GetTotalMoments(input.ShearCenter?.X ?? 0, 
                                                      input.ShearCenter?.Y ?? 0, 
                                                      input.Properties.CentroidX,
                                                      input.Properties.CentroidY,
                                                      input.Properties.PrincipalAngle);

            // Builds one QuadResult per element index from 0 to ElementCount-1, so the indexes
            // line up with ElementInfo.
            var mr = new MeshResult(input.Mesh, Enumerable
                                                    .Range(0, input.Mesh.ElementCount)
                                                    .Select(plate => BuildQuad(plate, load, input))
                                                    .ToImmutableList());

            // Yield is only checked when plastic results are wanted, so mr can only be null after
            // the plastic calculation.
            if (input.WantPlastic && Yielded(mr, input.ElementInfo))
                mr = PlasticNormalStress.CalcStress(load, input, cancel);
            if (mr == null)
                return Fail("No plastic stress distribution balances the load; it is beyond what the section can carry.");

            return new NormalStressResult(mr);
        }

        /// <summary>
        /// Returns true at the first corner whose absolute stress is over that element's minimum
        /// yield. Materials without IYield return double.MaxValue, so they never count as yielded.
        /// </summary>
        private static bool Yielded(MeshResult mr, IReadOnlyList<ElementInfo> info)
        {
            for (var i = 0; i < info.Count; i++)
                for (var j = 0; j < 4; j++)
                {
                    if (Math.Abs(mr.Value(i, j, false)) > MinYield(info[i]))
                        return true;
                }

            return false;
        }

        private static double MinYield(ElementInfo elementInfo)
        {
            if (elementInfo.Material is IYield yield)
                return yield.FyMin;
            return double.MaxValue;
        }

        private static QuadResult BuildQuad(int iPlate, EngineShapeLoad load, NormalStressInput input)
        {
            // Starts from QuadResult.Zero and folds in corners 0 to 3, setting each corner's
            // stress in turn.
            return Enumerable.Range(0, 4).Aggregate(QuadResult.Zero, (result, inode) =>
            {
                var node  = input.Mesh.Element(iPlate).Node(inode);
                var value = CombinedNormalStress(node.X, node.Y, input.Properties, load,
                                                            Ratio(iPlate, input));

                return result.With(inode, value);
            });
        }

        /// <summary>
        /// Bending about both axes uses the product of inertia and distances from the centroid.
        /// When Ixy is 0 it reduces to P/A + Mx·dY/Ix − My·dX/Iy. For example, P=10 and A=5 give 2,
        /// and Mx=100, Ix=50, dY=2 add 4, for 6 before the ratio is applied.
        /// </summary>
        private static double CombinedNormalStress(double x, double y, SimpleProperties props,
                                                   EngineShapeLoad loads, double ratio)
        {
            var stress = loads.P / props.Area;
            var dX     = x - props.CentroidX;
            var dY     = y - props.CentroidY;

            var denom = props.Ix * props.Iy - props.Ixy * props.Ixy;

            stress += ((loads.CentroidalMx * props.Iy + loads.CentroidalMy * props.Ixy) * dY -
                       (loads.CentroidalMy * props.Ix + loads.CentroidalMx * props.Ixy) * dX) / denom;
            return stress * ratio;
        }

        /// <summary>
        /// The element's modulus over the base modulus; 200 over 25 gives 8, so stresses in the
        /// stiffer element are scaled up eightfold.
        /// </summary>
        private static double Ratio(int plate, NormalStressInput input)
        {
            return input.ElementInfo[plate].Material.E / input.BaseMaterial.E;
        }
    }

    public class NormalStressResult : IPipelineResult
    {
        /// <summary>
        /// On failure Results stays null and TaskInfo carries the error.
        /// </summary>
        public NormalStressResult(PipelineError error)
        {
            Debugging.AssertObject(error, "error sent to NormalStressResult");
            Results = null;
            TaskInfo = new TaskInfo(error);
        }

        public NormalStressResult(MeshResult results)
        {
            Debugging.AssertObject(results, "results sent to NormalStressResult");
            Results = results;
            TaskInfo = global::IXRARIX.Core.Pipeline.TaskInfo.Default;
        }

        /// <summary>
        /// Used by WithLog below: the copy shares the same Results, and its TaskInfo gets the log
        /// attached.
        /// </summary>
        private NormalStressResult(NormalStressResult toCopy, PipelineLog log)
        {
            Results = toCopy.Results;
            TaskInfo = toCopy.TaskInfo.WithLog(log);
        }

        public MeshResult Results { get; }

        public TaskInfo TaskInfo { get; }

        IPipelineResult IPipelineResult.WithLog(PipelineLog log) => new NormalStressResult(this, log);
    }
}
