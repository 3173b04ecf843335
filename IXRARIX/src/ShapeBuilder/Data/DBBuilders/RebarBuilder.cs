/*
 * Builds a DB_Rebar record from the diameter and shear areas held by the CircleBuilder base and
 * stores it in the inherited mRealCircle. It reports a construction failure through error instead
 * of throwing, and adds no inputs of its own.
 */
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes.Database;
using System;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    /// <summary>
    /// Builds a rebar database record.
    /// </summary>
    public class RebarBuilder : CircleBuilder
    {
        // Constructor
        //
        public RebarBuilder(SimpleProperties results, string defaultMaterial)
            : base(results, defaultMaterial)
        {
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
                // Only the shear areas and Diameter are passed; unlike the post, rebar has no
                // nominal diameter.
                mRealCircle = new DB_Rebar(shapeName, true, database, category, DefaultMaterial, ShearArea1, ShearArea2, Diameter);
            }
            catch (Exception except)
            {
                // mRealCircle is left as it was, so the return below may be null or an older
                // record.
                error = except.Message;
            }

            return mRealCircle;
        }
    }
}
