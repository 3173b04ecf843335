/*
 * An immutable colour kept as one packed ARGB integer. The channel properties unpack it, and
 * FromArgb packs it. ToName and FromName convert it to and from a colour name or "#AARRGGBB" text.
 * Both use a lazily built, case-insensitive table of the named colours, which leaves out the
 * theme-dependent system colours. Equality, hashing and == all compare only the packed integer, so
 * two instances built separately from the same value are equal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// An immutable ARGB colour that compares by value; named colours take the values of the standard web colour names.
    /// </summary>
    public sealed class IXRARIXColor : IEquatable<IXRARIXColor>
    {
        /// <summary>
        /// Alpha is in bits 24–31, red in 16–23, green in 8–15 and blue in 0–7.
        /// </summary>
        private readonly int mArgb;

        private IXRARIXColor(int argb)
        {
            mArgb = argb;
        }

        /// <summary>
        /// The shift is arithmetic, so an opaque colour gives a negative value: 0xFF000000 &gt;&gt;
        /// 24 is -1. The byte cast keeps only the low 8 bits, which here gives 255.
        /// </summary>
        public byte A => (byte)(mArgb >> 24);

        public byte R => (byte)(mArgb >> 16);

        public byte G => (byte)(mArgb >> 8);

        public byte B => (byte)mArgb;

        public static IXRARIXColor FromArgb(int argb) => new IXRARIXColor(argb);

        /// <summary>
        /// The bytes are promoted to int before shifting. An alpha of 255 therefore sets the sign
        /// bit, and FromArgb(255, 255, 0, 0) stores the negative int 0xFFFF0000.
        /// </summary>
        public static IXRARIXColor FromArgb(byte a, byte r, byte g, byte b) => new IXRARIXColor(a << 24 | r << 16 | g << 8 | b);

        public int ToArgb() => mArgb;

        #region Names

        /// <summary>
        /// Every named colour (not the system colours of the desktop theme).
        /// </summary>
        public static IEnumerable<string> KnownNames => smKnownNames.Value.Keys;

        /// <summary>
        /// Grouping by name keeps one entry per name, so ToDictionary cannot fail on a name listed
        /// twice. When several names share one ARGB value, all of them are kept.
        /// </summary>
        private static readonly Lazy<Dictionary<string, int>> smKnownNames = new Lazy<Dictionary<string, int>>(() =>
            Enum.GetValues<KnownColor>()
                .Select(Color.FromKnownColor)
                .Where(c => !c.IsSystemColor)
                .GroupBy(c => c.Name)
                .ToDictionary(g => g.Key, g => g.First().ToArgb(), StringComparer.OrdinalIgnoreCase));

        /// <summary>
        /// The colour's name when a named colour has exactly its value, otherwise "#AARRGGBB"; FromName reads both.
        /// </summary>
        public string ToName()
        {
            // This is a linear search by value. A KeyValuePair default has a null Key, and that
            // null is what sends a colour with no name to the hex form. When names share a value,
            // whichever the dictionary yields first is returned.
            var named = smKnownNames.Value.FirstOrDefault(pair => pair.Value == mArgb);
            return named.Key ?? "#" + mArgb.ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null when the text is neither a colour name nor "#AARRGGBB".
        /// </summary>
        public static IXRARIXColor FromName(string name)
        {
            // Null becomes empty text. Empty text matches no name and fails the hex test, so null
            // input returns null.
            string text = name?.Trim() ?? string.Empty;
            if (smKnownNames.Value.TryGetValue(text, out int argb))
                return new IXRARIXColor(argb);
            // Nine characters means "#" plus eight hex digits. With AllowHexSpecifier, "#FF0000FF"
            // parses into the int with the sign bit set, -16776961, so opaque colours round-trip
            // from ToName.
            if (text.StartsWith("#") && text.Length == 9
                && int.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
                return new IXRARIXColor(argb);
            return null;
        }

        /// <summary>
        /// Each access builds a new instance. Compare instances with == or Equals, never by
        /// reference.
        /// </summary>
        private static IXRARIXColor Named(KnownColor color) => new IXRARIXColor(Color.FromKnownColor(color).ToArgb());

        public static IXRARIXColor Black => Named(KnownColor.Black);
        public static IXRARIXColor Blue => Named(KnownColor.Blue);
        public static IXRARIXColor DarkBlue => Named(KnownColor.DarkBlue);
        public static IXRARIXColor DarkGreen => Named(KnownColor.DarkGreen);
        public static IXRARIXColor DarkRed => Named(KnownColor.DarkRed);
        public static IXRARIXColor Gray => Named(KnownColor.Gray);
        public static IXRARIXColor Green => Named(KnownColor.Green);
        public static IXRARIXColor LightGray => Named(KnownColor.LightGray);
        public static IXRARIXColor LightGreen => Named(KnownColor.LightGreen);
        public static IXRARIXColor LightYellow => Named(KnownColor.LightYellow);
        public static IXRARIXColor MediumVioletRed => Named(KnownColor.MediumVioletRed);
        public static IXRARIXColor Orange => Named(KnownColor.Orange);
        public static IXRARIXColor Pink => Named(KnownColor.Pink);
        public static IXRARIXColor Purple => Named(KnownColor.Purple);
        public static IXRARIXColor Red => Named(KnownColor.Red);
        public static IXRARIXColor Silver => Named(KnownColor.Silver);
        public static IXRARIXColor SkyBlue => Named(KnownColor.SkyBlue);
        public static IXRARIXColor White => Named(KnownColor.White);

        #endregion

        #region Equality

        /// <summary>
        /// A null argument is never equal, as the Equals contract requires.
        /// </summary>
        public bool Equals(IXRARIXColor other) => other is not null && other.mArgb == mArgb;

        public override bool Equals(object obj) => Equals(obj as IXRARIXColor);

        /// <summary>
        /// The packed value is the hash itself, which fits Equals, since it compares only this
        /// value.
        /// </summary>
        public override int GetHashCode() => mArgb;

        /// <summary>
        /// Two nulls are equal. A null on the left is checked first, so Equals is never called on
        /// null.
        /// </summary>
        public static bool operator ==(IXRARIXColor left, IXRARIXColor right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(IXRARIXColor left, IXRARIXColor right) => !(left == right);

        #endregion
    }
}
