namespace IXRARIX.Data.Preferences
{
    /// <summary>
    /// The list of recently opened files.
    /// </summary>
    public static class HistoryFiles
    {
        /// <summary>
        /// How many recent files are listed, 0 to 16.
        /// </summary>
        public static readonly IntPreference HistoryFileCount = new IntPreference("Recent Files", 4, 0, 16);
    }
}
