using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item holding a colour value that can be read and written.
    /// </summary>
    public interface IColorPreference : IPreferenceItem
    {
        IXRARIXColor ColorValue { get; set; }
    }
}
