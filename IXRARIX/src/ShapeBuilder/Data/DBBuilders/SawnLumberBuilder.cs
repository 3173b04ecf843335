/*
 * Builds a sawn-lumber entry for the shape database from the section properties computed for a
 * rectangle. Besides the actual width and depth inherited from RectangleBuilder, it keeps a
 * nominal width and depth that start as copies of the actual ones. ConstructRealShape passes both
 * pairs to DB_SawnLumber, along with J, Cw and the shear areas. UnknownProperties is not
 * overridden, so the nominal sizes are not flagged as unknown.
 */
using System;
using System.ComponentModel;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Units;
using DB = IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class SawnLumberBuilder : RectangleBuilder
    {
        public SawnLumberBuilder(SimpleProperties results, string defaultMaterial, double? j, double? cw) :
            base(results, defaultMaterial, j, cw)
        {
            mRealRectangle = null;
            // The base constructor has already filled Width and Depth, so these copies hold the
            // computed sizes. For example, an actual width of 1.5 gives a nominal width of 1.5
            // until the caller changes it to 2.
            NominalWidth = Width;
            NominalDepth = Depth;
        }

        public override DB.DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                // The nullable J and Cw are converted by the shared BaseBuilder helpers before the
                // constructor call. These helpers run inside the try, so anything they throw is
                // reported through error.
                double j = BaseBuilder.JToDouble(J);
                double cw = BaseBuilder.CwToDouble(Cw);

                // Actual sizes come before nominal sizes in the argument list. If construction
                // throws, mRealRectangle keeps its previous value.
                mRealRectangle = new DB.DB_SawnLumber(shapeName, true, database, category, DefaultMaterial, Width, Depth, NominalWidth, NominalDepth,
                                    j, cw, ShearArea1, ShearArea2);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return mRealRectangle;
        }

        [DisplayName("Nominal Width")]
        [Category("Dimensions")]
        [Description("Width designated in shape name, length units.")]
        [Units(ETUnit.LENGTH_SMALL_UNIT)]
        public double NominalWidth { get; set; }

        [DisplayName("Nominal Depth")]
        [Units(ETUnit.LENGTH_SMALL_UNIT)]
        [Description("Depth designated in shape name, length units.")]
        [Category("Dimensions")]
        public double NominalDepth { get; set; }
    }
}
