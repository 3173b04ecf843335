using IXRARIX.Data.Materials;

namespace IXRARIX.Data
{
    /// <summary>
    /// How a CAD drawing becomes parts: drawing lengths are multiplied by CadMultiplier, arcs and
    /// circles are split into ArcDivisions straight segments, and every part gets Material.
    /// ImportAsAHole is carried as the callers pass it; outlines inside others always become holes.
    /// </summary>
    public sealed class CadImportOptions
    {
        public static CadImportOptions Default => new CadImportOptions(1.0, 16, true, Steel.Default);

        public CadImportOptions(double cadMultiplier, int arcDivisions, bool importAsAHole, Material material)
        {
            CadMultiplier = cadMultiplier;
            ArcDivisions = arcDivisions;
            ImportAsAHole = importAsAHole;
            Material = material;
        }

        public double CadMultiplier { get; }

        public int ArcDivisions { get; }

        public bool ImportAsAHole { get; }

        public Material Material { get; }

        /// <summary>
        /// Null when the options can be used, otherwise what is wrong with them.
        /// </summary>
        public string IsValid()
        {
            if (double.IsNaN(CadMultiplier) || double.IsInfinity(CadMultiplier) || CadMultiplier <= 0.0)
            {
                return $"The CAD multiplier must be a positive number, not {CadMultiplier}.";
            }
            if (ArcDivisions < 1 || ArcDivisions > 360)
            {
                return $"Arc divisions must be from 1 to 360, not {ArcDivisions}.";
            }
            return Material == null ? "A material must be chosen for the imported parts." : null;
        }
    }
}
