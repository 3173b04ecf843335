/*
 * Pairs part counts with per-part arc sequences for outer boundaries and holes.
 */
using IXRARIX.Core.Geometry;
using System.Collections.Generic;

namespace IXRARIX.Data.Shapes
{
    public interface IShapeArcs : IShapeOutline
    {
        IEnumerable<IArc2D> Outline(int partNumber);

        IEnumerable<IArc2D> Hole(int partNumber);
    }
}
