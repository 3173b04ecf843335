/*
 * Read-only description of a load case: its LoadSource and source name, whether it joins analysis
 * and building codes, its load-pattern flag and number, load count, emptiness, name, direction
 * flag and information text.
 */
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data.Load {
    public interface IServiceCase : IID {
        LoadSource LoadSource { get; }
        bool IncludeInAnalysis { get; }
        bool IncludeInBuildingCodes { get; }
        bool IsLoadPattern { get; }
        int LoadPattern { get; }
        bool IsEmpty { get; }
        int LoadCount { get; }
        string Name { get; }
        bool IsDirectional { get; }
        string Information { get; }
        string LoadSourceName { get; }
    }
}
