/*
 * Keeps the state behind exporting the open, non-composite model as one shape-database entry. The
 * constructor validates the project, keeps only custom databases whose categories all hold
 * supported types, and preselects the database and category named by the static fields that
 * SetPreferences fills. It then prepends "New..." placeholders, whose selection means the separate
 * new-name fields are used instead. Most setters change one field and return the first location
 * error or null; category and shape-type changes rebuild the builder, whose type comes from the
 * category when it names one. ConstructRealShape re-validates and hands the final names to that
 * builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Database.Flat;
using IXRARIX.Data.Shapes.Database.Thick;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Builders;
using IXRARIX.ShapeBuilder.Data.DBBuilders;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data.Model.NonComposite;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using Database;

namespace IXRARIX.ShapeBuilder.Management
{
	public class ExportManager
	{
		private SubShapeDatabase mDatabase;
		private ShapeCategory mDatabaseCategory;
		private string mShapeName;
		private string mDefaultMaterial;
		private BaseBuilder mBuilder;

		private List<SubShapeDatabase> mCustomShapeTree;

		private SubShapeDatabase mNewDatabaseDummy;
		private string mNewDatabaseName;

		private ShapeCategory mNewCategoryDummy;
		private string mNewCategoryName;

		/// <summary>
		/// Shared by all instances and written only by SetPreferences; while empty, the
		/// constructor's lookups fall back to the first entry.
		/// </summary>
		static string smPreviousDatabaseName = "", smPreviousCategoryName = "";

		/// <summary>
		/// When error is non-null, nothing else is initialised: builder, tree and selections stay
		/// null.
		/// </summary>
		public ExportManager(out string error, out string warning)
		{
			error = ValidateModel_Errors();
			warning = null;
			if (error == null)
			{
				warning = ValidateModel_Warnings();
				mCustomShapeTree = ShapeDatabase.DB.ShapeTree();

				// Walks backwards so RemoveAt does not shift unvisited entries. A database
				// survives only if custom and no category holds an unsupported type, so a custom
				// database with zero categories is kept, while one whose category has a null
				// ContainedShapeType is dropped.
				for (int i = mCustomShapeTree.Count - 1; i >= 0; i--)
				{
					var sdb = mCustomShapeTree[i];
					if (sdb.IsCustom)
						if (!sdb.Categories.Any(c => !SupportedTypes.Contains(c.ContainedShapeType)))
							continue;
					mCustomShapeTree.RemoveAt(i);
				}

				// Only identity matters: CreatingNewDatabase compares references, so the strings
				// are display text.
				mNewDatabaseDummy = new SubShapeDatabase("New...", true, "go away", "nope", null);
				// Example: with the remembered name "Steel" absent and two custom databases left,
				// the first one is chosen; with none left, the placeholder is.
				mDatabase = mCustomShapeTree.FirstOrDefault(d => d.DatabaseName == smPreviousDatabaseName)
					?? mCustomShapeTree.FirstOrDefault()
					?? mNewDatabaseDummy;

				mNewCategoryDummy = new ShapeCategory("New...", null, null);
				mDatabaseCategory = mDatabase.Categories.FirstOrDefault(c => c.DatabaseShapeCategory == smPreviousCategoryName)
					?? mDatabase.Categories.FirstOrDefault()
					?? mNewCategoryDummy;

				mNewDatabaseName = "A database";
				mNewCategoryName = "A category";

				// Inserted after the selection above so the FirstOrDefault fallback cannot pick
				// the placeholder while a real database exists.
				mCustomShapeTree.Insert(0, mNewDatabaseDummy);

				mShapeName = "Unnamed Shape";
				mDefaultMaterial = FindInitialMaterial();
				// Must run after mDefaultMaterial is set, since the builder is created with it.
				ConstructBuilder();
			}
		}

		/// <summary>
		/// Returns the first failing check, so a closed project is reported before an empty model.
		/// </summary>
		private static string ValidateModel_Errors()
		{
			if (!SB.Controller.IsProjectOpen)
				return "There is no project to export from.";

			var project = SB.Controller.Project;

			if (project.Model.ShapeParts.Count == 0)
				return "Please add at least one shape to the model before exporting.";

			if (project.Model.IsComposite())
				return "Composite sections cannot be exported to the shape database.";

			if (project.FlattenedModel == null || project.SimpleSectionProperties == null)
				return "Please wait for the simple analysis to finish before exporting.";

			return null;
		}

		private static string ValidateModel_Warnings()
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "check for errors first");

			// Only a warning: exporting still proceeds when advanced results are missing.
			if (SB.Controller.Project.AdvSectionProperties == null
				&& AdvancedThread.QualifiesForAnalysis(SB.Controller.Project.FlattenedModel))
				return "Shapes may require properties that are only calculated by Advanced Analysis. "
					+ "You may enter missing values manually or run the advaced analysis before exporting.";

			return null;
		}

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

					// The tree includes the "New..." placeholder, so a new database called
					// "new..." is rejected as well, because the comparison ignores case.
					if (mCustomShapeTree != null && mCustomShapeTree.Any(db => String.Equals(db.DatabaseName, mNewDatabaseName, StringComparison.InvariantCultureIgnoreCase)))
						return "New databases must have unique names, if you intended " +
							"to add to an existing database please select it from the drop " +
							"down list.";
				}

				return null;
			}
		}

		public string CategoryError
		{
			get
			{
				if (mDatabaseCategory == null)
				{
					return "Please select a database category.";
				}

				if (CreatingNewCategory)
				{
					if (string.IsNullOrWhiteSpace(mNewCategoryName))
						return "Please select a category name.";
				}

				return null;
			}
		}

		public string NameError
		{
			get
			{
				if (string.IsNullOrWhiteSpace(mShapeName))
					return "Please enter a shape name.";

				// DatabaseName and CategoryName already resolve to the typed new names when
				// placeholders are selected.
				if (!ShapeDatabase.DB.IsLocationOpen(true, DatabaseName, CategoryName, mShapeName))
					return "There is already a shape at this location.";

				return null;
			}
		}

		/// <summary>
		/// Each error getter may run twice, once to test and once to return.
		/// </summary>
		private string ValidateLocation()
		{ // called by all setters for idiot proofing
			if (DatabaseError != null)
				return DatabaseError;
			if (CategoryError != null)
				return CategoryError;
			return NameError;
		}

		/// <summary>
		/// Needed because SetDatabaseCategory accepts any category, including one from a previously
		/// selected database.
		/// </summary>
		private string ValidateCategory()
		{ // called by constructRealShape as the last line of defence
			string retnVal = null;
			if (!CreatingNewCategory)
			{
				if (!mDatabase.Categories.Contains(mDatabaseCategory))
				{
					retnVal = "The selected category is not part of the selected database. " +
						"Did you mean to create a new category?";
				}
			}
			else if (mDatabase.Categories.Any(cat => String.Equals(cat.DatabaseShapeCategory, mNewCategoryName, StringComparison.InvariantCultureIgnoreCase)))
			{
				retnVal = "New categories must have unique names, if you intended " +
					"to add to an existing category please select it from the drop " +
					"down list.";
			}
			return retnVal;
		}

		public SubShapeDatabase Database
		{
			get { return mDatabase; }
		}

		public string SetDatabase(SubShapeDatabase value)
		{
			mDatabase = value;

			// CategoryOptions always starts with the placeholder, so an empty database selects
			// new-category mode.
			if (mDatabase.Categories.Any())
				SetDatabaseCategory(mDatabase.Categories.First());
			else
				SetDatabaseCategory(CategoryOptions.First()); // stick on dummy

			// no need to recreate shape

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
				if (!CreatingNewDatabase)
				{
					return mDatabase.DatabaseName;
				}
				else
					return mNewDatabaseName;
			}
		}

		public string SetNewDatabaseName(string value)
		{ // only really a dummy setter: has the script set any other
			// properties that this fn must modify based on the value?
			mNewDatabaseName = value;
			return ValidateLocation();
		}

		public ShapeCategory DatabaseCategory
		{
			get { return mDatabaseCategory; }
		}

		/// <summary>
		/// Rebuilding is required because the category may dictate a different shape type.
		/// </summary>
		public string SetDatabaseCategory(ShapeCategory value)
		{
			mDatabaseCategory = value;

			ConstructBuilder();

			return ValidateLocation();
		}

		/// <summary>
		/// A fresh list each call, placeholder first, so callers cannot alter the database's own
		/// categories through it.
		/// </summary>
		public IEnumerable<ShapeCategory> CategoryOptions
		{
			get
			{
				var list = new List<ShapeCategory>(mDatabase.Categories);
				list.Insert(0, mNewCategoryDummy);
				return list;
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
				if (!CreatingNewCategory)
				{
					return mDatabaseCategory.DatabaseShapeCategory;
				}
				else
					return mNewCategoryName;
			}
		}

		public string SetNewCategoryName(string value)
		{ // only really a dummy setter: has the script set any other
			// properties that this fn must modify based on the value?
			mNewCategoryName = value;
			return ValidateLocation();
		}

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

		public string ShapeTypeName
		{
			get { return ShapeType.DisplayName(); }
		}

		public string SetShapeTypeName(string value)
		{
			var newType = SetTypeFromString(value);
			return SetShapeType(newType);
		}

		/// <summary>
		/// A category's contained type overrides the user's choice; otherwise the stored choice,
		/// initially ShapeGeneralExtruded, is used.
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

		private Type mReallyPrivateShapeTypeDontUse = typeof(ShapeGeneralExtruded);

		public bool ShapeTypeFromCategory
		{
			get
			{
				if (mDatabaseCategory == null)
					return false;
				else
					return mDatabaseCategory.ContainedShapeType != null;
			}
		}

		/// <summary>
		/// Returns a message and changes nothing when the category fixes the type; unlike the other
		/// setters it does not run ValidateLocation.
		/// </summary>
		private string SetShapeType(Type newType)
		{
			string retnVal = "The current shape type is dictated by the category";
			if (!ShapeTypeFromCategory)
			{
				retnVal = null;
				mReallyPrivateShapeTypeDontUse = newType;
				ConstructBuilder();
			}
			return retnVal;
		}

		public BaseBuilder Builder { get { return mBuilder; } }

		/// <summary>
		/// Checks run in order: location, then category membership or uniqueness, then the
		/// builder's own error from its out parameter.
		/// </summary>
		public string ConstructRealShape(out DB_Base finalShape)
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "Check errors before ConstructRealShape");

			finalShape = null;
			string error = ValidateLocation();
			if (error == null)
			{
				error = ValidateCategory();
				if (error == null)
					finalShape = mBuilder.ConstructRealShape(mShapeName,
					CategoryName,
					DatabaseName,
					out error);
			}
			return error;
		}

		/// <summary>
		/// With the placeholder selected this stores "New...", which the next constructor will not
		/// match because it looks names up before inserting its placeholder, so it falls back to
		/// the first database.
		/// </summary>
		public void SetPreferences()
		{
			if (mDatabase != null)
				smPreviousDatabaseName = mDatabase.DatabaseName;
			if (mDatabaseCategory != null)
				smPreviousCategoryName = mDatabaseCategory.DatabaseShapeCategory;
		}

		private void ConstructBuilder()
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "Check errors before ConstructBuilder");
			// Replaces any earlier builder, so values held by the old one are not carried over.
			mBuilder = BaseBuilder.ConstructBuilder(ShapeType, mDefaultMaterial, SB.Controller.Project.FlattenedModel, SB.Controller.Project.SimpleSectionProperties, SB.Controller.Project.AdvSectionProperties);
		}

		private static string FindInitialMaterial()
		{
			Debugging.AssertCondition(ValidateModel_Errors() == null, "Check errors before FindInitialMaterial");

			// The default material is taken from the first shape part only; other parts' materials
			// are ignored.
			var initialMaterial = SB.Controller.Project.Model.ShapeParts.First().Material;
			Debugging.AssertObject(initialMaterial, "shape has null material?");
			return initialMaterial.ShortName;
		}

		/// <summary>
		/// Computed once per process, sorted alphabetically and copied into a list so later
		/// enumerations reuse the same result.
		/// </summary>
		static Lazy<IEnumerable<string>> mTypeNames = new Lazy<IEnumerable<string>>(
			() =>
			SupportedTypes
			.Select(t => t.DisplayName())
			.OrderBy(n => n)
			.ToList());

		public static IEnumerable<string> DisplayShapeTypes
		{
			get
			{
				return mTypeNames.Value;
			}
		}

		/// <summary>
		/// Re-queried on each access; excludes abstract types and the two listed property-holding
		/// types.
		/// </summary>
		static IEnumerable<Type> SupportedTypes
		{ // so UI need only iterate rather than explicitly write out

			get
			{
				return ReflectionUtility<DB_Base>.DerivedTypes().Where(
					type =>
						!type.IsAbstract &&
						type != typeof(DB_FlatWithProperties) &&
						type != typeof(DB_ThickMooseRoleWithProperties)
						);
			}
		}

		/// <summary>
		/// Searches every non-abstract derived type, including the two SupportedTypes excludes, and
		/// returns the first display-name match; an unknown name throws rather than returning null.
		/// </summary>
		public static Type SetTypeFromString(string value)
		{
			foreach (Type type in ReflectionUtility<DB_Base>.DerivedTypes())
			{
				if (!type.IsAbstract)
					if (type.DisplayName() == value)
						return type;
			}
			throw new IXRARIXException("Unable to resolve DB shape display name back to type?");
		}
	}
}
