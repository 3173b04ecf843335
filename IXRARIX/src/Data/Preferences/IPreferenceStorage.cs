/*
 * Reads and writes preference values by name as strings, inside nested category scopes pushed and
 * popped between Open and Close.
 */
namespace IXRARIX.Data.Preferences
{
    public interface IPreferenceStorage
    {
        bool Open(bool readData);
        void PushCategory(string categoryName);
        void PopCategory();
        void SavePreference(string name, string value);
        string LoadPreference(string name);
        void Close();

    }
}
