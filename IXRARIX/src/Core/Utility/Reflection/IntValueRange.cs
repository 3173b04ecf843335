namespace IXRARIX.Core.Utility.Reflection
{
    /// <summary>
    /// The inclusive range an integer property accepts.
    /// </summary>
    public sealed class IntValueRange
    {
        public int Minimum { get; }

        public int Maximum { get; }

        public IntValueRange(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public bool Contains(int value) => value >= Minimum && value <= Maximum;
    }
}
