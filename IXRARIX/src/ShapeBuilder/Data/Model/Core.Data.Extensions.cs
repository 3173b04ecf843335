using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Data.Materials;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    /// <summary>
    /// a collection of extensions for the IReadOnly model.  We've tried to abstract much of the Shape Builder stuff
    /// </summary>
    public static class ModelExtensions
	{
        public static IBox3D Extents(this IReadOnlyModel model)
        {
            // Holes are excluded, so they never widen the extents.
            var parts = model.ShapeParts.Where(p => !p.IsAHole).ToArray();
            if (!parts.Any())
                return new Core.Geometry.Box3D(12, 12, 0);
             return parts.SelectMany(part => part.Geometry.SelectMany(outline => outline.Boundary.CornerPoints)).Bounds();
        }

        /// <summary>
        /// returns true if the model contains more than 1 material
        /// </summary>
        public static bool IsComposite(this IReadOnlyModel model)
        {
            var materialsUsed = model.MaterialsUsed();
            return materialsUsed.Count > 1;
        }

        /// <summary>
        /// list of distinct materials used in the model
        /// </summary>
        public static IReadOnlyList<Material> MaterialsUsed(this IReadOnlyModel model)
        {
            // Materials are deduplicated with EqualMaterials, so separate instances it treats as
            // equal count once; order follows the first part that uses each material.
            return model.ShapeParts.Select(p => p.Material)
                .Distinct(EqualMaterials.Instance).ToList();
        }
    }
}
