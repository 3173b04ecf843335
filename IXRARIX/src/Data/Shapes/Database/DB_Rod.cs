namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A threaded rod; type says nominal or upset (enlarged at the end).
    /// </summary>
    public class DB_Rod : DB_Circle
    {
        public DB_Rod(string name, bool isBuilderShape, string database, string category, string material,
            double shearArea1, double shearArea2, double diameter, string type)
            : base(name, isBuilderShape, database, category, material, shearArea1, shearArea2, diameter, new object[] { type })
        {
            Type = type;
        }

        public string Type { get; }
    }
}
