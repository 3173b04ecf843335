/*
 * A true/false preference whose stored text is the bool's own True or False.
 */
namespace IXRARIX.Data.Preferences
{
    public class BoolPreference : BasePreference<bool>, IBoolPreference
    {
        public BoolPreference(string name, bool defaultValue)
            : base(name, defaultValue)
        {
        }

        public bool BoolValue
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override string ValueText => mValue.ToString();

        public override bool SetValue(string text)
        {
            // Text that bool cannot parse, null included, leaves the value unchanged and returns
            // false.
            if (!bool.TryParse(text?.Trim(), out bool value))
            {
                return false;
            }
            mValue = value;
            return true;
        }
    }
}
