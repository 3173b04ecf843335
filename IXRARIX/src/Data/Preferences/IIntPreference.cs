namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A preference item with an integer value that is read-only.
    /// </summary>
    public interface IIntPreference : IPreferenceItem
    {
        int IntValue { get; }
    }
}
