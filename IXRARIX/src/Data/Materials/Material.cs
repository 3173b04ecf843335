using System;
using System.Globalization;
using IXRARIX.Core.Engineering;
using IXRARIX.Core.Utility;
using Newtonsoft.Json;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// A material of the material database or a project. Its path is "Database\Kind\Name", for
    /// example "IXRARIX\Steel\ASTM A36". The stored values are those marked JsonProperty; they
    /// are what the data file and the project files hold.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Material : IMaterial
    {
        protected Material()
        {
        }

        protected Material(string database, string name, double e, double nu, double gamma, double alpha, string color)
        {
            Database = database;
            Name = name;
            E = e;
            Nu = nu;
            Gamma = gamma;
            Alpha = alpha;
            ColorText = color;
        }

        [JsonProperty]
        public string Database { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        public string ShortName => Name;

        public string Kind => GetType().Name;

        public string Path => Database + "\\" + Kind + "\\" + Name;

        [JsonProperty]
        public double E { get; private set; }

        [JsonProperty]
        public double Nu { get; private set; }

        [JsonProperty]
        public double Gamma { get; private set; }

        [JsonProperty]
        public double Alpha { get; private set; }

        [JsonProperty]
        public bool IsCustom { get; private set; }

        /// <summary>
        /// The drawing colour as "#AARRGGBB".
        /// </summary>
        [JsonProperty("Color")]
        private string ColorText { get; set; } = "#FF808080";

        public IXRARIXColor Color
        {
            get
            {
                uint argb = uint.Parse(ColorText.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return IXRARIXColor.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
        }

        /// <summary>
        /// Same kind, same path and the same stiffness and yield: two copies of one material read
        /// from different files compare the same.
        /// </summary>
        public bool IsSameMaterial(Material other)
        {
            return other != null &&
                other.GetType() == GetType() &&
                string.Equals(other.Path, Path, StringComparison.OrdinalIgnoreCase) &&
                DoubleUtility.Equals(other.E, E) &&
                DoubleUtility.Equals(other.Nu, Nu) &&
                DoubleUtility.Equals(other.FyMin(), this.FyMin());
        }

        public override string ToString() => Path;
    }
}
