namespace IXRARIX.FEA.LoadGeneration
{
    /// <summary>
    /// The criteria an area load is sampled under.
    /// </summary>
    public interface ILoadCriteria
    {
    }
}
