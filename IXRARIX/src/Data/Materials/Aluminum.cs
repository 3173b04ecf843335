/*
 * Holds one aluminum material as opt-in JSON values: alloy, temper and product names, strength
 * values, Kt and a thickness range. Their setters are private, so the values come from JSON
 * reading. Fy and FyMin are derived from the stored strengths.
 */
using System;
using Newtonsoft.Json;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// An aluminum alloy, temper and product with the Aluminum Design Manual strengths.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Aluminum : Material, IAluminum
    {
        [JsonProperty] public string Alloy { get; private set; }
        [JsonProperty] public string Temper { get; private set; }
        [JsonProperty] public string Product { get; private set; }
        [JsonProperty] public double Fty { get; private set; }
        [JsonProperty] public double Ftu { get; private set; }
        [JsonProperty] public double Ftuw { get; private set; }
        [JsonProperty] public double Ftyw { get; private set; }
        [JsonProperty] public double Fsu { get; private set; }
        [JsonProperty] public double Fsuw { get; private set; }
        [JsonProperty] public double Fcy { get; private set; }
        [JsonProperty] public double Fcyw { get; private set; }
        [JsonProperty] public double Kt { get; private set; }
        [JsonProperty] public double MaxThickness { get; private set; }
        [JsonProperty] public double MinThickness { get; private set; }

        /// <summary>
        /// Fy is Fty alone, not the lower yield; FyMin gives that, e.g. Fty 35 and Fcy 33 give Fy
        /// 35 and FyMin 33.
        /// </summary>
        public double Fy => Fty;

        /// <summary>
        /// The lower of the tensile and compressive yield strengths.
        /// </summary>
        public double FyMin => Math.Min(Fty, Fcy);
    }
}
