/*
 * Holds a text preference that accepts any non-null string, optionally marked as a file path with
 * an extensions string. SetValue stores the text in mValue, which Text and ValueText both return
 * unchanged.
 */
namespace IXRARIX.Data.Preferences
{
    public class StringPreference : BasePreference<string>, IStringPreference
    {
        public StringPreference(string name, string defaultValue, bool isFile = false, string fileExtensions = null)
            : base(name, defaultValue)
        {
            IsFile = isFile;
            FileExtensions = fileExtensions;
        }

        public string Text => mValue;

        public bool IsFile { get; }

        public string FileExtensions { get; }

        public override string ValueText => mValue;

        /// <summary>
        /// Any text is accepted; null (an entry missing from storage) is rejected.
        /// </summary>
        public override bool SetValue(string text)
        {
            // Returning false leaves mValue as it was, so the default or last accepted text stays
            // in effect.
            if (text == null)
            {
                return false;
            }
            mValue = text;
            return true;
        }
    }
}
