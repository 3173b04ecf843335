/*
 * Builds an SCL entry for the shape database from the section properties computed for a rectangle.
 * It inherits width, depth, J, Cw and the shear areas from RectangleBuilder and adds one extra
 * input, the volume factor Cv. Cv starts at -1 and is always reported as unknown.
 * ConstructRealShape turns the nullable J and Cw into plain numbers before creating the DB_SCL,
 * and any failure is returned as a message in error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using DB = IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class SCLBuilder : RectangleBuilder
    {
        public SCLBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw) :
            base(results, defaultMaterial, j, cw)
        {
            mRealRectangle = null;
            // The base constructor has already run at this point, so clearing mRealRectangle here
            // discards nothing. The -1 is just Cv's starting value, and Cv is listed as unknown
            // either way.
            Cv = -1;
        }

        public override DB.DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
				// J and Cw are nullable. The BaseBuilder helpers turn them into the plain doubles
				// the DB_SCL constructor takes.
				double j = BaseBuilder.JToDouble(J);
				double cw = BaseBuilder.CwToDouble(Cw);

                // If this constructor throws, mRealRectangle keeps its previous value (null on a
                // first call).
                mRealRectangle = new DB.DB_SCL(shapeName, true, database, category, DefaultMaterial, Width, Depth, Cv,
                                               j, cw, ShearArea1, ShearArea2);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return mRealRectangle;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                List<string> unknowns = base.UnknownProperties.ToList();
                // Cv is added on top of whatever the rectangle base reports, regardless of its
                // current value.
                unknowns.Add("Cv");
                return unknowns;
            }
        }

        [Category("Cross-Section Properties")]
        [DisplayName("Cv")]
        [Description("Volume factor for reference bending design values, unitless.")]
        [Units(ETUnit.UNITLESS_UNIT)]
        public double Cv { get; set; }
    }
}
