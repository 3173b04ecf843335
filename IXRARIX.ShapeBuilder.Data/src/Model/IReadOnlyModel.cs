/*
 * Declares the read-only view of a cross-section model and the options used to arrange its shapes.
 * A model holds a list of section parts and a base material; each part has an optional material, a
 * flag marking it as a hole, and geometry made of boundary polygons that may contain holes.
 */
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.FEA;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using System.Collections.Generic;
using System.Collections.Immutable;
using IXRARIX.ShapeBuilder.Data.Reporting;

namespace IXRARIX.ShapeBuilder.Data.Model;

public enum SnapMethod
{
    LeftRight,
    TopBottom,
}

public enum SpacingMethod
{
    Horizontal,
    Vertical,
}

public enum AlignmentMethod
{
    Top,
    Bottom,
    Left,
    Right,
    Horizontal,
    Vertical,
}

public enum MovementMethod
{
    Up,
    Down,
    Left,
    Right,
}

public interface IGeometryPart
{
    IPolygon3D Boundary { get; }
    IEnumerable<IPolygon3D> Holes { get; }
}

public interface IStructuralSectionPart : IBaseData, IID
{
    Material? Material { get; }
    IEnumerable<IGeometryPart> Geometry { get; }
    /// <summary>
    /// Clone returns the concrete StructuralSectionPart type, not the interface.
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
