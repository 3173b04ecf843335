namespace IXRARIX.Data.Annotations {
    /// <summary>
    /// An immutable font description: family name, size in points and style flags.
    /// </summary>
    public sealed class IXRARIXFont {
        public IXRARIXFont(string name, float size, IXRARIXFontStyle style) {
            Name = name;
            Size = size;
            Style = style;
        }

        public string Name { get; }

        public float Size { get; }

        public IXRARIXFontStyle Style { get; }

        public bool Bold => (Style & IXRARIXFontStyle.Bold) != 0;

        public bool Italic => (Style & IXRARIXFontStyle.Italic) != 0;
    }
}
