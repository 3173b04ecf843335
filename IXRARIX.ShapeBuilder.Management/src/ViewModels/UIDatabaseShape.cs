/*
 * Two view models for parts taken from a shape database. UIDatabaseSectionPart offers a drop-down
 * of shape names from the part's category, looked up by DBShapeCategory. Choosing a name stores a
 * new DatabaseSectionPart with that database shape in Template. It also renames the General
 * category to the contained type's display name. UIDatabaseShape shows only the Dimensions and
 * Cross-Section Properties of a DB_Base, all read-only.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
	[DisplayName("Database Section Part")]
	public class UIDatabaseSectionPart : UIArrayPart
	{
		[Browsable(false)]
		public DatabaseSectionPart WrappedDatabaseShape { get { return WrappedShape as DatabaseSectionPart; } }

		public UIDatabaseSectionPart(DatabaseSectionPart basePart) : base(basePart)
		{
		}

		[DisplayName("Database Shape")]
		[Category("General")]
		[Description("Pick a new shape from the current database category")]
		[StringComboBox]
		public string ChangeShape
		{
			get
			{
				return WrappedDatabaseShape.ContainedName;
			}
			set
			{
				// Template stays null when the name is unchanged, the category is null, or no
				// shape of that name is in it.
				Template = null;
				if (value != ChangeShape)
				{
					DB_Base newShape = Category()?.FirstOrDefault(s => s.Name == value);
					if (newShape != null)
					{
						var newMember = new DatabaseSectionPart(WrappedDatabaseShape);
						newMember.ChangeDataBaseShape(newShape);
						Template = newMember;
					}
				}
			}
		}

		/// <summary>
		/// Builds a new wrapper on each read.
		/// </summary>
		public UIDatabaseShape DatabaseShape => new UIDatabaseShape(WrappedDatabaseShape.DBShape, WrappedDatabaseShape);

		[DialogControl]
		[Category("Dimensions")]
		public string Definitions
		{
			get
			{
				return "Click Here";
			}
		}
		
		/// <summary>
		/// ChangeShape and Definitions are decided here without consulting base.Visible.
		/// Definitions is hidden when the contained type is DB_AnalysisBlob.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName)
		{
			if (propertyName == "ChangeShape")
			{
				return Category() != null;
			}

			if (propertyName == "Definitions")
			{
				return WrappedDatabaseShape.ContainedType != typeof(DB_AnalysisBlob);
			}

			return base.Visible(propertyName, categoryName);
		}

		/// <summary>
		/// When the base returns "General", it is replaced by ContainedType.DisplayName(); other
		/// categories pass through unchanged.
		/// </summary>
		public override string Category(string propertyName)
		{
			string cat = base.Category(propertyName);
			if (cat == "General")
			{
				cat = WrappedDatabaseShape.ContainedType.DisplayName();
			}
			return cat;
		}

		/// <summary>
		/// Returns an empty list instead of null when the category lookup fails.
		/// </summary>
		public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
		{
			if (propertyName == "ChangeShape")
			{
				return Category()?.Select(s => s.Name).ToList() ?? new List<string>();
			}
			return base.StringDropDownOptions(propertyName);
		}

		/// <summary>
		/// Looked up again on every call, so the result follows the current database.
		/// </summary>
		private ShapeCategory Category()
		{
			return ShapeDatabase.DB.FindCategory(WrappedDatabaseShape.DBShapeCategory);
		}
	}

	public class UIDatabaseShape : UIObject
	{
		DB_Base mShape;
		DatabaseSectionPart mParent;

		public UIDatabaseShape(DB_Base shape, DatabaseSectionPart parent) : base(shape)
		{
			mShape = shape;
			mParent = parent;
		}
		public override bool Visible(string propertyName, string categoryName)
		{
			return categoryName == "Dimensions" || categoryName == "Cross-Section Properties";
		}

		#region READ ONLY
		public override bool IsPropertyReadOnly(string propertyName)
		{
			return true;
		}
		#endregion
	}
}
