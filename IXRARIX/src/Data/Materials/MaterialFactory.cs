using System;
using System.IO;
using IXRARIX.Core.Utility;
using Newtonsoft.Json;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Writes a material into a project file and reads it back: its kind, then its stored values
    /// as JSON text, so a custom material travels with the project.
    /// </summary>
    public static class MaterialFactory
    {
        private const int CURRENT_VERSION = 20261214;

        public static void Write(BinaryWriter stream, Material material)
        {
            Debugging.AssertObject(material, "material sent to MaterialFactory.Write");
            stream.Write(CURRENT_VERSION);
            stream.Write(material.Kind);
            stream.Write(JsonConvert.SerializeObject(material));
        }

        public static Material Read(BinaryReader stream)
        {
            int version = stream.ReadInt32();
            if (version != CURRENT_VERSION)
            {
                throw new IXRARIXException($"Unknown material version {version} in the file.");
            }
            string kind = stream.ReadString();
            Type type = MaterialKind(kind) ?? throw new IXRARIXException($"Unknown material kind {kind} in the file.");
            return (Material)JsonConvert.DeserializeObject(stream.ReadString(), type);
        }

        public static T Read<T>(BinaryReader stream) where T : Material
        {
            return Read(stream) as T ?? throw new IXRARIXException($"The file holds no {typeof(T).Name} material here.");
        }

        /// <summary>
        /// The material class named by a kind such as "Steel", or null.
        /// </summary>
        public static Type MaterialKind(string kind)
        {
            Type type = typeof(Material).Assembly.GetType(typeof(Material).Namespace + "." + kind);
            return type != null && type.IsSubclassOf(typeof(Material)) && !type.IsAbstract ? type : null;
        }
    }
}
