/*
 * Groups preference items under one name and moves their values to and from an IPreferenceStorage.
 * Save and Load push this category's name, handle each item under its own name, then pop, so both
 * directions use the same section. Items keep the order they were added in unless an insertion at
 * the beginning or Sort changes it.
 */
using System;
using System.Collections.Generic;

namespace IXRARIX.Data.Preferences
{
    public class PreferenceCategory : IPreferenceCategory
    {
        private readonly List<IPreferenceItem> mPreferences = new List<IPreferenceItem>();

        public PreferenceCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool HasPreferences => mPreferences.Count > 0;

        public IEnumerable<IPreferenceItem> Preferences => mPreferences;

        public void AddPreference(IPreferenceItem item, string toolTip = null)
        {
            if (toolTip != null)
            {
                item.ToolTip = toolTip;
            }
            mPreferences.Add(item);
        }

        /// <summary>
        /// Unlike the tooltip overload, this one leaves the item's tooltip unchanged.
        /// </summary>
        public void AddPreference(IPreferenceItem item, bool atBeginning)
        {
            if (atBeginning)
            {
                mPreferences.Insert(0, item);
            }
            else
            {
                mPreferences.Add(item);
            }
        }

        /// <summary>
        /// Orders the items by name.
        /// </summary>
        public void Sort()
        {
            mPreferences.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
        }

        public void Save(IPreferenceStorage Storage)
        {
            Storage.PushCategory(Name);
            foreach (IPreferenceItem item in mPreferences)
            {
                // The value goes out as ValueText, the same form SetValue reads back in Load.
                Storage.SavePreference(item.Name, item.ValueText);
            }
            Storage.PopCategory();
        }

        /// <summary>
        /// An entry that is missing or whose text is rejected puts its item back to the default.
        /// </summary>
        public void Load(IPreferenceStorage Storage)
        {
            Storage.PushCategory(Name);
            foreach (IPreferenceItem item in mPreferences)
            {
                // A missing entry comes back as null; when SetValue rejects it, the item takes its
                // default rather than keeping its earlier value.
                if (!item.SetValue(Storage.LoadPreference(item.Name)))
                {
                    item.ResetDefault();
                }
            }
            Storage.PopCategory();
        }

        public void ResetDefaults()
        {
            foreach (IPreferenceItem item in mPreferences)
            {
                item.ResetDefault();
            }
        }
    }
}
