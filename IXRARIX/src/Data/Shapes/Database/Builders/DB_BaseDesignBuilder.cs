using System.ComponentModel;
using System.Linq;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data.Shapes.Parametric;

namespace IXRARIX.Data.Shapes.Database.Builders
{
    /// <summary>
    /// The builder of a shape whose section values can be worked out from its dimensions: area,
    /// moments of inertia, principal values and centroid come from its outline.
    /// </summary>
    public class DB_BaseDesignBuilder : DB_BaseBuilder
    {
        public DB_BaseDesignBuilder(DB_Base shape)
            : base(shape)
        {
        }

        [DialogControl, Category("Dimensions"), DisplayName("Calculate From Dimensions")]
        [Description("Works out the area, moments of inertia and centroid from the dimensions.")]
        public string CalculateFromDimensions => "Click Here";

        /// <summary>
        /// Null when the values were set from the outline, else why they could not be.
        /// </summary>
        public string CalculateProperties()
        {
            var shape = DB_Base.Create(ShapeType, Name, IsCustom, Database, DbCategory, DefaultMaterial, ValueNames.Select(n => this[n]));
            if (shape.Error != null)
            {
                return shape.Error;
            }
            string error = shape.Item.IsValid();
            if (error != null)
            {
                return error;
            }
            if (!(shape.Item.Shape is BaseParametricShape outline))
            {
                return $"{Name}: the section values cannot be worked out from this shape's dimensions.";
            }
            var corners = Enumerable.Range(0, outline.Outlines).SelectMany(i => outline.OutlinePolygon(i).CornerPoints).ToList();
            Set("area", outline.Area);
            Set("ix", outline.Ix);
            Set("iy", outline.Iy);
            Set("i2", outline.I2);
            Set("principalAngle", outline.PrincipalAngle);
            Set("centroidX", -corners.Min(p => p.X));
            Set("centroidY", -corners.Min(p => p.Y));
            return null;
        }

        private void Set(string valueName, double value)
        {
            if (ValueNames.Contains(valueName))
            {
                this[valueName] = value;
            }
        }
    }
}
