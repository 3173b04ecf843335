using System;

/// <summary>
/// Settings of the CAD import's simplification, read and set by OCCLink (SimplifyImportedShape,
/// SimplifyComplexShape).
/// </summary>
internal static class CadImportSimplification
{
    /// <summary>
    /// Border factor, nominally 0 to 100; a higher factor keeps shorter segments.
    /// </summary>
    public static Int32 BorderFactor = 50;

    /// <summary>
    /// Angle factor, nominally 0 to 100; a higher factor lets a short segment go at a sharper turn.
    /// </summary>
    public static Int32 AngleFactor = 50;

    /// <summary>
    /// The border factor's bucket, 1 to 4, set by OCCLink.SimplifyComplexShape.
    /// </summary>
    public static Int32 BorderLevel;

    /// <summary>
    /// Set to true by OCCLink.SimplifyImportedShape when asked to.
    /// </summary>
    public static bool Ask;
}
