/*
 * Steel material that adds ultimate and yield stress and a designation string to the common
 * material properties, and also takes on the members of IYield.
 */
using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;
using System;

namespace IXRARIX.Data.Materials
{
    public interface ISteel : IMaterial, Core.Engineering.IYield
    {
        /// <summary>
        /// Ultimate stress
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Ultimate stress")]
        Double Fu { get; }
        /// <summary>
        /// Yield stress
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Yield stress")]
        Double Fy { get; }
        /// <summary>
        /// The designation has a display name but, unlike Fu and Fy, no units or description.
        /// </summary>
        [DisplayName("ASTM Designation")]
        String ASTMDesignation { get; }

    }
}
