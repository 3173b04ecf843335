namespace IXRARIX.Core.Engineering
{
    /// <summary>
    /// A material that yields: the plastic and normal stress analyses cap its stress at FyMin.
    /// </summary>
    public interface IYield
    {
        double Fy { get; }

        /// <summary>
        /// The lowest yield stress in tension or compression.
        /// </summary>
        double FyMin { get; }
    }
}
