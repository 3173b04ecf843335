using Newtonsoft.Json;

namespace IXRARIX.Data.Materials
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Concrete : Material, IConcrete
    {
        /// <summary>
        /// Specified compressive strength f'c.
        /// </summary>
        [JsonProperty]
        public double Fc { get; private set; }
    }
}
