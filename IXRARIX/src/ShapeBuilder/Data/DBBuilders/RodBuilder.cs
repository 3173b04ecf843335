/*
 * Builds a rod entry for the shape database from the section properties computed for a circle. It
 * reuses everything CircleBuilder collects and adds one extra input, Type, which starts as
 * "Unknown". Type is reported among the unknown properties so the caller knows to fill it in
 * before calling ConstructRealShape. A construction failure comes back as a message in error
 * instead of an exception.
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
    public class RodBuilder : CircleBuilder
    {
        public RodBuilder(SimpleProperties results, string defaultMaterial) :
            base(results, defaultMaterial)
        {
            // No rod exists until ConstructRealShape succeeds, so the circle field starts empty.
            mRealCircle = null;
            Type = "Unknown";
        }

        public override DB.DB_Base ConstructRealShape(string shapeName, string category, string database, out string error)
        {
            error = null;
            try
            {
                // If the DB_Rod constructor throws, mRealCircle keeps its previous value (null on
                // a first call) and only the message is reported.
                mRealCircle = new DB.DB_Rod(shapeName, true, database, category, DefaultMaterial, ShearArea1, ShearArea2, Diameter, Type);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return mRealCircle;
        }

        [Browsable(false)]
        public override IEnumerable<string> UnknownProperties
        {
            get
            {
                List<string> unknowns = base.UnknownProperties.ToList();
                // Type is always appended, whatever its current value, so the caller is always
                // asked to confirm it.
                unknowns.Add("Type");
                return unknowns;
            }
        }

        [Category("Dimensions")]
        [DisplayName("Type")]
        [Description("Type of rod: nominal or upset (enlarged at end)")]
        public string Type { get; set; }
    }
}
