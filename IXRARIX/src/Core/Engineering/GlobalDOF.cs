namespace IXRARIX.Core.Engineering
{
    /// <summary>
    /// The six degrees of freedom of a point in global axes: translations, then rotations.
    /// </summary>
    public enum GlobalDOF
    {
        X,
        Y,
        Z,
        RX,
        RY,
        RZ
    }
}
