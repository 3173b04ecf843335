namespace IXRARIX.Core.Licensing
{
    public enum LicenseType
    {
        /// <summary>
        /// No licence was granted: the start-up message and the About box say so; no job is closed and
        /// nothing is watermarked.
        /// </summary>
        Unlicensed,
        FreeTrial,
        Educational
    }
}
