using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;

using System.ComponentModel;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Base interface for all masonry materials.
    /// </summary>
    public interface IMasonry : IMaterial
    {

        /// <summary>
        /// Identifies this masonry matrial. Usually in the form:
        /// {f'm_block type_grout spacing}
        /// </summary>
        [Description("Identifies this masonry matrial. Usually in the form:\r\n{f'm_block type_grout spacing}")]
        string ID { get; }


        /// <summary>
        /// Specified compressive strength of masonry
        /// </summary>
        [Units(Units.ETUnit.STRESS_UNIT, Units.ETUnitRange.POSITIVE_VALUE)]
        [Description("Specified compressive strength of masonry")]
        [DisplayName("f'm")]
        double Fm { get; }
        /// <summary>
        /// Categorizes the type of block used.
        /// </summary>
        [Description("Categorizes the type of block used.")]
        [DisplayName("Block Type")]
        Masonry.BlockType Type { get; }
        /// <summary>
        /// How often are cells grouted?
        /// </summary>
        [Description("How often are cells grouted?")]
        [DisplayName("Grout Spacing")]
        Masonry.Grout GroutSpacing { get; }
    }
}
