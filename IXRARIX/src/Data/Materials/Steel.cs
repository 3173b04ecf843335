using Newtonsoft.Json;

namespace IXRARIX.Data.Materials
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Steel : Material, ISteel
    {
        public const string DEFAULT_PATH = "IXRARIX\\Steel\\ASTM A36";

        /// <summary>
        /// ASTM A36 in the internal units (ksi, kip/in³, 1/°F), the default until a file
        /// replaces it.
        /// </summary>
        public Steel()
            : base("IXRARIX", "ASTM A36", 29000.0, 0.3, 0.490 / 1728.0, 6.5e-6, "#FF4682B4")
        {
            Fy = 36.0;
            Fu = 58.0;
            ASTMDesignation = "A36";
        }

        /// <summary>
        /// The database's ASTM A36 steel, or the built-in one when the database holds none.
        /// </summary>
        public static Material Default => MaterialDatabase.DB.MaterialFromPath(DEFAULT_PATH) ?? smDefault;
        private static readonly Steel smDefault = new Steel();

        [JsonProperty]
        public double Fy { get; private set; }

        [JsonProperty]
        public double Fu { get; private set; }

        [JsonProperty]
        public string ASTMDesignation { get; private set; }

        public double FyMin => Fy;
    }
}
