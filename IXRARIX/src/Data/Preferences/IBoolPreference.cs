namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item with a boolean value that can be read and written.
    /// </summary>
    public interface IBoolPreference : IPreferenceItem
    {
        bool BoolValue { get; set; }
    }
}
