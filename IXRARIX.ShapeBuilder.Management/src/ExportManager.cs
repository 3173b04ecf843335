/*
 * Drives the export of the open project's shape model into a custom shape database location. The
 * constructor first checks that the project can be exported. It then loads the shape tree, keeps
 * only custom databases whose categories all hold supported shape types, and preselects a database
 * and category, preferring the names saved by SetPreferences. Each Set method changes one part of
 * the location or shape type and returns the first location error, or null; changing the category
 * or the manual type rebuilds the builder. ConstructRealShape validates again and hands the name,
 * category and database to the builder to produce the final shape.
 */
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.DBBuilders;
using IXRARIX.ShapeBuilder.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TT = IXRARIX.Core.Utility.ReflectionUtility<IXRARIX.Data.Shapes.Database.DB_Base>;

namespace IXRARIX.ShapeBuilder.Management
{
	public class ExportManager
	{
		SubShapeDatabase mDatabase;
		ShapeCategory mDatabaseCategory;
		string mShapeName;
		string mDefaultMaterial;
		BaseBuilder mBuilder;
		List<SubShapeDatabase> mCustomShapeTree;
		/// <summary>
		/// Placeholder entries that stand for creating a new database or category;
		/// CreatingNewDatabase and CreatingNewCategory recognise them by reference, and the typed
		/// names live in mNewDatabaseName and mNewCategoryName.
		/// </summary>
		SubShapeDatabase mNewDatabaseDummy;
		string mNewDatabaseName;
		ShapeCategory mNewCategoryDummy;
		string mNewCategoryName;
		/// <summary>
		/// Shape type used only when the selected category has no ContainedShapeType; starts as
		/// DB_AnalysisBlob and is replaced through SetShapeType.
		/// </summary>
		Type mReallyPrivateShapeTypeDontUse = typeof(DB_AnalysisBlob);

		/// <summary>
		/// When error is non-null the constructor stops there and leaves the selection, builder and
		/// material fields unset, so callers must not use the other members in that case.
		/// </summary>
		public ExportManager(out string error, out string warning)
		{
			error = ValidateModel_Errors();
			warning = null;
			if (error == null)
			{
				warning = ValidateModel_Warnings();
				mCustomShapeTree = ShapeDatabase.DB.ShapeTree();
				// Walks backwards so RemoveAt does not shift entries not yet visited; a database
				// survives only if it is custom and none of its categories holds a type outside
				// SupportedTypes, e.g. a custom database with one DB_CFS category is dropped.
				for (int i = mCustomShapeTree.Count - 1; i >= 0; i--)
				{
					SubShapeDatabase subShape = mCustomShapeTree[i];
					if (subShape.IsCustom)
					{
						if (!subShape.Categories.Any(c => !SupportedTypes.Contains(c.ContainedShapeType)))
							continue;
					}
					mCustomShapeTree.RemoveAt(i);
				}

				mNewDatabaseDummy = new SubShapeDatabase("New...", true, "go away", "nope", null);
				// Falls back from the previously used name, to the first remaining database, to
				// the new-database placeholder when none remain; the placeholder is inserted at
				// the front only afterwards, so it is not picked while a real database exists.
				mDatabase = mCustomShapeTree.FirstOrDefault(d => d.DatabaseName == smPreviousDatabaseName)
					?? mCustomShapeTree.FirstOrDefault() ?? mNewDatabaseDummy;
				mNewCategoryDummy = new ShapeCategory("New...", null, null);
				// Same fallback order for the category, taken from whichever database was just
				// chosen.
				mDatabaseCategory = mDatabase.Categories.FirstOrDefault(c => c.DatabaseShapeCategory == smPreviousCategoryName)
					?? mDatabase.Categories.FirstOrDefault() ?? mNewCategoryDummy;
				mNewDatabaseName = "A database";
				mNewCategoryName = "A category";
				mCustomShapeTree.Insert(0, mNewDatabaseDummy);

				mShapeName = "Unnamed Shape";
				mDefaultMaterial = FindInitialMaterial();

				// Runs last because the builder needs both the material and the selected
				// category's shape type.
				ConstructBuilder();
			}
		}

