namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// Name, tooltip and the value with its built-in default, shared by every preference kind.
    /// </summary>
    public abstract class BasePreference<T> : IPreferenceItem
    {
        protected T mValue;
        protected readonly T mDefault;

        protected BasePreference(string name, T defaultValue)
        {
            Name = name;
            mDefault = defaultValue;
            mValue = defaultValue;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public abstract string ValueText { get; }

        public abstract bool SetValue(string text);

        public void ResetDefault()
        {
            mValue = mDefault;
        }
    }
}
