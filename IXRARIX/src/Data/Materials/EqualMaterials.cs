/*
 * One shared comparer lets hash sets and dictionaries treat two Material objects as equal whenever
 * IsSameMaterial holds.
 */
using System;
using System.Collections.Generic;

namespace IXRARIX.Data.Materials
{
    /// <summary>
    /// Compares materials by IsSameMaterial.
    /// </summary>
    public sealed class EqualMaterials : IEqualityComparer<Material>
    {
        private EqualMaterials()
        {
        }

        public static EqualMaterials Instance { get; } = new EqualMaterials();

        public bool Equals(Material x, Material y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            return x != null && x.IsSameMaterial(y);
        }

        public int GetHashCode(Material obj)
        {
            // Paths are hashed ignoring case, matching the path test in IsSameMaterial, so
            // materials that compare equal share a hash.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Path);
        }
    }
}