		/// <summary>
		/// Returns the first blocking problem in a fixed order (no project, empty model, composite
		/// model, simple analysis not finished), or null; the other helpers assert it returns null
		/// before reading project data.
		/// </summary>
		private static string ValidateModel_Errors()
		{
			if (!SB.Controller.IsProjectOpen)
				return "There is no project to export from.";

			IReadOnlyProject project = SB.Controller.Project;
			if (project.Model.ShapeParts.Count == 0)
				return "Please add at least one shape to the model before exporting.";
			if (project.Model.IsComposite())
				return "Composite sections cannot be exported to the shape database.";
			if (project.FlattenedModel == null || project.SimpleSectionProperties == null)
				return "Please wait for the simple analysis to finish before exporting.";

			return null;
		}

		/// <summary>
		/// Non-blocking: warns only when advanced properties are absent and the flattened model
		/// qualifies for advanced analysis, so those values could have been computed.
		/// </summary>
		private static string ValidateModel_Warnings()
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "check for errors first");
			if (SB.Controller.Project.AdvSectionProperties == null && Data.Pipeline.AdvancedThread.QualifiesForAnalysis(SB.Controller.Project.FlattenedModel))
			{
				return "Shapes may require properties that are only calculated by Advanced Analysis. "
					+ "You may enter missing values manually or run the advaced analysis before exporting.";
			}
			return null;
		}

		#region location management

		public string DatabaseError
		{
			get
			{
				if (mDatabase == null)
					return "Please select a database.";
				if (CreatingNewDatabase)
				{
					if (string.IsNullOrWhiteSpace(mNewDatabaseName))
						return "Please select a database (above), or provide a new name.";

					// Compared case-insensitively, so a new name "Beams" clashes with an existing
					// "beams".
					if (mCustomShapeTree != null && mCustomShapeTree.Any(db => string.Equals(db.DatabaseName, mNewDatabaseName, StringComparison.InvariantCultureIgnoreCase)))
						return "New databases must have unique names, if you intended to add to an existing database please select it from the drop down list.";
				}
				return null;
			}
		}

		public string CategoryError
		{
			get
			{
				if (mDatabaseCategory == null)
					return "Please select a database category.";
				if (CreatingNewCategory && string.IsNullOrWhiteSpace(mNewCategoryName))
					return "Please select a category name.";
				return null;
			}
		}

		public string NameError
		{
			get
			{
				if (string.IsNullOrWhiteSpace(mShapeName))
					return "Please enter a shape name.";
				// Uses the resolved DatabaseName and CategoryName, so a typed new name is checked
				// the same way as an existing one.
				if (!ShapeDatabase.DB.IsLocationOpen(true, DatabaseName, CategoryName, mShapeName))
					return "There is already a shape at this location.";
				return null;
			}
		}

		/// <summary>
		/// Checks database, then category, then shape name, returning only the first message so one
		/// problem is reported at a time.
		/// </summary>
		private string ValidateLocation()
		{
			if (DatabaseError != null) return DatabaseError;
			if (CategoryError != null) return CategoryError;
			return NameError;
		}

		/// <summary>
		/// Needed because SetDatabaseCategory accepts any category, so an existing one may not
		/// belong to mDatabase; a typed new category must also differ case-insensitively from every
		/// existing one.
		/// </summary>
		private string ValidateCategory()
		{
			string error = null;
			if (!CreatingNewCategory)
			{
				if (!mDatabase.Categories.Contains(mDatabaseCategory))
					error = "The selected category is not part of the selected database. Did you mean to create a new category?";
			}
			else
			{
				if (mDatabase.Categories.Any(cat => string.Equals(cat.DatabaseShapeCategory, mNewCategoryName, StringComparison.InvariantCultureIgnoreCase)))
					error = "New categories must have unique names, if you intended to add to an existing category please select it from the drop down list.";
			}
			return error;
		}

		public SubShapeDatabase Database
		{
			get { return mDatabase; }
		}

		/// <summary>
		/// Switching database always reselects a category: its first one, or the new-category
		/// placeholder (always first in CategoryOptions) when it has none.
		/// </summary>
		public string SetDatabase(SubShapeDatabase value)
		{
			mDatabase = value;
			if (mDatabase.Categories.Any())
				SetDatabaseCategory(mDatabase.Categories.First());
			else
				SetDatabaseCategory(CategoryOptions.First());

			return ValidateLocation();
		}

		public IEnumerable<SubShapeDatabase> DatabaseOptions
		{
			get { return mCustomShapeTree; }
		}

		public bool CreatingNewDatabase
		{
			get { return mDatabase == mNewDatabaseDummy; }
		}

		public string DatabaseName
		{
			get
			{
				if (CreatingNewDatabase)
					return mNewDatabaseName;
				return mDatabase.DatabaseName;
			}
		}

		public string SetNewDatabaseName(string value)
		{
			mNewDatabaseName = value;
			return ValidateLocation();
		}

		public ShapeCategory DatabaseCategory
		{
			get { return mDatabaseCategory; }
		}

		/// <summary>
		/// Rebuilds the builder because the category can dictate ShapeType.
		/// </summary>
		public string SetDatabaseCategory(ShapeCategory value)
		{
			mDatabaseCategory = value;
			ConstructBuilder();
			return ValidateLocation();
		}

		/// <summary>
		/// Returns a fresh list each call, with the new-category placeholder at index 0 ahead of
		/// the database's own categories.
		/// </summary>
		public IEnumerable<ShapeCategory> CategoryOptions
		{
			get
			{
				List<ShapeCategory> options = new List<ShapeCategory>(mDatabase.Categories);
				options.Insert(0, mNewCategoryDummy);
				return options;
			}
		}

		public bool CreatingNewCategory
		{
			get { return mDatabaseCategory == mNewCategoryDummy; }
		}

		public string CategoryName
		{
			get
			{
				if (CreatingNewCategory)
					return mNewCategoryName;
				return mDatabaseCategory.DatabaseShapeCategory;
			}
		}

		public string SetNewCategoryName(string value)
		{
			mNewCategoryName = value;
			return ValidateLocation();
		}
		#endregion

		#region name and shape

		public string ShapeName
		{
			get { return mShapeName; }
		}

		public string SetShapeName(string value)
		{
			mShapeName = value;
			return ValidateLocation();
		}

		public string DefaultMaterial
		{
			get { return mDefaultMaterial; }
		}

		public static IEnumerable<string> DisplayShapeTypes
		{
			get { return mTypeNames.Value; }
		}

		public string ShapeTypeName
		{
			get { return ReflectionUtility.DisplayName(ShapeType); }
		}

		public string SetShapeTypeName(string value)
		{
			Type newType = SetTypeFromString(value);
			return SetShapeType(newType);
		}

		/// <summary>
		/// The category's contained type wins; the manual type applies only when no category is
		/// selected or it has no contained type.
		/// </summary>
		public Type ShapeType
		{
			get
			{
				if (ShapeTypeFromCategory)
					return mDatabaseCategory.ContainedShapeType;
				else
					return mReallyPrivateShapeTypeDontUse;
			}
		}

		public bool ShapeTypeFromCategory
		{
			get
			{
				if (mDatabaseCategory == null)
					return false;
				return mDatabaseCategory.ContainedShapeType != null;
			}
		}

		/// <summary>
		/// Changes nothing and returns a message when the category fixes the type; otherwise stores
		/// the type, rebuilds the builder and returns null.
		/// </summary>
		private string SetShapeType(Type newType)
		{
			string message = "The current shape type is dictated by the category";
			if (!ShapeTypeFromCategory)
			{
				message = null;
				mReallyPrivateShapeTypeDontUse = newType;
				ConstructBuilder();
			}

			return message;
		}

		/// <summary>
		/// Returns the first concrete DB_Base-derived type whose display name equals value, and
		/// throws when none matches, e.g. for a name not offered by DisplayShapeTypes.
		/// </summary>
		public static Type SetTypeFromString(string value)
		{
			foreach (Type type in TT.DerivedTypes())
			{
				if (type.IsAbstract)
					continue;
				if (ReflectionUtility.DisplayName(type) == value)
					return type;
			}
			throw new IXRARIXException("Unable to resolve DB shape display name back to type?");
		}

		private static IEnumerable<Type> SupportedTypes
		{
			get
			{
				// This filter decides both which databases the constructor keeps and which names
				// DisplayShapeTypes offers.
				return TT.DerivedTypes().Where(type => !type.IsAbstract && type != typeof(DB_VirtualJoistGirder) && type != typeof(DB_CFS));
			}
		}
		#endregion

		#region builder

		public BaseBuilder Builder
		{
			get { return mBuilder; }
		}

		/// <summary>
		/// Runs the location checks, then the category membership checks, and only when both pass
		/// asks the builder for the shape; finalShape stays null when a validation message is
		/// returned, and the builder may report its own message through result.
		/// </summary>
		public string ConstructRealShape(out DB_Base finalShape)
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "Check errors before ConstructRealShape");
			finalShape = null;
			string result = ValidateLocation();
			if (result == null)
			{
				result = ValidateCategory();
				if (result == null)
				{
					finalShape = mBuilder.ConstructRealShape(mShapeName, CategoryName, DatabaseName, out result);
				}
			}
			return result;
		}
		#endregion

		#region preferences

		/// <summary>
		/// Static, so the last choices carry over to the next ExportManager in the same process,
		/// where the constructor uses them to preselect.
		/// </summary>
		private static string smPreviousDatabaseName = "";
		private static string smPreviousCategoryName = "";

		/// <summary>
		/// Stores the selected entries' own names; when a placeholder is selected its name is
		/// stored, not the typed new name.
		/// </summary>
		public void SetPreferences()
		{
			if (mDatabase != null)
				smPreviousDatabaseName = mDatabase.DatabaseName;
			if (mDatabaseCategory != null)
				smPreviousCategoryName = mDatabaseCategory.DatabaseShapeCategory;
		}
		#endregion

		#region util

		/// <summary>
		/// Reads the project's flattened model and simple and advanced section properties; the
		/// advanced ones may still be null, as ValidateModel_Warnings allows.
		/// </summary>
		private void ConstructBuilder()
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "Check errors before ConstructBuilder");
			mBuilder = BaseBuilder.ConstructBuilder(ShapeType, mDefaultMaterial, SB.Controller.Project.FlattenedModel, SB.Controller.Project.SimpleSectionProperties, SB.Controller.Project.AdvSectionProperties);
		}

		private static string FindInitialMaterial()
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "Check errors before FindInitialMaterial");
			//in theory we shouldn't be able to create an exportmanager without a shape
			Material shapeMaterial = SB.Controller.Project.Model.ShapeParts.First().Material;
			Debugging.AssertObject(shapeMaterial, "shape has null material?");
			return shapeMaterial.ShortName;
		}

		/// <summary>
		/// Computed on first access and cached as a sorted list, so later reads do not scan the
		/// derived types again.
		/// </summary>
		private static Lazy<IEnumerable<string>> mTypeNames = new Lazy<IEnumerable<string>>(() =>
		{
			return SupportedTypes.Select(t => ReflectionUtility.DisplayName(t)).OrderBy(n => n).ToList();
		});
		#endregion
	}
}
