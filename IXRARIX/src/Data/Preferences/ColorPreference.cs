using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A colour, kept as text by its name, or as "#AARRGGBB" when it has none.
    /// </summary>
    public class ColorPreference : BasePreference<IXRARIXColor>, IColorPreference
    {
        public ColorPreference(string name, IXRARIXColor defaultValue)
            : base(name, defaultValue)
        {
        }

        public IXRARIXColor ColorValue
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override string ValueText => mValue.ToName();

        public override bool SetValue(string text)
        {
            IXRARIXColor color = IXRARIXColor.FromName(text);
            if (color == null)
            {
                return false;
            }
            mValue = color;
            return true;
        }
    }
}
