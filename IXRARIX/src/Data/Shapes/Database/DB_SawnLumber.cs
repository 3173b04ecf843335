namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A sawn lumber section: its dressed width and depth and the nominal ones of its name.
    /// </summary>
    public class DB_SawnLumber : DB_Rectangle
    {
        public DB_SawnLumber(string name, bool isBuilderShape, string database, string category, string material,
            double width, double depth, double nominalWidth, double nominalDepth, double j, double cw, double shearArea1,
            double shearArea2)
            : base(name, isBuilderShape, database, category, material, width, depth, j, cw, shearArea1, shearArea2,
                  new object[] { width, depth, nominalWidth, nominalDepth, j, cw, shearArea1, shearArea2 })
        {
            NominalWidth = nominalWidth;
            NominalDepth = nominalDepth;
        }

        public double NominalWidth { get; }
        public double NominalDepth { get; }
    }
}
