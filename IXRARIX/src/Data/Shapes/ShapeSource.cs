namespace IXRARIX.Data.Shapes
{
    /// <summary>
    /// Where a section came from.
    /// </summary>
    public enum ShapeSource
    {
        Parametric,
        Database
    }
}
