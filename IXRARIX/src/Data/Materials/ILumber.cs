using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Properties for Lumber material.
    /// </summary>
    public interface ILumber : ISolidWood
    {
        /// <summary>
        /// Species and Grade together pick the reference design values. They are plain strings, so
        /// a match depends on exact spelling.
        /// </summary>
        string Species { get; }
        /// <summary>
        /// Grade name within the species, such as a visual or machine grade label.
        /// </summary>
        string Grade { get; }
        /// <summary>
        /// The grading method is kept apart from the grade, because the same grade name can come
        /// from different procedures.
        /// </summary>
        [Description("The procedure used to grade the material.")]
        [DisplayName("Grade Type")]
        string GradeType { get; }
        /// <summary>
        /// Minimum valid element Depth (Width)
        /// </summary>
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Minimum valid element Depth (Width)")]
        double Dmin { get; }
        /// <summary>
        /// Maximum valid element Depth (Width)
        /// </summary>
        [Description("Maximum valid element Depth (Width)")]
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        double Dmax { get; }
        /// <summary>
        /// Minimum valid element thickness
        /// </summary>
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Minimum valid element thickness")]
        double Tmin { get; }
        /// <summary>
        /// Maximum valid element thickness
        /// </summary>
        [Description("Maximum valid element thickness")]
        [Units(Units.ETUnit.LENGTH_SMALL_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        double Tmax { get; }
    }
}
