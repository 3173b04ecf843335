/*
 * Holds a structural section part whose cross-section is a parametric shape, built on ArrayPart's
 * name, material and array layout. Every constructor, shape change, project assignment and read
 * sends the shape through one private routine. That routine stores the shape's Clone and rebuilds
 * the geometry parts, which the base reads through the Shape property. Writing emits a version
 * stamp, the base data, the shape and a closing stamp, and reading consumes them in that order.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Parametric;
using System;
using System.IO;

namespace IXRARIX.ShapeBuilder.Data.Model
{
	public class ParametricStructuralSectionPart : ArrayPart
	{
		private BaseParametricShape mShape;

		public ParametricStructuralSectionPart()
			: base()
		{
			// The parameterless constructor starts from a RectangleShape so ContainedType and
			// ContainedName have a shape to read.
			InternalChangeParametricShape(new RectangleShape());
		}

		public ParametricStructuralSectionPart(string name, BaseParametricShape shape, Material material, int number1, int number2, double spacing1, double spacing2)
			: base(name, material, number1, number2, spacing1, spacing2)
		{
			InternalChangeParametricShape(shape);
		}

		public ParametricStructuralSectionPart(string name, BaseParametricShape shape, Material material)
			: base(name, material, IXRARIX.Core.Geometry.Point3D.Origin, false)
		{
			InternalChangeParametricShape(shape);
		}

		public ParametricStructuralSectionPart(ParametricStructuralSectionPart ssa)
			: base(ssa)
		{
			InternalChangeParametricShape(ssa.mShape);
		}

		public override StructuralSectionPart Clone()
		{
			return new ParametricStructuralSectionPart(this);
		}

		public override ArrayPart ArrayPartClone()
		{
			return new ParametricStructuralSectionPart(this);
		}

		public Type ContainedType
		{
			get { return mShape.GetType(); }
		}

		public override string ContainedName
		{
			get { return mShape.DetailedName; }
		}

		public void ChangeParametricShape(BaseParametricShape shape)
		{
			// CheckID runs only on this public path; constructors, assignment and Read call the
			// private routine directly.
			CheckID();
			InternalChangeParametricShape(shape);
		}

		public BaseParametricShape CopyOfParametricShape()
		{
			return mShape.Clone();
		}

		public override bool LocationPointIsCentroid
		{
			get { return true; }
		}

		protected override IShapeGeometry Shape
		{
			get { return mShape; }
		}

		private void InternalChangeParametricShape(BaseParametricShape shape)
		{
			Debugging.AssertObject(shape, "shape must be defined");
			// Callers must ensure HasValidDimensions beforehand, since this is an assertion and
			// not a handled failure.
			Debugging.AssertCondition(shape.HasValidDimensions, "this needs to be checked before changing the shape");
			mShape = shape.Clone();
			// Rebuilding must follow the assignment so the geometry parts reflect the newly stored
			// shape.
			SetupGeometryParts();
		}

		public override void PrivateProjectAssignment(IBaseData d)
		{
			ParametricStructuralSectionPart ssa = d as ParametricStructuralSectionPart;
			base.PrivateProjectAssignment(ssa);
			InternalChangeParametricShape(ssa.mShape);
		}

		public override string IsValid()
		{
			string results = base.IsValid();
			// Shape dimensions are checked only when the base reports no problem, so a base
			// message takes precedence.
			if (results == null)
				results = mShape.ValidateDimensions();
			return results;
		}

		int FirstVersion
		{
			get { return 20130409; }
		}

		int CurrentVersion
		{
			get { return 20130409; }
		}

		public override void Write(BinaryWriter stream)
		{
			Debugging.CheckCondition(ID > 0);
			stream.Write(CurrentVersion);
			base.Write(stream);
			ParametricShapeFactory.Write(stream, mShape);
			// The trailing stamp lets Read confirm with DoubleCheckVersion that the shape data
			// ended where expected.
			stream.Write(CurrentVersion);
		}

		public override void Read(BinaryReader stream, IReadReference project)
		{
			int fileVersion = ReadFile.CheckVersion(stream, "ParametricStructuralSectionPart", CurrentVersion);
			base.Read(stream, project);
			mShape = ParametricShapeFactory.Read(stream);
			ReadFile.DoubleCheckVersion(stream, fileVersion);
			// The factory result goes back through the private routine so it is asserted, cloned
			// and its geometry rebuilt like any other shape change.
			InternalChangeParametricShape(mShape);
		}
	}
}
