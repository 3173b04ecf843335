namespace IXRARIX.Core.Licensing
{
    public enum LicenseType
    {
        /// <summary>
        /// No licence was granted: the program runs with the watermarks of its unlicensed state.
        /// </summary>
        Unlicensed,
        FreeTrial,
        Educational
    }
}
