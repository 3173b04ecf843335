using System;
using System.Collections;
using System.Collections.Generic;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A category of a shape database and its shapes. ContainedShapeType, when set, is the one
    /// record type the category holds.
    /// </summary>
    public class ShapeCategory : IEnumerable<DB_Base>
    {
        public ShapeCategory(string name, string image, Type shapeType)
        {
            DatabaseShapeCategory = name;
            Image = image;
            ContainedShapeType = shapeType;
        }

        internal readonly List<DB_Base> mShapes = new List<DB_Base>();

        public string DatabaseShapeCategory { get; internal set; }

        public string Image { get; internal set; }

        public Type ContainedShapeType { get; }

        /// <summary>
        /// The material path the category's shapes default to in its data file.
        /// </summary>
        internal string Material { get; set; }

        public int Count => mShapes.Count;

        public IEnumerator<DB_Base> GetEnumerator() => mShapes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => DatabaseShapeCategory;
    }
}
