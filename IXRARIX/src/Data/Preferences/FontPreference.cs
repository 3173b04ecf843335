/*
 * Keeps a font preference and turns it into text of three semicolon-separated fields and back:
 * name, size and style name.
 */
using System;
using System.Globalization;
using IXRARIX.Data.Annotations;

namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// A font, kept as text in the form "name;size;style".
    /// </summary>
    public class FontPreference : BasePreference<IXRARIXFont>, IFontPreference
    {
        public FontPreference(string name, IXRARIXFont defaultValue, bool fixedSize)
            : base(name, defaultValue)
        {
            FixedSize = fixedSize;
        }

        public IXRARIXFont FontValue => mValue;

        public bool FixedSize { get; }

        /// <summary>
        /// Size uses the invariant culture so "10.5" reads back the same under any locale.
        /// </summary>
        public override string ValueText => string.Join(";", mValue.Name, mValue.Size.ToString(CultureInfo.InvariantCulture), mValue.Style.ToString());

        public override bool SetValue(string text)
        {
            string[] parts = text?.Split(';');
            // Every check runs before anything changes: "Arial;10.5;Bold" is accepted, but a blank
            // name, a size of 0 or only two fields returns false and keeps the current font.
            if (parts == null || parts.Length != 3 || parts[0].Trim().Length == 0
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float size) || size <= 0
                || !Enum.TryParse(parts[2], out IXRARIXFontStyle style))
            {
                return false;
            }
            mValue = new IXRARIXFont(parts[0].Trim(), size, style);
            return true;
        }
    }
}
