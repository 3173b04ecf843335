namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A reinforcing bar of its nominal diameter; parts of it target only their centroids.
    /// </summary>
    public class DB_Rebar : DB_Circle
    {
        public DB_Rebar(string name, bool isBuilderShape, string database, string category, string material,
            double shearArea1, double shearArea2, double diameter)
            : base(name, isBuilderShape, database, category, material, shearArea1, shearArea2, diameter, new object[0])
        {
        }
    }
}
