/*
 * Bit flags for text style; Bold | Italic gives 3, and Regular 0 means no flag is set.
 */
using IXRARIX.Core.Utility.Reflection;
using System;

namespace IXRARIX.Data.Annotations {
    [Flags]
    public enum IXRARIXFontStyle {
        Regular = 0,

        Bold = 1,

        Italic = 2,

        Underline = 4,

        Strikeout = 8
    }
}
