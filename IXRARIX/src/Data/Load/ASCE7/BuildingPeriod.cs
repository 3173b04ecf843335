using System.ComponentModel;

namespace IXRARIX.Data.Load.ASCE7
{
    /// <summary>
    /// A building period and the equation that gave it; the period methods add their inputs.
    /// </summary>
    public abstract class Period
    {
        protected Period(PeriodCalculation calculation, double ta)
        {
            Calculation = calculation;
            Ta = ta;
        }

        [Category("Details")]
        [DisplayName("Equation")]
        public PeriodCalculation Calculation { get; }

        [Category("Details")]
        [DisplayName("Period, Ta")]
        [Description("The approximate fundamental period of the structure, in seconds.")]
        public double Ta { get; }
    }
}
