/*
 * Collects a rolled rectangular tube's measured section values, wall dimensions and fillets, and
 * builds a DB_RectangularTube record with extra ratios computed by RolledTubeShape. Area, Ix, Iy,
 * Width and Depth come from the calculator, while J and Cw come from the caller. Zx and Zy pass
 * through the base GetZ helper, which also sets mNeededZ. Thickness and both fillets start at -1
 * and are always listed as unknown, and J, Cw and the Z flag can add more entries.
 * ConstructRealShape must succeed before any derived getter, each of which asserts the record
 * exists and then reads it.
 */
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    /// <summary>
    /// Builds a rectangular tube database record
    /// </summary>
    public class RectangularTubeBuilder : BaseBuilder, IRolledRectangularTube
    {
        // Data members
        //
        DB_RectangularTube mRealShape;
        /// <summary>
        /// This is set only in the constructor through GetZ's out parameter. UnknownProperties
        /// passes it to UnknownZ.
        /// </summary>
        readonly bool mNeededZ;
        /// <summary>
        /// This static array is shared by all instances. UnknownProperties copies it before adding
        /// entries, so the shared array itself never grows.
        /// </summary>
        static string[] mUnknowns = { "InsideFillet", "OutsideFillet", "Thickness" };

        // Constructor
        //
        public RectangularTubeBuilder( SimpleProperties results, string defaultMaterial, double? j, double? cw )
            : base( defaultMaterial )
        {
            // Init
            //
            mRealShape = null;

            // The measured values are taken from the calculator as they are and are passed
            // straight into the record, instead of being derived by DB_RectangularTube.
            Area = results.Area;
            Ix = results.Ix;
            Iy = results.Iy;
            J = j;
            Width = results.Width;
            Depth = results.Depth;
            Cw = cw;
            Zx = GetZ(results.Zx, out mNeededZ);
            Zy = GetZ(results.Zy, out mNeededZ);
            // The -1 stays until a caller sets each value. All three are used below both in the
            // RolledTubeShape calculations and in the record.
            InsideFillet = -1;                      // Forces value to be set
            OutsideFillet = -1;
            Thickness = -1;
            // The shear areas start at zero and are passed to the record unchanged unless set.
            ShearArea1 = 0;
            ShearArea2 = 0;
        }

        // Methods
        //
        public override DB_Base ConstructRealShape( string shapeName, string category, string database, out string error )
        {
            // Init
            //
            error = null;

            // Create
            //
            try
            {
                double j = JToDouble( J );
                double cw = CwToDouble( Cw );
                // These ratios are computed from the current Depth, Width, Thickness and
                // InsideFillet when the build runs, so those inputs must be set first. The results
                // are passed into the record as c, b_t and ht_t.
                double c = RolledTubeShape.CalcC(Depth, Width, Thickness);
                double b_t = RolledTubeShape.CalcB_t(Width, Thickness, InsideFillet);
                double ht_t = RolledTubeShape.CalcHt_t(Depth, Thickness, InsideFillet);

                // This runs inside the try, so an exception from it is returned through error and
                // no new record is built.
                CheckZs();

                // The argument order interleaves measured values, shear areas and dimensions, so
                // check it against the DB_RectangularTube constructor when editing.
                mRealShape = new DB_RectangularTube( shapeName, true, database, category, DefaultMaterial, Area, Ix, Iy, j, ShearArea1, ShearArea2, Width, Depth, cw, Zx, Zy, Thickness, c, b_t, ht_t, InsideFillet, OutsideFillet );
            }
            catch( Exception except )
            {
                // Only the message is kept, and mRealShape keeps its earlier value.
                error = except.Message;
            }
            
            // Callers must check error, because on failure this is null or the record from an
            // earlier successful call.
            return mRealShape;
        }

        // Properties
        //
        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // ToList makes a fresh copy on each read, so the J, Cw and Z entries added below
                // never leak into mUnknowns.
                var unknowns = mUnknowns.ToList();

                if( J == null ) { unknowns.Add( "J" ); }
                if( Cw == null ) { unknowns.Add( "Cw" ); }
                // The base UnknownZ decides from the constructor's flag whether to add Z entries.
                UnknownZ( unknowns, mNeededZ );

                return unknowns;
            }
        }

        /// <summary>
        /// These three inputs stay in the unknown list even after they are set.
        /// </summary>
        public double InsideFillet { get; set; }
        public double OutsideFillet { get; set; }
        public double Thickness { get; set; }

        /// <summary>
        /// Unlike the rectangle, Area, Ix and Iy are editable inputs here and are copied into the
        /// record at build time.
        /// </summary>
        public double Area { get; set; }
        public double Ix { get; set; }
        public double Iy { get; set; }
        public double? J { get; set; }
        
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }
       
        public double Width { get; set; }
        public double Depth { get; set; }
        public double? Cw { get; set; }
        /// <summary>
        /// These start at GetZ's result and can be overwritten before the build.
        /// </summary>
        public double Zx { get; set; }
        public double Zy { get; set; }

        /// <summary>
        /// Shared guard for the derived getters below. If the assertion does not halt, a null
        /// mRealShape throws NullReferenceException on the next read.
        /// </summary>
        void CheckShape()
        {
            Debugging.AssertCondition( mRealShape != null, "Must call ConstructRealShape before accessing derived properties" );
        }

        /// <summary>
        /// The record was given the CalcB_t result from build time, so this does not follow later
        /// edits to Width, Thickness or InsideFillet.
        /// </summary>
        [Browsable(false)]
        public double B_t
        {
            get
            {
                CheckShape();
                return mRealShape.B_t;
            }
        }

        /// <summary>
        /// This likewise reflects the CalcHt_t result passed at build time.
        /// </summary>
        [Browsable(false)]
        public double Ht_t
        {
            get
            {
                CheckShape();
                return mRealShape.Ht_t;
            }
        }

        /// <summary>
        /// This reflects the CalcC result computed from Depth, Width and Thickness at build time.
        /// </summary>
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
        /// The remaining values follow the same pattern: CheckShape, then read the record.
        /// </summary>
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

        /// <summary>
        /// These nullable values are returned from the record unchanged, null included.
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
        /// The centroid is read from the record; the builder has no input for it.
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
        /// The principal values need a successful build like the others.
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
        /// This returns the record's point as an IPoint3D.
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
