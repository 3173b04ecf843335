using IXRARIX.Core.Units;

namespace IXRARIX.UI.Utilities
{
    public static class UIUtilities
    {
        /// <summary>
        /// Shows one more decimal place, starting again at the fewest after the most.
        /// </summary>
        public static void IncrementDecimals()
        {
            Unit.DisplayDecimalPlaces = Unit.DisplayDecimalPlaces >= Unit.MaxDecimalPlace ? Unit.MinDecimalPlace : Unit.DisplayDecimalPlaces + 1;
        }
    }
}
