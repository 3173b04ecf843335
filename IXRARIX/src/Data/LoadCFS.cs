using System;
using System.IO;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.Data
{
    /// <summary>
    /// Installs a cold-formed shape library (.scl or .cfsl file) into the shape data folder, where
    /// cold-formed database shapes find their design information by file name.
    /// </summary>
    public static class LoadCFS
    {
        public static string LibraryFolder => Path.Combine(ShapeDatabase.DataFolder, "CFS");

        /// <summary>
        /// Null on success, else why the library was not installed. An installed library of the same name
        /// is replaced only when askReplace(its path) says yes.
        /// </summary>
        public static string Import(string libraryPath, Func<string, bool> askReplace)
        {
            string extension = Path.GetExtension(libraryPath);
            if (!string.Equals(extension, ".scl", StringComparison.OrdinalIgnoreCase) && !string.Equals(extension, ".cfsl", StringComparison.OrdinalIgnoreCase))
            {
                return libraryPath + " is not a cold-formed shape library (.scl or .cfsl).";
            }
            if (!File.Exists(libraryPath))
            {
                return libraryPath + " does not exist.";
            }
            string target = Path.Combine(LibraryFolder, Path.GetFileName(libraryPath));
            if (File.Exists(target) && !askReplace(target))
            {
                return "The library was not imported.";
            }
            try
            {
                Directory.CreateDirectory(LibraryFolder);
                File.Copy(libraryPath, target, true);
                return null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return "Unable to import " + libraryPath + ": " + e.Message;
            }
        }
    }
}
