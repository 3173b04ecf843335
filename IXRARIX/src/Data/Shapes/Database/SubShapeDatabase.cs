using System.Collections.Generic;
using System.Linq;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// One shape database (one data file) and its categories.
    /// </summary>
    public class SubShapeDatabase
    {
        public SubShapeDatabase(string databaseName, bool isCustom, string fileName, string image, IEnumerable<ShapeCategory> categories)
        {
            DatabaseName = databaseName;
            IsCustom = isCustom;
            FileName = fileName;
            Image = image;
            mCategories = categories?.ToList() ?? new List<ShapeCategory>();
        }

        internal readonly List<ShapeCategory> mCategories;

        public string DatabaseName { get; internal set; }

        /// <summary>
        /// True for a database the user made; its shapes are builder shapes.
        /// </summary>
        public bool IsCustom { get; }

        /// <summary>
        /// The data file's name in the shape data folder.
        /// </summary>
        public string FileName { get; }

        public string Image { get; internal set; }

        public IReadOnlyList<ShapeCategory> Categories => mCategories;

        public override string ToString() => DatabaseName;
    }
}
