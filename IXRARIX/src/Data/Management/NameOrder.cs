namespace IXRARIX.Data.Management {
    /// <summary>
    /// In order to account for different display assumptions in different parts of the world
    /// (e.g. the United States where north is intuitively your direction and Australia where
    /// you intuitively face south), this enumeration is used to allow users to determine the
    /// "AutoCAD=style" mode x, y, z is displayed.
    /// </summary>
    public enum NameOrder {
        /// <summary>
        /// Polar entries use polar coordinates about the named axis.
        /// </summary>
        X_Y_Z,
        Y_X_Z,
        Polar_Z,
        Y_Z_X,
        Z_X_Y,
        X_Z_Y,
        Z_Y_X,
        Polar_X,
        Polar_Y
    };
}
