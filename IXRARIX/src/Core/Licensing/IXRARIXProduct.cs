namespace IXRARIX.Core.Licensing
{
    /// <summary>
    /// The products a licence can be issued for.
    /// </summary>
    public enum IXRARIXProduct
    {
        SB
    }
}
