/*
 * Read-only views of the shape model. Each part has a material, geometry pieces made of one
 * boundary with holes, and a flag that marks a part as a hole. The model lists its parts, a base
 * material and shear flow locations, and builds unique shape names from a base name.
 */
using System.Collections.Generic;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.ShapeProfiles.Base;
using IXRARIX.ShapeBuilder.Data.Graphics;
using DataTable = System.Data.DataTable;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public interface IGeometryPart
    {
        IPolygon3D Boundary { get; }
        IEnumerable<IPolygon3D> Holes { get; }
    }

    public interface IStructuralSectionPart : IBaseData, IID
    {
        Material Material { get; }
        IEnumerable<IGeometryPart> Geometry { get; }
        /// <summary>
        /// Returns the concrete StructuralSectionPart, not the interface.
        /// </summary>
        StructuralSectionPart Clone();
        bool IsAHole { get; }
    }

    public interface IReadOnlyModel
    {
        IReadOnlyList<StructuralSectionPart> ShapeParts { get; }
        string GetUniqueShapeName(string baseName);

        Material BaseMaterial { get; }
        ShearFlowLocations ShearFlowLocations { get; }
    }
}
