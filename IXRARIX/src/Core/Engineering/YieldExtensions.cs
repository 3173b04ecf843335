namespace IXRARIX.Core.Engineering
{
    public static class YieldExtensions
    {
        /// <summary>
        /// FyMin of a yielding material; a material that does not yield never caps its stress,
        /// so it gets double.MaxValue.
        /// </summary>
        public static double FyMin(this IMeshMaterial material)
        {
            return material is IYield yield ? yield.FyMin : double.MaxValue;
        }
    }
}
