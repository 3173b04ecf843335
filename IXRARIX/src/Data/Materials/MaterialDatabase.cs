using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// The materials shipped in Data/Materials.json. The file lists each material with its
    /// "Kind" (the material class) and its stored values in the internal units (ksi, kip/in³,
    /// 1/°F). Until LoadDatabase succeeds the database is empty.
    /// </summary>
    public class MaterialDatabase
    {
        private MaterialDatabase(IEnumerable<Material> materials)
        {
            mMaterials = materials.ToList();
        }

        private readonly List<Material> mMaterials;
        private static volatile MaterialDatabase smDB = new MaterialDatabase(Enumerable.Empty<Material>());

        public static MaterialDatabase DB => smDB;

        /// <summary>
        /// The data file; tests point it elsewhere.
        /// </summary>
        public static string DataFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data", "Materials.json");

        /// <summary>
        /// Reads DataFile; returns null on success or the reason it failed (the database then
        /// stays as it was).
        /// </summary>
        public static string LoadDatabase()
        {
            try
            {
                var materials = new List<Material>();
                foreach (JObject item in JObject.Parse(File.ReadAllText(DataFile))["Materials"])
                {
                    string kind = (string)item["Kind"];
                    Type type = MaterialFactory.MaterialKind(kind);
                    if (type == null)
                    {
                        return $"Unknown material kind \"{kind}\" in {DataFile}";
                    }
                    materials.Add((Material)item.ToObject(type));
                }
                smDB = new MaterialDatabase(materials);
                return null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is Newtonsoft.Json.JsonException || e is InvalidCastException)
            {
                return $"Unable to load the material database {DataFile}: {e.Message}";
            }
        }

        public IReadOnlyList<Material> Materials => mMaterials;

        public Material MaterialFromPath(string path)
        {
            return mMaterials.FirstOrDefault(m => string.Equals(m.Path, path, StringComparison.OrdinalIgnoreCase));
        }

        public Material MaterialFromShortName(string shortName)
        {
            return mMaterials.FirstOrDefault(m => string.Equals(m.ShortName, shortName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Finds a material by its path, else by its short name.
        /// </summary>
        public Material FindMaterial(string pathOrName)
        {
            return MaterialFromPath(pathOrName) ?? MaterialFromShortName(pathOrName);
        }
    }
}
