using System.Collections.Generic;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item that pairs a current integer and its text with a list of option strings.
    /// </summary>
    public interface IOptionPreference : IPreferenceItem
    {
        int CurrentOption { get; }
        string CurrentText { get; }

        List<string> Options { get; }

    }
}
