/*
 * A named group of preference items that can be added at the end or at the start, sorted, reset
 * and written to or read from an IPreferenceStorage.
 */
using System.Collections.Generic;

namespace IXRARIX.Data.Preferences
{
    public interface IPreferenceCategory
    {
        string Name { get; }

        bool HasPreferences { get; }

        IEnumerable<IPreferenceItem> Preferences { get; }

        /// <summary>
        /// A tooltip given here is optional and may be null.
        /// </summary>
        void AddPreference(IPreferenceItem item, string toolTip = null);
        void AddPreference(IPreferenceItem item, bool atBeginning);
        void Sort();
        void Save(IPreferenceStorage Storage);
        void Load(IPreferenceStorage Storage);

        void ResetDefaults();
    }
}
