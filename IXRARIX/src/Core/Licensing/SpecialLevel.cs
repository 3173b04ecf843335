namespace IXRARIX.Core.Licensing
{
    /// <summary>
    /// The feature level of a licence; Level0 is the basic level, without design.
    /// </summary>
    public enum SpecialLevel
    {
        Level0
    }
}
