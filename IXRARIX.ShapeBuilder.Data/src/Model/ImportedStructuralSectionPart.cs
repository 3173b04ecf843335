/*
 * Turns an imported polygon into an array part whose shape is that single polygon, kept
 * counter-clockwise. A private ShapeGeometry adapter presents it as one outline with no holes so
 * the base class can lay it out, and section properties are computed lazily from a mesh of the
 * polygon. Each place that replaces the polygon also resets the lazy properties and rebuilds the
 * geometry parts.
 */
#region using
using IXRARIX.Core;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#endregion

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class ImportedStructuralSectionPart : ArrayPart
    {
        /// <summary>
        /// Version
        /// 20121211   creation point3d->5 
        /// 20130321   location inserted into polygons
        /// </summary>
        const int CURRENT_VERSION = 20130321;

        /// <summary>
        /// A clockwise input marks the part as a hole, and the stored polygon is then reversed to
        /// be counter-clockwise.
        /// </summary>
        public ImportedStructuralSectionPart(string name, IPolygon3D shape, Material material)
            :
            base(name, material, shape.Centroid, shape!=null ? shape.HasClockwiseOrdering : false)
        {
            mShape = new Polygon3D(shape);
            if (mShape.HasClockwiseOrdering)
                mShape.ReverseCorners();
            // The polygon is centred on the origin, while the base was given the original centroid
            // as the location.
            mShape.MoveCentroidTo(Point3D.Origin);

            SetupGeometryParts();

            // The properties are calculated only when Props is first read after this.
            mProps = GetLazyProps();
        }

        public ImportedStructuralSectionPart(ImportedStructuralSectionPart toCopy)
            :
            base(toCopy)
        {
            mShape = new Polygon3D(toCopy.mShape);

            SetupGeometryParts();

            mProps = GetLazyProps();
        }

        /// <summary>
        /// mShape stays null until Read, SetBoundary or project assignment sets it.
        /// </summary>
        public ImportedStructuralSectionPart()
        {
            mShape = null;
        }

        public override StructuralSectionPart Clone()
        {
            return new ImportedStructuralSectionPart(this);
        }

        public override ArrayPart ArrayPartClone()
        {
            return new ImportedStructuralSectionPart(this);
        }
        
        /// <summary>
        /// Adapter presenting the polygon as exactly one outline, each side a straight Arc2D, and
        /// no holes; part numbers other than 0 get null.
        /// </summary>
        private class ShapeGeometry : IShapeGeometry, IShapeArcs, IShapeOutline, IShapePolygons
        {
            readonly IPolygon3D mPoly;
            public ShapeGeometry(IPolygon3D poly)
            {
                mPoly = poly;
            }

            public int Outlines
            {
                get { return 1; }
            }

            public IEnumerable<IArc2D> Outline(int partNumber)
            {
                if (partNumber != 0)
                    return null;

                return mPoly.Sides.Select(side => new Arc2D(side.StartPoint, side.EndPoint)).ToList();
            }

            public IPolygon3D OutlinePolygon(int partNumber)
            {
                if (partNumber != 0)
                    return null;

                return mPoly;
            }

            public int Holes
            {
                get { return 0; }
            }

            public IEnumerable<IArc2D> Hole(int partNumber)
            {
                return null;
            }

            public IPolygon3D HolePolygon(int partNumber)
            {
                return null;
            }
        }

        protected override IShapeGeometry Shape
        {
            // A new adapter on each call, so it reflects the current mShape.
            get { return new ShapeGeometry(mShape); }
        }

        public override bool LocationPointIsCentroid
        {
            get { return false; }
        }

        #region properties

        Polygon3D mShape;

        Lazy<SimpleProperties> mProps;
        #endregion

        public override void PrivateProjectAssignment(IBaseData d)
        {
            var o = d as ImportedStructuralSectionPart;

            Debugging.AssertObject(o, "not imported structural section part");

            base.PrivateProjectAssignment(o);

            mShape = new Polygon3D(o.mShape);

            mProps = GetLazyProps();

            SetupGeometryParts();
        }

        #region public SimpleProperties Props
        /// <summary>
        /// Wraps GetProps so the mesh and calculation run once, on first access, against whatever
        /// mShape holds at that time.
        /// </summary>
        Lazy<SimpleProperties> GetLazyProps()
        {
            return new Lazy<SimpleProperties>(GetProps);
        }

        SimpleProperties GetProps()
        {
            return SimpleCalculator.Calculate(new MeshArea(mShape));
        }

        public SimpleProperties Props
        {
            get
            { 
                return mProps.Value;
            }
        }

        #endregion

        public override string ContainedName
        {
            get { return null; }
        }

        #region file

        public override void Write(BinaryWriter stream)
        {
            stream.Write(CURRENT_VERSION);

            base.Write(stream);

            mShape.Write(stream);

            stream.Write(CURRENT_VERSION);
        }

        /// <summary>
        /// Reads the polygon after the base fields, resets the lazy properties, and rebuilds the
        /// geometry once the trailing version has been checked.
        /// </summary>
        public override void Read(BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, "ImportedStructuralSectionPart", CURRENT_VERSION);

            base.Read(stream, project);

            mShape = new Polygon3D();
            mShape.Read(stream);

            mProps = GetLazyProps();

            ReadFile.DoubleCheckVersion(stream, version);

            SetupGeometryParts();
        }
        #endregion

        public IEnumerable<IPoint3D> BoundaryDefinition
        {
            get
            {
                return mShape.CornerPoints;
            }
        }

        /// <summary>
        /// Replaces the outline and reverses a clockwise input; unlike the constructor it neither
        /// moves the polygon to the origin nor changes the hole flag.
        /// </summary>
        public void SetBoundary(IPolygon3D boundary)
        {
            CheckID();

            mShape = new Polygon3D(boundary);

            if (mShape.HasClockwiseOrdering)
                mShape.ReverseCorners();

            mProps = GetLazyProps();

            SetupGeometryParts();
        }
    }
}
