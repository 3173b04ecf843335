/*
 * Extends ISolidWood with two plain read-only strings, Species and Designation.
 */
using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;


namespace IXRARIX.Data.Materials
{
    public interface IPilesAndPoles : ISolidWood
    {
        string Species { get; }
        string Designation { get; }
    }
}
