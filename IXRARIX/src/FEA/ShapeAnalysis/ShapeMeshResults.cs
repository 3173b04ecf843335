using System.Collections.Generic;
using System.Collections.Immutable;

using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Utility;

namespace IXRARIX.FEA.ShapeAnalysis
{
    /// <summary>
    /// The mesh result fields of the advanced analysis, one per <see cref="AdvResult"/>.
    /// </summary>
    public class ShapeMeshResults
    {
        private readonly ImmutableDictionary<AdvResult, MeshResult> mResults;

        public ShapeMeshResults(IDictionary<AdvResult, MeshResult> results)
        {
            Debugging.AssertObject(results, nameof(results) + " sent to " + nameof(ShapeMeshResults));
            mResults = results.ToImmutableDictionary();
        }

        public MeshResult this[AdvResult result] => mResults[result];
    }
}
