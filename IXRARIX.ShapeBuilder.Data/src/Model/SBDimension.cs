/*
 * A dimension annotation whose visual comes from the static GraphicsFactory callback, which has to
 * be assigned before any visual is created.
 */
using IXRARIX.Data.Annotations;
using System;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public class SBDimension : Dimension
    {
        public static Action<SBDimension> GraphicsFactory;

        public SBDimension(Measure option, DimensionTarget start, DimensionTarget end, DimensionTarget angleCenter = null, bool autoCreated = false)
            : base(option, start, end, angleCenter, autoCreated) { }

        public SBDimension() : base() { }

        public SBDimension(Dimension toCopy) : base(toCopy) { }

        public SBDimension Clone() => new SBDimension(this);        

        protected override void CreateVisual()
        {
            // Passes this dimension to the factory; with no factory assigned the call throws.
            GraphicsFactory(this);
        }
    }
}
