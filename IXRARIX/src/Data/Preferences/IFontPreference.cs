using IXRARIX.Data.Annotations;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference holding a font. It is read-only here, so changes go through SetValue.
    /// </summary>
    public interface IFontPreference : IPreferenceItem
    {
        /// <summary>
        /// Current font value
        /// </summary>
        IXRARIXFont FontValue { get; }
        /// <summary>
        /// Should resizing be allowed?
        /// </summary>
        bool FixedSize { get; }
    }
}
