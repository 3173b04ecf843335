/*
 * Read-only project file details: current name, default path, description and extension.
 */
namespace IXRARIX.Data.Management {
    public interface IReadonlyProjectFile {
        string CurrentName { get; }
        string DefaultPath { get; }
        string FileDescription { get; }
        string FileExtension { get; }
    }
}
