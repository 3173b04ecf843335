/*
 * Holds one outline polygon and its holes as Polygon3D instances built from the inputs, and moves
 * or rotates them together. A clockwise boundary marks a hole region, which reports no holes of
 * its own, and SetHoleStatus sets that ordering.
 */
using System.Collections.Generic;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class GeometryPart : IGeometryPart
    {
        private Polygon3D mBoundary;
        private List<Polygon3D> mHoles;
        public GeometryPart(IPolygon3D boundary, IEnumerable<IPolygon3D> holes)
        {
            Debugging.AssertObject(boundary, "boudary passed to GeometryPart");
            Debugging.AssertObject(holes, "holes passed to GeometryPart");

            mBoundary = new Polygon3D(boundary);
            
            mHoles = holes.Select(h => new Polygon3D(h)).ToList();
        }

        public IPolygon3D Boundary => mBoundary;        

        /// <summary>
        /// A clockwise boundary reports an empty hole list, whatever mHoles contains.
        /// </summary>
        public IEnumerable<IPolygon3D> Holes => mBoundary.HasClockwiseOrdering ? Enumerable.Empty<IPolygon3D>() : mHoles;        

        internal void SetHoleStatus(bool isHole)
        {
            // Reverses the corners only when the current ordering differs from the requested
            // status, so calling it twice with the same value changes nothing.
            if (isHole != mBoundary.HasClockwiseOrdering)
                mBoundary.ReverseCorners();
        }

        internal void MoveBy(double dx, double dy, double dz)
        {
            mBoundary.MoveBy(dx, dy, dz);
            foreach (var h in mHoles)
                h.MoveBy(dx, dy, dz);
        }

        internal void RotateAbout(IPoint3D centerOfRotation, double deltaAngle, IVector3D axis)
        {
            mBoundary.RotateAbout(centerOfRotation, deltaAngle, axis);
            foreach (var h in mHoles)
                h.RotateAbout(centerOfRotation, deltaAngle, axis);

            // After a rotation about the global X or Y axis the corners of every polygon are
            // reversed, whatever the angle; rotations about other axes keep the ordering.
            if (Vector3D.GlobalY == axis || Vector3D.GlobalX == axis)
            {
                mBoundary.ReverseCorners();
                foreach (var h in mHoles)
                    h.ReverseCorners();
            }
        }
    }
}
