/*
 * Adds a lamination count to a rectangle record and lists it last, after the six rectangle values.
 * All section values come from DB_Rectangle.
 */
namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A glued laminated timber section of a number of laminations.
    /// </summary>
    public class DB_Glulam : DB_Rectangle
    {
        public DB_Glulam(string name, bool isBuilderShape, string database, string category, string material,
            double width, double depth, double j, double cw, double shearArea1, double shearArea2, int laminations)
            : base(name, isBuilderShape, database, category, material, width, depth, j, cw, shearArea1, shearArea2,
                  new object[] { width, depth, j, cw, shearArea1, shearArea2, laminations })
        {
            Laminations = laminations;
        }

        public int Laminations { get; }
    }
}
