/*
 * Collects a solid rectangle's Width, Depth and optional J and Cw, builds a DB_Rectangle record
 * from them, and exposes that record's section properties. Width and Depth come from the
 * calculator results, while J and Cw come from the caller and may be null. UnknownProperties
 * reports each null one as unknown. ConstructRealShape turns the nullable values into doubles and
 * builds the record, and every derived getter asserts the record exists before reading it. The
 * record field is protected, so derived builders can share it.
 */
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Core.Utility;

using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    /// <summary>
    /// Builds a rectangle database record
    /// </summary>
    public class RectangleBuilder : BaseBuilder, IRectangle
    {
        // Data members
        //
        protected DB_Rectangle mRealRectangle;
        
        // Constructor
        //
        public RectangleBuilder( SimpleProperties results, string defaultMaterial, double? j, double? cw )
            : base( defaultMaterial )
        {
            // Init
            //
            mRealRectangle = null;

            // Only Width and Depth are taken from the calculator; Area and the moments are left to
            // DB_Rectangle.
            Width = results.Width;
            Depth = results.Depth;
            // A null here means the caller had no value; it stays null until set and makes
            // UnknownProperties list it.
            J = j;
            Cw = cw;
            ShearArea1 = 0;                 // Forces to have to be non-default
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
                // These base helpers convert the nullable inputs to plain doubles. They sit inside
                // the try, so any exception they raise is returned as error text, just like one
                // from the constructor.
                double j = JToDouble( J );
                double cw = CwToDouble( Cw );

                // The shear areas go last here, which differs from the pipe and tube constructors.
                mRealRectangle = new DB_Rectangle( shapeName, true, database, category, DefaultMaterial, Width, Depth, j, cw, ShearArea1, ShearArea2 );
            }
            catch( Exception except )
            {
                // Only the message is kept, and mRealRectangle is left unchanged.
                error = except.Message;
            }
            
            // Callers must check error, because on failure this is null or the record from an
            // earlier successful call.
            return mRealRectangle;
        }

        // Properties
        //
        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                // A new list is built on each read, so it follows the current values. For example,
                // with J set and Cw null it holds just "Cw", and it is empty once both are set.
                var unknowns = new List<string>();

                if( J == null ) { unknowns.Add( "J" ); }
                if( Cw == null ) { unknowns.Add( "Cw" ); }

                return unknowns;
            }
        }

        /// <summary>
        /// This compares the current inputs rather than the built record, so it updates as soon as
        /// Width or Depth is edited, without calling ConstructRealShape.
        /// </summary>
        public bool IsSquare { get { return DoubleUtility.Equals( Width, Depth ); } }

        /// <summary>
        /// Width and Depth are editable inputs here. On the pipe, Width is a derived value read
        /// from the record.
        /// </summary>
        public double Width { get; set; }
        public double Depth { get; set; }
        
        /// <summary>
        /// The shear areas start at zero and reach DB_Rectangle only when ConstructRealShape runs.
        /// </summary>
        public double ShearArea1 { get; set; }
        public double ShearArea2 { get; set; }

        /// <summary>
        /// These remain nullable on the builder so "unknown" can be told apart from zero; the
        /// conversion to double happens only at build time.
        /// </summary>
        public double? J { get; set; }
        public double? Cw { get; set; }

        /// <summary>
        /// Guard used by every derived getter below. If the assertion lets execution continue,
        /// reading a null mRealRectangle throws NullReferenceException.
        /// </summary>
        void CheckShape()
        {
            Debugging.AssertCondition( mRealRectangle != null, "Must call ConstructRealShape before accessing derived properties" );
        }

        /// <summary>
        /// Each read-only value from here on calls CheckShape and then reads mRealRectangle. The
        /// values reflect the inputs from the last successful build, not later edits.
        /// </summary>
        [Browsable(false)]
        public double Ixy
        {
            get
            {
                CheckShape();
                return mRealRectangle.Ixy;
            }
        }

        [Browsable(false)]
        public double Ix
        {
            get
            {
                CheckShape();
                return mRealRectangle.Ix;
            }
        }

        [Browsable(false)]
        public double Iy
        {
            get
            {
                CheckShape();
                return mRealRectangle.Iy;
            }
        }

        [Browsable(false)]
        public double Ip
        {
            get
            {
                CheckShape();
                return mRealRectangle.Ip;
            }
        }

        [Browsable(false)]
        public double SxPlus
        {
            get
            {
                CheckShape();
                return mRealRectangle.SxPlus;
            }
        }

        [Browsable(false)]
        public double SxMinus
        {
            get
            {
                CheckShape();
                return mRealRectangle.SxMinus;
            }
        }

        [Browsable(false)]
        public double SyPlus
        {
            get
            {
                CheckShape();
                return mRealRectangle.SyPlus;
            }
        }

        [Browsable(false)]
        public double SyMinus
        {
            get
            {
                CheckShape();
                return mRealRectangle.SyMinus;
            }
        }

        [Browsable(false)]
        public double Zx
        {
            get
            {
                CheckShape();
                return mRealRectangle.Zx;
            }
        }

        [Browsable(false)]
        public double Zy
        {
            get
            {
                CheckShape();
                return mRealRectangle.Zy;
            }
        }

        /// <summary>
        /// These nullable values come from the record and are returned unchanged, null included.
        /// </summary>
        [Browsable(false)]
        public double? ShearCenterX
        {
            get
            {
                CheckShape();
                return mRealRectangle.ShearCenterX;
            }
        }

        [Browsable(false)]
        public double? ShearCenterY
        {
            get
            {
                CheckShape();
                return mRealRectangle.ShearCenterY;
            }
        }

        [Browsable(false)]
        public double R1
        {
            get
            {
                CheckShape();
                return mRealRectangle.R1;
            }
        }

        [Browsable(false)]
        public double R2
        {
            get
            {
                CheckShape();
                return mRealRectangle.R2;
            }
        }

        [Browsable(false)]
        public double Rx
        {
            get
            {
                CheckShape();
                return mRealRectangle.Rx;
            }
        }

        [Browsable(false)]
        public double Ry
        {
            get
            {
                CheckShape();
                return mRealRectangle.Ry;
            }
        }

        /// <summary>
        /// This is forwarded as nullable with no default, like the shear centre.
        /// </summary>
        [Browsable(false)]
        public double? Ro
        {
            get
            {
                CheckShape();
                return mRealRectangle.Ro;
            }
        }

        [Browsable(false)]
        public double? H
        {
            get
            {
                CheckShape();
                return mRealRectangle.H;
            }
        }

        [Browsable(false)]
        public double CentroidX
        {
            get
            {
                CheckShape();
                return mRealRectangle.CentroidX;
            }
        }

        [Browsable(false)]
        public double CentroidY
        {
            get
            {
                CheckShape();
                return mRealRectangle.CentroidY;
            }
        }

        /// <summary>
        /// Area is derived here because this builder takes no area input, whereas the tube builder
        /// stores Area as an input.
        /// </summary>
        [Browsable(false)]
        public double Area
        {
            get
            {
                CheckShape();
                return mRealRectangle.Area;
            }
        }

        [Browsable(false)]
        public double I1
        {
            get
            {
                CheckShape();
                return mRealRectangle.I1;
            }
        }

        [Browsable(false)]
        public double I2
        {
            get
            {
                CheckShape();
                return mRealRectangle.I2;
            }
        }

        [Browsable(false)]
        public double S1Plus
        {
            get
            {
                CheckShape();
                return mRealRectangle.S1Plus;
            }
        }

        [Browsable(false)]
        public double S1Minus
        {
            get
            {
                CheckShape();
                return mRealRectangle.S1Minus;
            }
        }

        [Browsable(false)]
        public double S2Plus
        {
            get
            {
                CheckShape();
                return mRealRectangle.S2Plus;
            }
        }

        [Browsable(false)]
        public double S2Minus
        {
            get
            {
                CheckShape();
                return mRealRectangle.S2Minus;
            }
        }

        /// <summary>
        /// The principal values need a built record like the rest.
        /// </summary>
        [Browsable(false)]
        public double PrincipalAngle
        {
            get
            {
                CheckShape();
                return mRealRectangle.PrincipalAngle;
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
                return mRealRectangle.PrincipalShearCenter;
            }
        }
    }
}
