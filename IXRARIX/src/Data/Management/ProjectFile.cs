using System.IO;

namespace IXRARIX.Data.Management
{
    /// <summary>
    /// The file of the open project: its full path, or none while the project is untitled.
    /// </summary>
    public class ProjectFile : IReadonlyProjectFile
    {
        public enum CloseOption
        {
            /// <summary>
            /// A modified project asks whether to save first; the user may cancel the close.
            /// </summary>
            AskToSave,

            /// <summary>
            /// The project is closed without asking and unsaved changes are lost.
            /// </summary>
            SilentForceClose
        }

        public ProjectFile(string fileExtension, string fileDescription)
        {
            FileExtension = fileExtension;
            FileDescription = fileDescription;
        }

        /// <summary>
        /// Null while the project is untitled.
        /// </summary>
        public string FullPath { get; private set; }

        public string CurrentName => FullPath == null ? null : Path.GetFileName(FullPath);

        /// <summary>
        /// The folder the file dialogs start in.
        /// </summary>
        public string DefaultPath { get; set; }

        public string FileDescription { get; }

        public string FileExtension { get; }

        /// <summary>
        /// The dialog filter, e.g. "ShapeBuilder Project (*.sbf)|*.sbf".
        /// </summary>
        public string Filter => FileDescription + " (*" + FileExtension + ")|*" + FileExtension;

        public void SetFile(string fullPath)
        {
            FullPath = fullPath == null ? null : Path.GetFullPath(fullPath);
        }

        /// <summary>
        /// The name with the project's extension added when it has none.
        /// </summary>
        public string WithExtension(string fileName)
        {
            return Path.HasExtension(fileName) ? fileName : fileName + FileExtension;
        }
    }
}
