using System;
using System.IO;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Preferences;

namespace IXRARIX.Data.Management
{
    /// <summary>
    /// Crash protection: the open project is written to a recovery file when the program crashes, and the
    /// next start offers to open it.
    /// </summary>
    public class RecoveryFile
    {
        private const string RecoveryName = "Crash Recovery";

        public static RecoveryFile Instance { get; } = new RecoveryFile();

        private RecoveryFile()
        {
        }

        /// <summary>
        /// The folder of the user's preference files, beside which the recovery file is kept.
        /// </summary>
        private static string Folder => Path.GetDirectoryName(new UserPreferences(Product.Information.Name, Product.Information.Major.ToString(), RecoveryName).FilePath);

        private static string PathFor(string fileExtension) => Path.Combine(Folder, RecoveryName + fileExtension);

        /// <summary>
        /// Writes the project through write; a failure is logged, since the program is going down anyway.
        /// </summary>
        public void Save(string fileExtension, Action<BinaryWriter> write)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                using (var stream = new BinaryWriter(File.Create(PathFor(fileExtension))))
                {
                    write(stream);
                }
            }
            catch (Exception e)
            {
                Log.Error("Unable to write the crash-recovery project: " + e.Message);
            }
        }

        /// <summary>
        /// The recovery project left by a crash, or null. It is moved to the temporary folder, so it is
        /// offered once only, and opens there as a copy.
        /// </summary>
        public string FindCrashProtectionProject(string fileExtension)
        {
            string path = PathFor(fileExtension);
            if (!File.Exists(path))
            {
                return null;
            }
            string copy = Path.Combine(Path.GetTempPath(), RecoveryName + " " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + fileExtension);
            try
            {
                File.Move(path, copy);
                return copy;
            }
            catch (IOException e)
            {
                Log.Warning("Unable to take up the crash-recovery project: " + e.Message);
                return null;
            }
        }
    }
}
