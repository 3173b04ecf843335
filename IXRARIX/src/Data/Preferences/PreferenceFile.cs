using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// Stores preferences in a plain text file: a "[Category/Sub]" line opens a section and each
    /// "name=value" line below it is one entry. Values are written on one line, so line breaks in a
    /// value are replaced by spaces.
    /// </summary>
    public class PreferenceFile : IPreferenceStorage
    {
        private readonly string mPath;
        private readonly Dictionary<string, Dictionary<string, string>> mSections = new Dictionary<string, Dictionary<string, string>>();
        private readonly List<string> mCategoryPath = new List<string>();
        private bool mWriting;

        public PreferenceFile(string path)
        {
            mPath = path;
        }

        private string Section => string.Join("/", mCategoryPath);

        /// <summary>
        /// Reading fails when the file is missing or cannot be read; writing opens an empty set that
        /// Close writes out.
        /// </summary>
        public bool Open(bool readData)
        {
            mSections.Clear();
            mCategoryPath.Clear();
            mWriting = !readData;
            if (mWriting)
            {
                return true;
            }
            try
            {
                string section = "";
                foreach (string rawLine in File.ReadAllLines(mPath))
                {
                    string line = rawLine.Trim();
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (equals > 0)
                    {
                        Entries(section)[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
                    }
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void PushCategory(string categoryName)
        {
            mCategoryPath.Add(categoryName);
        }

        public void PopCategory()
        {
            mCategoryPath.RemoveAt(mCategoryPath.Count - 1);
        }

        public void SavePreference(string name, string value)
        {
            Entries(Section)[name] = value?.Replace("\r", " ").Replace("\n", " ") ?? "";
        }

        /// <summary>
        /// Null when the current category has no entry of that name.
        /// </summary>
        public string LoadPreference(string name)
        {
            return mSections.TryGetValue(Section, out var entries) && entries.TryGetValue(name, out string value) ? value : null;
        }

        /// <summary>
        /// Ends the session; after writing, the file is replaced and a failure is kept in LastError.
        /// </summary>
        public void Close()
        {
            LastError = null;
            if (!mWriting)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            foreach (var section in mSections)
            {
                text.Append('[').Append(section.Key).AppendLine("]");
                foreach (var entry in section.Value)
                {
                    text.Append(entry.Key).Append('=').AppendLine(entry.Value);
                }
                text.AppendLine();
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mPath)));
                File.WriteAllText(mPath, text.ToString());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                LastError = e.Message;
            }
        }

        /// <summary>
        /// Message of the last failed write, null after success.
        /// </summary>
        public string LastError { get; private set; }

        private Dictionary<string, string> Entries(string section)
        {
            if (!mSections.TryGetValue(section, out var entries))
            {
                entries = new Dictionary<string, string>();
                mSections[section] = entries;
            }
            return entries;
        }
    }
}
