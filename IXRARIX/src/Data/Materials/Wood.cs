using Newtonsoft.Json;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// A wood species and grade, with its reference design values.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Wood : Material, IWood
    {
        [JsonProperty] public bool IsSouthernPine { get; private set; }
        [JsonProperty] public double Fb { get; private set; }
        [JsonProperty] public double Ft { get; private set; }
        [JsonProperty] public double Fc { get; private set; }
        [JsonProperty] public double Emin { get; private set; }
    }
}
