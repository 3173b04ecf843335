namespace IXRARIX.UI.Graphics.Meshing
{
    /// <summary>
    /// Polygon orientation used by the mesher.
    /// </summary>
    public enum WindingOrder 
    {
        /// <summary>
        /// The polygon encloses space with a clockwise orientation.
        /// </summary>
        Clockwise,
        /// <summary>
        /// The polygon encloses space with a counterclockwise orientation.
        /// </summary>
        CounterClockwise
    }
}
