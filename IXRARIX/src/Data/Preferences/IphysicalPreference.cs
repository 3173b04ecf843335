using IXRARIX.Core.Units;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item holding a double value and the unit type of that value.
    /// </summary>
    public interface IPhysicalPreference : IPreferenceItem
    {
        double DoubleValue { get; }
        ETUnit UnitType { get; }
    }
}
