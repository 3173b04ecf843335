namespace IXRARIX.Data.Load {
    public enum RiskCategory {
        /// <summary>
        /// Ordinal order matches increasing category severity.
        /// </summary>
        I = 0,
        II = 1,
        III = 2,
        IV = 3,
    }
}
