#region Namespaces

using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

#endregion

namespace IXRARIX.Data.Load.ASCE7
{
    /// <summary>
    /// Serialization of the building period for a structure as per the
    /// approximate period method
    /// </summary>
    [DisplayName("Building Period")]
    public class ApproximatePeriodMethod : Period
    {
        /// <summary>
        /// Fields are readonly and exposed only through getters, so an instance cannot change after
        /// construction.
        /// </summary>
        private readonly double coefficient;
        private readonly double height;
        private readonly double exponent;

        /// <summary>
        /// Overloaded/explicit constructor for instance
        /// </summary>
        /// <param name="ta">Approximate structure period</param>
        /// <param name="ct">Building period coefficient</param>
        /// <param name="hn">Structure height</param>
        /// <param name="x">Building period exponent value</param>
        public ApproximatePeriodMethod(double ta, double ct, double hn, double x) :
            base(PeriodCalculation.Eqn_12_8_7, ta)
        {
            // The constructor stores inputs as given, with no range checks, so zero or negative
            // values pass straight through to the displayed details; ta is handed to the base
            // class alongside equation 12.8.7.
            coefficient = ct;
            height = hn;
            exponent = x;
        }

        /// <summary>
        /// These attributes drive how a property grid shows the value: Category groups it under
        /// Details, DisplayName sets the label, and Units tags it for unit conversion on display.
        /// </summary>
        [Units(ETUnit.UNITLESS_UNIT)]
        [Description("The building period coefficient.")]
        [Category("Details")]
        [DisplayName("CT")]
        public double Ct
        {
            get { return coefficient; }
        }

        /// <summary>
        /// Tagged as a large length unit, so the shown height depends on the active unit system,
        /// while Ct and x stay unitless.
        /// </summary>
        [Category("Details")]
        [Units(ETUnit.LENGTH_LARGE_UNIT)]
        [Description("The total height of the structure.")]
        [DisplayName("Structure Height, hn")]
        public double Hn
        {
            get { return height; }
        }

        [Category("Details")]
        [DisplayName("x")]
        [Units(ETUnit.UNITLESS_UNIT)]
        [Description("The building period exponent value.")]
        public double CTExponent
        {
            get { return exponent; }
        }
    }

    /// <summary>
    /// Serialization of the building period for a structure as per the
    /// Moment frame method
    /// </summary>
    [DisplayName("Building Period")]
    public class MomentFramePeriodMethod : Period
    {
        private readonly int stories;

        /// <summary>
        /// Overloaded constructor for instance of this class
        /// </summary>
        /// <param name="ta">Approximate structure period</param>
        /// <param name="n">Number of stories in the structure</param>
        public MomentFramePeriodMethod(double ta, int n) :
            base(PeriodCalculation.Eqn_12_8_8, ta)
        {
            // The story count is kept as an int with no check, so zero or negative counts are
            // accepted.
            stories = n;
        }

        /// <summary>
        /// No Units attribute here, since a story count carries no unit.
        /// </summary>
        [DisplayName("Number of stories")]
        [Description("The total number of stories in the structure.")]
        [Category("Details")]
        public int N
        {
            get { return stories; }
        }
    }

    /// <summary>
    /// Serialization of the building period for a structure as per the
    /// shear wall method
    /// </summary>
    [DisplayName("Building Period")]
    public class ShearWallPeriodMethod : Period
    {
        private readonly double coefficient;
        private readonly double height;

        /// <summary>
        /// Overloaded constructor for instance of this class
        /// </summary>
        /// <param name="ta">Approximate structure period</param>
        /// <param name="cw">Building period coefficient</param>
        /// <param name="hn">Structure height</param>
        public ShearWallPeriodMethod(double ta, double cw, double hn) :
            base(PeriodCalculation.Eqn_12_8_9, ta)
        {
            // Mirrors the approximate method but pairs with equation 12.8.9 and has no exponent.
            coefficient = cw;
            height = hn;
        }

        [Units(ETUnit.UNITLESS_UNIT)]
        [Category("Details")]
        [DisplayName("Cw")]
        [Description("The building period coefficient.")]
        public double Cw
        {
            get { return coefficient; }
        }

        [DisplayName("Structure Height, hn")]
        [Category("Details")]
        [Units(ETUnit.LENGTH_LARGE_UNIT)]
        [Description("The total height of the structure.")]
        public double Hn
        {
            get { return height; }
        }
    }
}
