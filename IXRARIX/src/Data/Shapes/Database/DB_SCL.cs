namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A structural composite lumber section; cv is the volume factor for its bending values.
    /// </summary>
    public class DB_SCL : DB_Rectangle
    {
        public DB_SCL(string name, bool isBuilderShape, string database, string category, string material,
            double width, double depth, double cv, double j, double cw, double shearArea1, double shearArea2)
            : base(name, isBuilderShape, database, category, material, width, depth, j, cw, shearArea1, shearArea2,
                  new object[] { width, depth, cv, j, cw, shearArea1, shearArea2 })
        {
            Cv = cv;
        }

        public double Cv { get; }
    }
}
