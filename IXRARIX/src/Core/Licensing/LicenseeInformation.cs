namespace IXRARIX.Core.Licensing
{
    /// <summary>
    /// Who the running copy is licensed to, as the licence services last found it. Until a licence is
    /// granted it is unlicensed, with no engineer or company.
    /// </summary>
    public static class LicenseeInformation
    {
        public static string Engineer { get; private set; } = string.Empty;

        public static string Company { get; private set; } = string.Empty;

        public static LicenseType License { get; private set; } = LicenseType.Unlicensed;

        public static SpecialLevel VALevel { get; private set; } = SpecialLevel.Level0;

        /// <summary>
        /// Why the copy is in its present state, e.g. the licence server's refusal.
        /// </summary>
        public static string Status { get; private set; } = string.Empty;

        public static string LicenseText(LicenseType license)
        {
            switch (license)
            {
                case LicenseType.FreeTrial:
                    return "Free Trial";
                case LicenseType.Educational:
                    return "Educational";
                default:
                    return "Unlicensed";
            }
        }

        /// <summary>
        /// Drops any licence: the copy is unlicensed for the given reason.
        /// </summary>
        public static void SetUnlicensed(string reason)
        {
            Engineer = string.Empty;
            Company = string.Empty;
            License = LicenseType.Unlicensed;
            VALevel = SpecialLevel.Level0;
            Status = reason;
        }
    }
}
