namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item that adds a file flag and a file-extensions string.
    /// </summary>
    public interface IStringPreference : IPreferenceItem
    {
        bool IsFile { get; }
        string FileExtensions { get; }
    }
}
