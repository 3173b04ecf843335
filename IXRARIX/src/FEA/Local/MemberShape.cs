namespace IXRARIX.FEA.Local
{
    /// <summary>
    /// The section shape of a member at a point along its length.
    /// </summary>
    public class MemberShape
    {
    }
}
