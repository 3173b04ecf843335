namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A round wood post: its actual diameter and the nominal one of its name.
    /// </summary>
    public class DB_Post : DB_Circle
    {
        public DB_Post(string name, bool isBuilderShape, string database, string category, string material,
            double shearArea1, double shearArea2, double diameter, double nominalDiameter)
            : base(name, isBuilderShape, database, category, material, shearArea1, shearArea2, diameter, new object[] { nominalDiameter })
        {
            NominalDiameter = nominalDiameter;
        }

        public double NominalDiameter { get; }
    }
}
