using System;
using System.Collections.Generic;
using System.IO;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// Categories of preferences kept in one per-user file, FilePath. Values hold their defaults
    /// until Load reads the file.
    /// </summary>
    public class UserPreferences
    {
        private readonly List<IPreferenceCategory> mCategories = new List<IPreferenceCategory>();
        private readonly string mProductName;
        private readonly string mMajorVersion;
        private readonly string mFileName;

        public UserPreferences(string productName, string majorVersion, string fileName)
        {
            mProductName = productName;
            mMajorVersion = majorVersion;
            mFileName = fileName;
        }

        /// <summary>
        /// Folder of every preference file. Null (the default) means the user's application data
        /// folder under product name and major version; tests point it at a temporary folder.
        /// </summary>
        public static string SettingsFolder { get; set; }

        /// <summary>
        /// The file name given to the constructor, with ".ini", in SettingsFolder; a rooted file
        /// name stands as it is.
        /// </summary>
        public string FilePath
        {
            get
            {
                string folder = SettingsFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), mProductName, mMajorVersion);
                return Path.Combine(folder, mFileName + ".ini");
            }
        }

        public IEnumerable<IPreferenceCategory> Categories => mCategories;

        public IPreferenceCategory AddCategory(string name)
        {
            IPreferenceCategory category = new PreferenceCategory(name);
            mCategories.Add(category);
            return category;
        }

        /// <summary>
        /// False when the file is missing or unreadable; the values are then left as they were.
        /// </summary>
        public virtual bool Load()
        {
            PreferenceFile storage = new PreferenceFile(FilePath);
            if (!storage.Open(true))
            {
                return false;
            }
            foreach (IPreferenceCategory category in mCategories)
            {
                category.Load(storage);
            }
            storage.Close();
            return true;
        }

        /// <summary>
        /// False when the file could not be written.
        /// </summary>
        public virtual bool Save()
        {
            PreferenceFile storage = new PreferenceFile(FilePath);
            if (!storage.Open(false))
            {
                return false;
            }
            foreach (IPreferenceCategory category in mCategories)
            {
                category.Save(storage);
            }
            storage.Close();
            return storage.LastError == null;
        }
    }
}
