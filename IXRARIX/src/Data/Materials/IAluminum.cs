/*
 * Read-only aluminum material that adds alloy, temper and product codes, base and weld-affected
 * strengths, a tension coefficient and a valid thickness range to IMaterial, IMeshMaterial and
 * IYield. Description, DisplayName and Units attributes on each property supply its help text,
 * label, unit kind and range tag.
 */
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility.Reflection;
using System.ComponentModel;

namespace IXRARIX.Data.Materials {
    public interface IAluminum : IMaterial, IMeshMaterial, IYield {
        string Alloy { get; }

        [Description("Used to make the artifically aged distinction \n(e.g. \"T\" tempers)")]
        string Temper {
            get;
        }

        /// <summary>
        /// The description lists the product codes, with newline escapes putting each code on its
        /// own line.
        /// </summary>
        [Description("Valid material applications: " +
               "\nB = bar " +
               "\nDT = drawn tube " +
               "\nE = extrusion " +
               "\nP = pipe " +
               "\nPL = plate " +
               "\nR = rod " +
               "\nS = sheet")]
        string Product {
            get;
        }

        [Description("Tensile yield strength")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fty {
            get;
        }

        [Description("Tensile ultimate strength")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Ftu {
            get;
        }

        /// <summary>
        /// The weld-affected zone strengths Ftuw, Ftyw, Fsuw and Fcyw carry NOT_NEGATIVE_VALUE,
        /// unlike the POSITIVE_VALUE tag on Fty, Ftu, Fsu and Fcy.
        /// </summary>
        [Description("Tensile ultimate strength of weld-affected zones")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        double Ftuw {
            get;
        }

        [Description("Tensile yield strength of weld-affected zones")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        double Ftyw {
            get;
        }

        [Description("Shear ultimate strength")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fsu {
            get;
        }

        [Description("Shear ultimate strength of weld-affected zones")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        double Fsuw {
            get;
        }

        [Description("Compressive yield strength")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double Fcy {
            get;
        }

        [Description("Compressive yield strength of weld-affected zones")]
        [Units(IXRARIX.Core.Units.ETUnit.STRESS_UNIT, IXRARIX.Core.Units.ETUnitRange.NOT_NEGATIVE_VALUE)]
        double Fcyw {
            get;
        }

        /// <summary>
        /// Kt is unitless and uses SPECIFIED_RANGE, with the bounds 0.99 and 1.26 passed as extra
        /// attribute arguments.
        /// </summary>
        [Description("Tension coefficient")]
        [Units(IXRARIX.Core.Units.ETUnit.UNITLESS_UNIT, IXRARIX.Core.Units.ETUnitRange.SPECIFIED_RANGE, 0.99, 1.26)]
        double Kt {
            get;
        }

        /// <summary>
        /// MaxThickness and MinThickness show as Tmax and Tmin through DisplayName, and they use
        /// the small length unit instead of stress.
        /// </summary>
        [Description("Maximum valid element thickness")]
        [DisplayName("Tmax")]
        [Units(IXRARIX.Core.Units.ETUnit.LENGTH_SMALL_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double MaxThickness {
            get;
        }

        [Description("Minimum valid element thickness")]
        [DisplayName("Tmin")]
        [Units(IXRARIX.Core.Units.ETUnit.LENGTH_SMALL_UNIT, IXRARIX.Core.Units.ETUnitRange.POSITIVE_VALUE)]
        double MinThickness {
            get;
        }
    }
}
