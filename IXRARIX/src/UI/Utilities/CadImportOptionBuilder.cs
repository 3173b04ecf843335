using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Data.Materials;

namespace IXRARIX.UI.Utilities
{
    /// <summary>
    /// The editable form of CadImportOptions for the import dialog; it shows the drawing's size at the chosen
    /// multiplier.
    /// </summary>
    public class CadImportOptionBuilder : UIObject
    {
        private readonly IBox3D mBounds;

        public CadImportOptionBuilder(IBox3D bounds, string materialName)
        {
            mBounds = bounds;
            var defaults = CadImportOptions.Default;
            CadMultiplier = defaults.CadMultiplier;
            ArcDivisions = defaults.ArcDivisions;
            // A null name is looked up as an empty string. A name the database does not know falls
            // back to the default material's short name, so Material is never left null here.
            Material = MaterialDatabase.DB.FindMaterial(materialName ?? string.Empty)?.ShortName ?? defaults.Material.ShortName;
        }

        [Category("Import Options"), DisplayName("CAD Multiplier"), Description("Drawing lengths are multiplied by this number to give the section's lengths.")]
        public double CadMultiplier { get; set; }

        [Category("Import Options"), DisplayName("Arc Divisions"), Description("Arcs and circles become this many straight segments.")]
        [IntValueRange(360, 1)]
        public int ArcDivisions { get; set; }

        [Category("Import Options"), Description("The material of every imported part.")]
        [StringComboBox]
        public string Material { get; set; }

        [Category("Drawing"), DisplayName("Drawing Size"), Description("Width by height of the drawing at the multiplier.")]
        public string DrawingSize
        {
            get
            {
                // This is worked out on every read, so the shown size follows edits to
                // CadMultiplier. For example, a drawing 10 wide at multiplier 12 shows 120.
                double width = (mBounds.MaximumPoint.X - mBounds.MinimumPoint.X) * CadMultiplier;
                double height = (mBounds.MaximumPoint.Y - mBounds.MinimumPoint.Y) * CadMultiplier;
                return Unit.show(ETUnit.LENGTH_SMALL_UNIT, width) + " x " + Unit.show(ETUnit.LENGTH_SMALL_UNIT, height);
            }
        }

        public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
        {
            // Only Material gets the material list. Distinct keeps one entry when several
            // materials share a short name.
            return propertyName == nameof(Material) ? MaterialDatabase.DB.Materials.Select(m => m.ShortName).Distinct().ToList() : base.StringDropDownOptions(propertyName);
        }

        public CadImportOptions ToImmutable()
        {
            // Imported parts are always marked as holes. A short name that no longer matches a
            // material gives the default material.
            return new CadImportOptions(CadMultiplier, ArcDivisions, importAsAHole: true, MaterialDatabase.DB.FindMaterial(Material) ?? CadImportOptions.Default.Material);
        }
    }
}
