/*
 * Adds database-shape selection to an array part. ChangeShape lists and looks up shapes in the
 * part's current database category, which the private Category() finds, and stores a modified copy
 * in Template rather than editing the part. A separate read-only UIDatabaseShape exposes the
 * database shape's dimension and cross-section property rows.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Data.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
    [DisplayName("Database Section Part")]
    public class UIDatabaseSectionPart : UIArrayPart
    {
        #region Public Properties
        [Browsable(false)]
        public DatabaseSectionPart WrappedDatabaseShape { get { return this.WrappedShape as DatabaseSectionPart; } }

        [Description("Pick a new shape from the current database category")]
        [Reflection.StringComboBox]
        [DisplayName("Database Shape")]
        [Category("General")]
        public string ChangeShape
        {
            get { return WrappedDatabaseShape.ContainedName; }
            set {
                this.Template = null;
                // Template is cleared first, so picking the current name, or a name missing from
                // the category, leaves no pending change.
                if (value != ChangeShape)
                {
                    var cat = Category();
                    // The lookup matches by name and takes the first hit; a null category yields
                    // no match.
                    DB_Base found = cat?.FirstOrDefault(s => s.Name == value);
                    if (found != null)
                    {
                        // The shape swap is applied to a copy of the part, so the wrapped part
                        // itself is not changed here.
                        var x = new DatabaseSectionPart(WrappedDatabaseShape);
                        x.ChangeDataBaseShape(found);
                        this.Template = x;
                    }
                }
            }
        }

        /// <summary>
        /// A new wrapper is built on every read, over the part's DBShape.
        /// </summary>
        public UIDatabaseShape DatabaseShape
        { get { return new UIDatabaseShape(this.WrappedDatabaseShape.DBShape, this.WrappedDatabaseShape); } }

        [Reflection.DialogControl]
        [Category("Dimensions")]
        public string Definitions { get { return "Click Here"; } }
        #endregion

        public UIDatabaseSectionPart(DatabaseSectionPart basePart)
            : base(basePart)
        { }

        public override bool Visible(string propertyName, string categoryName)
        {
            // The shape picker is hidden when the part's category cannot be found in the database.
            if (propertyName == "ChangeShape") return Category() != null;

            // The definitions dialog is offered for every contained type except CustomBox.
            if (propertyName == "Definitions")
                return WrappedDatabaseShape.ContainedType != typeof(CustomBox);

            return base.Visible(propertyName, categoryName);
        }

        /// <summary>
        /// Intercepts requests for category, to customize it a little
        /// </summary>
        public override string Category(string propertyName)
        {
            string category = base.Category(propertyName);
            // The General heading is renamed to the contained type's display name, so ChangeShape
            // appears under that name.
            if (category == "General")
                category = ReflectionUtility.DisplayName(WrappedDatabaseShape.ContainedType);
            return category;
        }

        public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
        {
            if (propertyName == "ChangeShape")
            {
                //get the shapes in the category
                var cat = Category();
                // A missing category gives an empty list rather than null.
                return cat?.Select(s => s.Name).ToList() ?? new List<string>();
            }
            return base.StringDropDownOptions(propertyName);
        }

        /// <summary>
        /// returns the current shape category (or null)
        /// </summary>
        private ShapeCategory Category()
        {
            // This private overload returns the category object, whereas the public overload with
            // a string argument returns a heading name.
            return ShapeDatabase.DB.FindCategory(WrappedDatabaseShape.DBShapeCategory);
        }
    }

    public class UIDatabaseShape : UIObject
    {
        public UIDatabaseShape(DB_Base shape, DatabaseSectionPart parent) : base(shape)
        {
            mShape = shape;
            mParent = parent;
        }

        public override bool Visible(string propertyName, string categoryName)
        {
            // Only the Dimensions and Cross-Section Properties categories are shown, and
            // IsPropertyReadOnly makes every property read-only.
            return categoryName == "Dimensions" || categoryName == "Cross-Section Properties";
        }

        public override bool IsPropertyReadOnly(string propertyName)
        {            
            return true;
        }

        #region Private properties

        private DB_Base mShape;
        private DatabaseSectionPart mParent;
        #endregion
    }
}
