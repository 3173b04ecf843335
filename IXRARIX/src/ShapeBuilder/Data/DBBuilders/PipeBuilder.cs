/*
 * Collects a pipe section's input dimensions, builds a DB_Pipe database record from them, and then
 * exposes that record's section properties. The constructor sets OuterDiameter from the
 * calculator's Width and leaves Thickness at -1, which UnknownProperties always lists as unknown.
 * ConstructRealShape must run before any derived getter. It stores the new DB_Pipe in mRealShape,
 * and every read-only property checks that field through CheckShape and then reads the same-named
 * member of it. A failure during construction is returned as an error string rather than thrown.
 */
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    /// <summary>
    /// Builds a pipe database record
    /// </summary>
    public class PipeBuilder : BaseBuilder, IPipe
    {
        // Data members
        //
        private DB_Pipe mRealShape;
        /// <summary>
        /// Static, so it is shared by all instances and returned as is from UnknownProperties. The
        /// pipe therefore reports Thickness as unknown even after a caller has set it.
        /// </summary>
        static string[] mUnknowns = { "Thickness" };

        // Constructor
        //
        public PipeBuilder(SimpleProperties results, string defaultMaterial)
            : base(defaultMaterial)
        {
            // Init
            //
            mRealShape = null;
            Thickness = -1;                     // Forces to have to be set
            // The pipe's outer diameter comes from the calculator's overall Width; results.Depth
            // is never read.
            OuterDiameter = results.Width;
            // Both shear areas start at zero and go to DB_Pipe as they are unless a caller changes
            // them before ConstructRealShape.
            ShearArea1 = 0;
            ShearArea2 = 0;
        }

        // Methods
        //
        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            // Init
            //
            error = null;

            // Create
            //
            try
            {
                // The argument order here (shear areas, then Thickness, then OuterDiameter)
                // differs from the rectangle builders, so match it against the DB_Pipe parameter
                // list when editing. Inputs are read at this moment, so later edits do not reach
                // the record until this runs again.
                mRealShape = new DB_Pipe(shapeName, true, database, category, DefaultMaterial, ShearArea1, ShearArea2, Thickness, OuterDiameter);
            }
            catch (Exception except)
            {
                // The exception is caught and only its message is kept. The assignment above never
                // completed, so mRealShape keeps whatever it held before.
                error = except.Message;
            }

            // Callers must check error. On failure this is null if no earlier call succeeded, or
            // otherwise the record from the last successful call.
            return mRealShape;
        }

        // Properties
        //
        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties { get { return mUnknowns; } }

        /// <summary>
        /// Both inputs have no Browsable(false), so a property browser shows them for editing,
        /// unlike the derived values below.
        /// </summary>
        public double Thickness { get; set; }
        public double OuterDiameter { get; set; }

        /// <summary>
        /// Edited like the dimensions and passed to DB_Pipe only when ConstructRealShape runs.
        /// </summary>
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }
        
        /// <summary>
        /// Shared guard for every derived getter. If the assertion does not stop execution, the
        /// getter's next dereference of a null mRealShape throws NullReferenceException.
        /// </summary>
        void CheckShape()
        {
            Debugging.AssertCondition(mRealShape != null, "Must call ConstructRealShape before accessing derived properties");
        }

        /// <summary>
        /// Every read-only value from here on follows the same pattern: call CheckShape, then read
        /// mRealShape. They all reflect the inputs as they stood at the last successful
        /// ConstructRealShape, not the current property values.
        /// </summary>
        [Browsable(false)]
        public double Area
        {
            get
            {
                CheckShape();
                return mRealShape.Area;
            }
        }

        [Browsable(false)]
        public double Ix
        {
            get
            {
                CheckShape();
                return mRealShape.Ix;
            }
        }

        [Browsable(false)]
        public double Iy
        {
            get
            {
                CheckShape();
                return mRealShape.Iy;
            }
        }

        /// <summary>
        /// A null from DB_Pipe is passed through unchanged and is not replaced by a default.
        /// </summary>
        [Browsable(false)]
        public double? J
        {
            get
            {
                CheckShape();
                return mRealShape.J;
            }
        }

        /// <summary>
        /// DB_Pipe is not given an inner diameter, so this value comes from the record's own
        /// handling of OuterDiameter and Thickness.
        /// </summary>
        [Browsable(false)]
        public double InnerDiameter
        {
            get
            {
                CheckShape();
                return mRealShape.InnerDiameter;
            }
        }

        [Browsable(false)]
        public double C
        {
            get
            {
                CheckShape();
                return mRealShape.C;
            }
        }

        /// <summary>
        /// The record is not given this ratio either, so it depends on the diameter and thickness
        /// used at build time.
        /// </summary>
        [Browsable(false)]
        public double D_t
        {
            get
            {
                CheckShape();
                return mRealShape.D_t;
            }
        }

        [Browsable(false)]
        public double Depth
        {
            get
            {
                CheckShape();
                return mRealShape.Depth;
            }
        }

        /// <summary>
        /// This is read from the built record, not from OuterDiameter, so it can differ from the
        /// input if OuterDiameter was edited after construction.
        /// </summary>
        [Browsable(false)]
        public double Width
        {
            get
            {
                CheckShape();
                return mRealShape.Width;
            }
        }

        [Browsable(false)]
        public double Ixy
        {
            get
            {
                CheckShape();
                return mRealShape.Ixy;
            }
        }

        [Browsable(false)]
        public double Ip
        {
            get
            {
                CheckShape();
                return mRealShape.Ip;
            }
        }

        [Browsable(false)]
        public double SxPlus
        {
            get
            {
                CheckShape();
                return mRealShape.SxPlus;
            }
        }

        [Browsable(false)]
        public double SxMinus
        {
            get
            {
                CheckShape();
                return mRealShape.SxMinus;
            }
        }

        [Browsable(false)]
        public double SyPlus
        {
            get
            {
                CheckShape();
                return mRealShape.SyPlus;
            }
        }

        [Browsable(false)]
        public double SyMinus
        {
            get
            {
                CheckShape();
                return mRealShape.SyMinus;
            }
        }

        [Browsable(false)]
        public double Zx
        {
            get
            {
                CheckShape();
                return mRealShape.Zx;
            }
        }

        [Browsable(false)]
        public double Zy
        {
            get
            {
                CheckShape();
                return mRealShape.Zy;
            }
        }

        /// <summary>
        /// This is nullable like J, and a null is returned as is.
        /// </summary>
        [Browsable(false)]
        public double? Cw
        {
            get
            {
                CheckShape();
                return mRealShape.Cw;
            }
        }

        /// <summary>
        /// The shear centre coordinates are nullable and come straight from the record with no
        /// substitution.
        /// </summary>
        [Browsable(false)]
        public double? ShearCenterX
        {
            get
            {
                CheckShape();
                return mRealShape.ShearCenterX;
            }
        }

        [Browsable(false)]
        public double? ShearCenterY
        {
            get
            {
                CheckShape();
                return mRealShape.ShearCenterY;
            }
        }

        [Browsable(false)]
        public double R1
        {
            get
            {
                CheckShape();
                return mRealShape.R1;
            }
        }

        [Browsable(false)]
        public double R2
        {
            get
            {
                CheckShape();
                return mRealShape.R2;
            }
        }

        [Browsable(false)]
        public double Rx
        {
            get
            {
                CheckShape();
                return mRealShape.Rx;
            }
        }

        [Browsable(false)]
        public double Ry
        {
            get
            {
                CheckShape();
                return mRealShape.Ry;
            }
        }

        [Browsable(false)]
        public double? Ro
        {
            get
            {
                CheckShape();
                return mRealShape.Ro;
            }
        }

        [Browsable(false)]
        public double? H
        {
            get
            {
                CheckShape();
                return mRealShape.H;
            }
        }

        /// <summary>
        /// The centroid is read from the record and is not computed from the input diameter.
        /// </summary>
        [Browsable(false)]
        public double CentroidX
        {
            get
            {
                CheckShape();
                return mRealShape.CentroidX;
            }
        }


        [Browsable(false)]
        public double CentroidY
        {
            get
            {
                CheckShape();
                return mRealShape.CentroidY;
            }
        }

        [Browsable(false)]
        public double I1
        {
            get
            {
                CheckShape();
                return mRealShape.I1;
            }
        }

        [Browsable(false)]
        public double I2
        {
            get
            {
                CheckShape();
                return mRealShape.I2;
            }
        }

        [Browsable(false)]
        public double S1Plus
        {
            get
            {
                CheckShape();
                return mRealShape.S1Plus;
            }
        }

        [Browsable(false)]
        public double S1Minus
        {
            get
            {
                CheckShape();
                return mRealShape.S1Minus;
            }
        }

        [Browsable(false)]
        public double S2Plus
        {
            get
            {
                CheckShape();
                return mRealShape.S2Plus;
            }
        }

        [Browsable(false)]
        public double S2Minus
        {
            get
            {
                CheckShape();
                return mRealShape.S2Minus;
            }
        }

        /// <summary>
        /// The principal values below are forwarded in the same way, so they also need a successful
        /// ConstructRealShape first.
        /// </summary>
        [Browsable(false)]
        public double PrincipalAngle
        {
            get
            {
                CheckShape();
                return mRealShape.PrincipalAngle;
            }
        }

        /// <summary>
        /// This returns whatever point object the record exposes, typed as IPoint3D.
        /// </summary>
        [Browsable(false)]
        public IXRARIX.Core.Interfaces.IPoint3D PrincipalShearCenter
        {
            get
            {
                CheckShape();
                return mRealShape.PrincipalShearCenter;
            }
        }
    }
}
