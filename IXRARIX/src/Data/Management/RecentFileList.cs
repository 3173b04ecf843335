using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Data.Preferences;
using IXRARIX.UI.Controls;

namespace IXRARIX.Data.Management
{
    /// <summary>
    /// The recently opened project files, newest first, kept in their own preference file; as many are
    /// listed as the "Recent Files" preference asks for.
    /// </summary>
    public class RecentFileList : UserPreferences
    {
        private const int MaximumFiles = 16;
        private readonly List<StringPreference> mFiles = new List<StringPreference>();

        public RecentFileList(string productName, string majorVersion)
            : base(productName, majorVersion, "Recent Files")
        {
            IPreferenceCategory category = AddCategory("Recent Files");
            for (int i = 0; i < MaximumFiles; i++)
            {
                var file = new StringPreference("File " + (i + 1), string.Empty, true);
                mFiles.Add(file);
                category.AddPreference(file);
            }
        }

        private IEnumerable<string> Paths => mFiles.Select(f => f.Text).Where(p => !string.IsNullOrEmpty(p));

        /// <summary>
        /// Files that no longer exist are left out.
        /// </summary>
        public IEnumerable<RecentFileItem> Items()
        {
            return Paths.Where(File.Exists)
                .Take(HistoryFiles.HistoryFileCount.IntValue)
                .Select(p => new RecentFileItem(p))
                .ToList();
        }

        /// <summary>
        /// Puts the file at the top of the list (once) and saves the list.
        /// </summary>
        public void Add(string filePath)
        {
            string full = Path.GetFullPath(filePath);
            var paths = Paths.Where(p => !string.Equals(p, full, StringComparison.OrdinalIgnoreCase)).ToList();
            paths.Insert(0, full);
            for (int i = 0; i < mFiles.Count; i++)
            {
                mFiles[i].SetValue(i < paths.Count ? paths[i] : string.Empty);
            }
            Save();
        }
    }
}
