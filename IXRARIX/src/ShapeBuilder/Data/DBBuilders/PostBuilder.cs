/*
 * Builds a DB_Post record from the circle inputs held by the CircleBuilder base, plus a
 * NominalDiameter that starts equal to the base's Diameter and can be edited before
 * ConstructRealShape runs. The record is kept in the inherited mRealCircle field. A construction
 * failure is returned through error rather than thrown.
 */
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes.Database;
using System;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    /// <summary>
    /// Builds a post database record.
    /// </summary>
    public class PostBuilder : CircleBuilder
    {
        // Constructor
        //
        public PostBuilder(SimpleProperties results, string defaultMaterial)
            : base(results, defaultMaterial)
        {
            // Init
            //
            mRealCircle = null;
            // This runs after the base constructor, so Diameter already holds its starting value.
            // The double is copied, so later edits to Diameter leave NominalDiameter unchanged.
            NominalDiameter = Diameter;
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
                mRealCircle = new DB_Post(shapeName, true, database, category, DefaultMaterial, ShearArea1, ShearArea2, Diameter, NominalDiameter);
            }
            catch (Exception except)
            {
                // On failure mRealCircle keeps its previous value, which is null here unless an
                // earlier call succeeded.
                error = except.Message;
            }

            return mRealCircle;
        }

        // Properties
        //
        [Description("Diameter designated in shape name, length units.")]
        [DisplayName("Nominal Diameter")]
        [Category("Dimensions")]
        public double NominalDiameter { get; set; }
    }
}
