using System.Collections.Immutable;
using IXRARIX.ShapeBuilder.Data.Loads;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.FEA.ShapeAnalysis;

namespace IXRARIX.ShapeBuilder.Data.Pipeline
{
    /// <summary>
    /// The stuff <see cref="AdvancedThread"/> needs to run.
    /// </summary>
    /// <seealso cref="AdvancedThread.DoIt"/>
    public class AdvancedInput
    {
        /// <summary>
        /// The loads selected for this analysis.
        /// </summary>
        public Load Load { get; }

        /// <summary>
        /// The flattened model.  <b>Must</b> contain a single mesh area, otherwise the analysis will fail.
        /// </summary>
        public ImmutableList<IMeshArea> Flat { get; }

        /// <summary>
        /// The simple analysis stuff.
        /// </summary>
        public SimpleProperties SimpleProperties { get; }

        /// <summary>
        /// The mesh to use.
        /// </summary>
        public Mesh Mesh { get; }


        /// <param name="load">Load selected for this analysis.</param>
        /// <param name="model">The flattened model.  Must contain a single mesh area, otherwise the analysis will fail.</param>
        /// <param name="simpleProperties">The simple analysis results calculated for the flattened <paramref name="model"/>.</param>
        /// <param name="mesh">The mesh to use.</param>
        public AdvancedInput(Load load, System.Collections.Generic.IEnumerable<IMeshArea> model, SimpleProperties simpleProperties, Mesh mesh)
        {
            Debugging.AssertObject(load, "load sent to AdvancedInput");
            Debugging.AssertObject(model, "model sent to AdvancedInput");
            Debugging.AssertObject(simpleProperties, "simpleProperties sent to AdvancedInput");
            Debugging.AssertObject(mesh, "mesh sent to AdvancedInput");

            Load = load;
            // Copied into an immutable list, so later changes to the caller's sequence do not
            // reach the analysis.
            Flat = ImmutableList.ToImmutableList(model);
            SimpleProperties = simpleProperties;
            Mesh = mesh;
        }
    }
}
