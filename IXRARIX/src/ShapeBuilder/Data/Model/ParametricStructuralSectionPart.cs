/*
 * Defines an array part whose cross-section is a parametric shape, stored as the result of the
 * shape's Clone. The constructors, ChangeParametricShape, project assignment and Read all set the
 * shape through InternalChangeParametricShape. That method asserts the shape is defined with valid
 * dimensions, stores its clone and rebuilds the geometry parts. Validation asks the base class
 * first and checks the shape's dimensions only when the base reports no error. Serialization
 * writes the base data and the factory-written shape between two copies of the version number.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Parametric;
using System;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class ParametricStructuralSectionPart : ArrayPart
    {
        /// <summary>
        /// Set through InternalChangeParametricShape, except for a brief direct assignment in Read.
        /// </summary>
        BaseParametricShape mShape;

        //  we have to provide a default for every value, for some reason, it won't work otherwise
        public ParametricStructuralSectionPart()
        {
            // Starting from a RectangleShape gives the parameterless constructor a shape and
            // geometry parts before any other state is assigned.
            InternalChangeParametricShape(new RectangleShape());
        }
        public ParametricStructuralSectionPart(string name,
                                               BaseParametricShape shape,
                                               Material material,
                                               int number1,
                                               int number2,
                                               double spacing1,
                                               double spacing2)
            :
                base(name,
                     material,
                     number1,
                     number2,
                     spacing1,
                     spacing2)
        {
            InternalChangeParametricShape(shape);
        }

        /// <summary>
        /// Base state is copied first, then the source's shape goes through the same checked path,
        /// so this part stores its own clone and rebuilds its geometry parts.
        /// </summary>
        public ParametricStructuralSectionPart(ParametricStructuralSectionPart ssa)
            :
                base(ssa)
        {
            InternalChangeParametricShape(ssa.mShape);
        }

        public override StructuralSectionPart Clone()
        {
            ParametricStructuralSectionPart par = new ParametricStructuralSectionPart(this);
            return par;
        }
        public override ArrayPart ArrayPartClone()
        {
            return new ParametricStructuralSectionPart(this);
        }

        #region Stored Parametric Shape

        public Type ContainedType { get { return mShape.GetType(); } }
        public override string ContainedName { get { return mShape.DetailedName; } }

        public void ChangeParametricShape(BaseParametricShape shape)
        {
            // CheckID runs only on this public path; the constructors, project assignment and Read
            // change the shape without it.
            CheckID();
            InternalChangeParametricShape(shape);
        }
        public BaseParametricShape CopyOfParametricShape()
        {
            return mShape.Clone();
        }

        public override bool LocationPointIsCentroid { get { return true; } }


        /// <summary>
        /// Gives the base class the stored parametric shape as its geometry.
        /// </summary>
        protected override IXRARIX.Data.Shapes.IShapeGeometry Shape { get { return mShape; } }

        //rename to differentiate it from the main one.
        private void InternalChangeParametricShape(BaseParametricShape shape)
        {
            Core.Utility.Debugging.AssertObject(shape, "shape must be defined");
            Core.Utility.Debugging.AssertCondition(shape.HasValidDimensions, "this needs to be checked before changing the shape");
            // The clone is stored rather than the caller's object, and SetupGeometryParts must
            // follow so the geometry parts match the new shape.
            mShape = shape.Clone();
            SetupGeometryParts();
        }

        public override void PrivateProjectAssignment(IXRARIX.Data.IBaseData d)
        {
            ParametricStructuralSectionPart psa = d as ParametricStructuralSectionPart;
            // Base assignment runs before the shape is replaced, so the geometry parts are rebuilt
            // after the base state is in place.
            base.PrivateProjectAssignment(psa);

            InternalChangeParametricShape(psa.mShape);
        }

        public override string IsValid()
        {
            string base_error = base.IsValid();
            // Returns the first error found; the shape's dimensions are checked only when the base
            // reports null, and a final null means the part is valid.
            if (base_error == null)
                base_error = mShape.ValidateDimensions();
            return base_error;
        }
        #endregion

        #region Read and Write

        /// <summary>
        /// FirstVersion and CurrentVersion are equal, so one file layout exists; Read checks
        /// against CurrentVersion.
        /// </summary>
        private int FirstVersion { get { return 20130409; } }
        private int CurrentVersion { get { return 20130409; } }
        public override void Write(System.IO.BinaryWriter stream)
        {
            // Only parts with a positive ID are expected to be written.
            Core.Utility.Debugging.CheckCondition(ID > 0);
            // Layout is version, base data, shape, version again; Read consumes the same fields in
            // the same order.
            stream.Write(CurrentVersion);
            base.Write(stream);
            ParametricShapeFactory.Write(stream, mShape);
            stream.Write(CurrentVersion);
        }
        public override void Read(System.IO.BinaryReader stream, IXRARIX.Core.Interfaces.IReadReference project)
        {
            int version= IXRARIX.Core.Interfaces.ReadFile.CheckVersion (stream, "ParametricStructuralSectionPart",CurrentVersion);
            base.Read(stream, project);
            // The shape is assigned directly here, then passed through
            // InternalChangeParametricShape after the trailing version check, so it is asserted,
            // replaced by its clone and the geometry parts are rebuilt.
            mShape = ParametricShapeFactory.Read(stream);
            IXRARIX.Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
            InternalChangeParametricShape(mShape);
        }

        #endregion
    }
}
