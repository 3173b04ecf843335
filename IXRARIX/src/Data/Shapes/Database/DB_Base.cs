using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database.Builders;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// A shape of the shape database: its place (database, category, name), its default material
    /// and the dimension and section values its record constructor takes. The record constructor
    /// is the public constructor with the most parameters; its leading five are name,
    /// isBuilderShape, database, category and material, and the names of the rest name the values
    /// in the data files. Records are immutable; an edit makes a new record.
    /// </summary>
    public abstract class DB_Base : ISection
    {
        protected DB_Base(string name, bool isBuilderShape, string database, string category, string material, params object[] values)
        {
            Name = name;
            IsBuilderShape = isBuilderShape;
            Database = database;
            DB_ShapeCategory = category;
            DefaultMaterial = material;
            mValues = values;
            mGeometry = new Lazy<Return<IShapeGeometry>>(BuildGeometry);
        }

        private readonly object[] mValues;
        private readonly Lazy<Return<IShapeGeometry>> mGeometry;

        public string Name { get; }

        /// <summary>
        /// True for a shape the user made (exported from a model or added to a custom database).
        /// </summary>
        public bool IsBuilderShape { get; }

        public string Database { get; }

        public string DB_ShapeCategory { get; }

        /// <summary>
        /// Path or short name of the material a new part of this shape gets.
        /// </summary>
        public string DefaultMaterial { get; }

        public string CategoryPath => Database + "\\" + DB_ShapeCategory;

        public string Path => CategoryPath + "\\" + Name;

        /// <summary>
        /// The values after the leading five record constructor arguments, in their order.
        /// </summary>
        public IReadOnlyList<object> Values => mValues;

        public override string ToString() => Name;

        #region records

        public static ConstructorInfo RecordConstructor(Type type)
        {
            return type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        }

        /// <summary>
        /// The record constructor parameters that name the values.
        /// </summary>
        public static ParameterInfo[] ValueParameters(Type type)
        {
            return RecordConstructor(type).GetParameters().Skip(5).ToArray();
        }

        /// <summary>
        /// Makes a record of the type; an argument the record refuses comes back as the error.
        /// </summary>
        public static Return<DB_Base> Create(Type type, string name, bool isBuilderShape, string database, string category, string material, IEnumerable<object> values)
        {
            object[] arguments = new object[] { name, isBuilderShape, database, category, material }.Concat(values).ToArray();
            try
            {
                return new Return<DB_Base>((DB_Base)RecordConstructor(type).Invoke(arguments));
            }
            catch (TargetInvocationException e)
            {
                return new Return<DB_Base>(e.InnerException?.Message ?? e.Message);
            }
            catch (ArgumentException e)
            {
                return new Return<DB_Base>(e.Message);
            }
        }

        /// <summary>
        /// The same shape at another place of the database.
        /// </summary>
        public DB_Base WithLocation(string name, bool isBuilderShape, string database, string category)
        {
            return Create(GetType(), name, isBuilderShape, database, category, DefaultMaterial, mValues).Item;
        }

        /// <summary>
        /// An editable copy; shapes whose section values follow from an outline get a design
        /// builder that can work them out.
        /// </summary>
        public DB_BaseBuilder ToBuilder()
        {
            return this is DB_Section && ValueParameters(GetType()).Any(p => p.Name == "area") ? new DB_BaseDesignBuilder(this) : new DB_BaseBuilder(this);
        }

        /// <summary>
        /// Null when the shape can be drawn and its values hold together, else the reason.
        /// </summary>
        public virtual string IsValid()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return "A database shape needs a name.";
            }
            if (mValues.OfType<double>().Any(v => double.IsNaN(v) || double.IsInfinity(v)))
            {
                return $"{Name}: every value must be a number.";
            }
            return mGeometry.Value.Error == null ? null : $"{Name}: {mGeometry.Value.Error}";
        }

        #endregion

        #region geometry

        /// <summary>
        /// Builds the outline from the dimensions, centred on its centroid as the parametric
        /// shapes are.
        /// </summary>
        protected abstract Return<IShapeGeometry> BuildGeometry();

        protected static Return<IShapeGeometry> Geometry<T>(Return<T> shape) where T : IShapeGeometry
        {
            return shape.Error == null ? new Return<IShapeGeometry>(shape.Item) : new Return<IShapeGeometry>(shape.Error);
        }

        /// <summary>
        /// The outline, or null when the dimensions give none.
        /// </summary>
        protected internal IShapeGeometry Shape => mGeometry.Value.Item;

        public int Outlines => Shape?.Outlines ?? 0;

        public int Holes => Shape?.Holes ?? 0;

        public IEnumerable<IArc2D> Outline(int partNumber) => Shape?.Outline(partNumber);

        public IEnumerable<IArc2D> Hole(int partNumber) => Shape?.Hole(partNumber);

        public IPolygon3D OutlinePolygon(int partNumber) => Shape?.OutlinePolygon(partNumber);

        public IPolygon3D HolePolygon(int partNumber) => Shape?.HolePolygon(partNumber);

        #endregion

        #region ISection

        public ShapeSource Source => ShapeSource.Database;

        public virtual IShapeGeometry DrawingGeometry => this;

        public string SectionName => Name;

        public bool IsSameShape(ISection shape)
        {
            return shape is DB_Base other && other.GetType() == GetType() && other.Path == Path &&
                other.DefaultMaterial == DefaultMaterial && other.mValues.SequenceEqual(mValues, ValueComparer.Instance);
        }

        public ISection CloneIfMutable() => this;

        private sealed class ValueComparer : IEqualityComparer<object>
        {
            public static ValueComparer Instance { get; } = new ValueComparer();

            public new bool Equals(object x, object y)
            {
                if (x is double a && y is double b)
                {
                    return DoubleUtility.Equals(a, b);
                }
                if (x is System.Collections.IEnumerable xs && y is System.Collections.IEnumerable ys && !(x is string))
                {
                    return xs.Cast<object>().SequenceEqual(ys.Cast<object>(), this);
                }
                if (x is IArc2D arcX && y is IArc2D arcY)
                {
                    return Equals(arcX.StartPoint.X, arcY.StartPoint.X) && Equals(arcX.StartPoint.Y, arcY.StartPoint.Y) &&
                        Equals(arcX.EndPoint.X, arcY.EndPoint.X) && Equals(arcX.EndPoint.Y, arcY.EndPoint.Y);
                }
                return object.Equals(x, y);
            }

            public int GetHashCode(object obj) => 0;
        }

        #endregion

        #region IAnalysisBlob

        public abstract double Area { get; }
        public abstract double I1 { get; }
        public abstract double I2 { get; }
        public abstract double? J { get; }
        public abstract double? Cw { get; }
        public abstract double S1Plus { get; }
        public abstract double S1Minus { get; }
        public abstract double S2Plus { get; }
        public abstract double S2Minus { get; }
        public abstract double ShearArea1 { get; }
        public abstract double ShearArea2 { get; }
        public abstract double PrincipalAngle { get; }

        #endregion
    }
}
