namespace IXRARIX.Core.Utility.Calculation
{
    /// <summary>
    /// The gust-effect factor of a wind calculation.
    /// </summary>
    public abstract class BaseGustResult
    {
    }
}
