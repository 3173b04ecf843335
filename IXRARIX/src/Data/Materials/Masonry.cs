namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// The classifications an IMasonry material is described by.
    /// </summary>
    public static class Masonry
    {
        public enum BlockType
        {
            ConcreteMasonryUnit,
            ClayMasonryUnit
        }

        public enum Grout
        {
            Ungrouted,
            Full,
            Spaced16,
            Spaced24,
            Spaced32,
            Spaced48
        }
    }
}
