/*
 * Builds a DB_Post by reusing CircleBuilder's inputs and its stored mRealCircle, and adds a
 * settable nominal diameter.
 */
using System;
using System.ComponentModel;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class PostBuilder : CircleBuilder
    {
        [Description("Diameter designated in shape name, length units.")]
        [DisplayName("Nominal Diameter")]
        [Category("Dimensions")]
        public double NominalDiameter { get; set; }

        /// <summary>
        /// The base constructor runs first, so Diameter already holds its value here.
        /// NominalDiameter starts equal to it until someone sets it.
        /// </summary>
        public PostBuilder(
            SimpleProperties results,
            string defaultMaterial) : base(results, defaultMaterial)
        {
            mRealCircle = null;
            NominalDiameter = Diameter;
        }

        /// <summary>
        /// Stores the post in the inherited mRealCircle rather than in a separate field, so it
        /// replaces any shape that field held.
        /// </summary>
        public override DB_Base ConstructRealShape(
            string shapeName,
            string category,
            string database,
            out string error)
        {
            error = null;
            try
            {
                mRealCircle = new DB_Post(
                    shapeName,
                    isBuilderShape: true,
                    database: database,
                    category: category,
                    material: base.DefaultMaterial,
                    shearArea1: ShearArea1,
                    shearArea2: ShearArea2,
                    diameter: Diameter,
                    nominalDiameter: NominalDiameter);
            }
            catch(Exception ex)
            {
                // mRealCircle keeps its earlier value, and the exception message is returned
                // through error.
                error = ex.Message;
            }
            return mRealCircle;
        }
    }
}
