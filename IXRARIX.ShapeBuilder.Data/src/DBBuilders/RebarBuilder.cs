/*
 * Turns circle section results into a rebar database shape, storing it in the inherited circle
 * field and returning it, with failures reported through error instead of thrown.
 */
using System;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public class RebarBuilder : CircleBuilder
    {

        public RebarBuilder(SimpleProperties results, string defaultMaterial)
            : base(results, defaultMaterial)
        {

        }

        public override DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                mRealCircle = new DB_Rebar(shapeName, true,  database,  category, DefaultMaterial, ShearArea1, ShearArea2, Diameter);
            }            
            catch (Exception e)
            {
                // If the constructor throws, mRealCircle is not reassigned, so the method returns
                // whatever value that field held before this call.
                error = e.Message;
            }
            return mRealCircle;
        }
    }
}
