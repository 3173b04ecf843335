/*
 * Solid wood that adds three read-only strings: timber size, species and grade.
 */
using IXRARIX.Core.Utility.Reflection;
using Units = IXRARIX.Core.Units;
using System.ComponentModel;


namespace IXRARIX.Data.Materials
{
    public interface ITimber : ISolidWood
    {
        /// <summary>
        /// Only TimberSize carries a display name.
        /// </summary>
        [DisplayName("Timber Size")]
        string TimberSize { get; }

        string Species { get; }
        string Grade { get; }
    }
}
