/*
 * Loads, searches and edits the set of shape databases, each a SubShapeDatabase read from and
 * written to one JSON file. LoadDatabase builds a complete new set from the files and swaps it
 * into smDB in one assignment, so DB yields either the old set or the new one. The edit methods
 * change the lists inside SubShapeDatabase and ShapeCategory in place, then call Save for each
 * database they touched. Shapes are found by comparing their Path, Name, Database and category
 * strings; renames rebuild the shapes with WithLocation so that those strings follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database.LibreOffice;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXRARIX.Data.Shapes.Database
{
    /// <summary>
    /// All shape databases: one JSON file each in DataFolder, holding its categories and their
    /// shapes with the values of their record constructors, in inches (areas in², inertias in⁴,
    /// warping constants in⁶, angles in radians). Every edit writes its database's file back.
    /// Edits return null on success or the reason they were refused.
    /// </summary>
    public class ShapeDatabase
    {
        private ShapeDatabase(List<SubShapeDatabase> databases)
        {
            // The list is kept as given, and the edit methods add to it and remove from it
            // directly.
            mDatabases = databases;
        }

        /// <summary>
        /// After loading, the order is the data files' name order; databases added later go at the
        /// end.
        /// </summary>
        private readonly List<SubShapeDatabase> mDatabases;
        /// <summary>
        /// Starts empty, so DB is never null before the first load. It is volatile so that a set
        /// swapped in by LoadDatabaseAsync on another thread is seen by readers.
        /// </summary>
        private static volatile ShapeDatabase smDB = new ShapeDatabase(new List<SubShapeDatabase>());

        /// <summary>
        /// A later load replaces this instance, so a reference held across a reload still points at
        /// the old set.
        /// </summary>
        public static ShapeDatabase DB => smDB;

        /// <summary>
        /// The folder of the data files; tests point it elsewhere.
        /// </summary>
        public static string DataFolder { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Data", "Shapes");

        #region descriptions

        /// <summary>
        /// The name and image that EditCategory and EditDatabase apply.
        /// </summary>
        public class Description
        {
            public Description(string name, string image)
            {
                Name = name;
                Image = image;
            }

            public string Name { get; }
            public string Image { get; }
        }

        public class CategoryDescription : Description
        {
            public CategoryDescription(string name, string image, Type shapeType)
                : base(name, image)
            {
                ShapeType = shapeType;
            }

            public Type ShapeType { get; }
        }

        #endregion

        #region loading and saving

        /// <summary>
        /// Reads every data file of DataFolder; null on success, else the reason (the databases
        /// then stay as they were).
        /// </summary>
        public static string LoadDatabase()
        {
            // InvalidCastException covers, for example, a category or shape entry that is not a
            // JSON object, since the foreach loops below cast each one to JObject.
            try
            {
                // Filled locally so the live set stays untouched until every file has been read.
                var databases = new List<SubShapeDatabase>();
                // Sorted with ordinal ignore-case order, so the order of the databases does not
                // depend on how the file system lists the files.
                foreach (string file in Directory.GetFiles(DataFolder, "*.json").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    var database = ReadDatabase(file);
                    if (database.Error != null)
                    {
                        // The first bad file ends the load and smDB is not replaced.
                        return database.Error;
                    }
                    databases.Add(database.Item);
                }
                smDB = new ShapeDatabase(databases);
                return null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is InvalidCastException)
            {
                return $"Unable to load the shape databases in {DataFolder}: {e.Message}";
            }
        }

        public static Task<string> LoadDatabaseAsync() => Task.Run(() => LoadDatabase());

        private static Return<SubShapeDatabase> ReadDatabase(string file)
        {
            JObject root = JObject.Parse(File.ReadAllText(file));
            // A file without IsCustom is read as custom.
            bool isCustom = (bool?)root["IsCustom"] ?? true;
            // Only the file name is kept, so Save writes the database back under the same name in
            // whatever DataFolder is current then.
            var database = new SubShapeDatabase((string)root["Database"], isCustom, System.IO.Path.GetFileName(file), (string)root["Image"], null);
            foreach (JObject categoryItem in root["Categories"] ?? new JArray())
            {
                string typeName = (string)categoryItem["ShapeType"];
                // A category naming a ShapeType holds only that record type; without one, every
                // shape must carry its own Type.
                Type categoryType = typeName == null ? null : DBShapeFactory.ShapeType(typeName);
                // An unknown type name fails the whole file, not only that category.
                if (typeName != null && categoryType == null)
                {
                    return new Return<SubShapeDatabase>($"{file}: unknown shape type {typeName}");
                }
                var category = new ShapeCategory((string)categoryItem["Category"], (string)categoryItem["Image"], categoryType)
                {
                    Material = (string)categoryItem["Material"]
                };
                foreach (JObject item in categoryItem["Shapes"] ?? new JArray())
                {
                    // A shape's own Type counts only when the category has none. A missing Type is
                    // passed as an empty string, and a null result becomes the error below.
                    Type type = categoryType ?? DBShapeFactory.ShapeType((string)item["Type"] ?? string.Empty);
                    var shape = type == null
                        ? new Return<DB_Base>($"unknown shape type {item["Type"]}")
                        : DBShapeFactory.FromJson(item, type, database.DatabaseName, category.DatabaseShapeCategory, isCustom, category.Material);
                    if (shape.Error != null)
                    {
                        return new Return<SubShapeDatabase>($"{file}: {shape.Error}");
                    }
                    // Added with no name or type check, so the file's contents are taken as they
                    // stand.
                    category.mShapes.Add(shape.Item);
                }
                database.mCategories.Add(category);
            }
            return new Return<SubShapeDatabase>(database);
        }

        /// <summary>
        /// Rewrites the whole file from memory. ToJson is asked to write each shape's type only
        /// when its category has no single type, and it is given the category's material.
        /// </summary>
        private static string Save(SubShapeDatabase database)
        {
            var root = new JObject
            {
                ["Database"] = database.DatabaseName,
                ["IsCustom"] = database.IsCustom,
                ["Image"] = database.Image,
                ["Units"] = "Lengths in inches, areas in², section moduli in³, moments of inertia in⁴, warping constants in⁶, angles in radians.",
                ["Categories"] = new JArray(database.Categories.Select(c => new JObject
                {
                    ["Category"] = c.DatabaseShapeCategory,
                    ["ShapeType"] = c.ContainedShapeType?.Name,
                    ["Image"] = c.Image,
                    ["Material"] = c.Material,
                    ["Shapes"] = new JArray(c.Select(s => DBShapeFactory.ToJson(s, c.ContainedShapeType == null, c.Material)))
                }))
            };
            try
            {
                // Creating the folder first lets the first save into a new DataFolder succeed.
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(System.IO.Path.Combine(DataFolder, database.FileName), root.ToString(Formatting.Indented));
                return null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // The edit made before Save stays in memory; only this message reports that the
                // file no longer matches it.
                return $"Unable to save the shape database {database.DatabaseName}: {e.Message}";
            }
        }

        #endregion

        #region finding

        /// <summary>
        /// Counts databases, categories and shapes, so any addition or removal changes it.
        /// </summary>
        public int ItemCount => mDatabases.Sum(d => 1 + d.Categories.Sum(c => 1 + c.Count));

        /// <summary>
        /// Enumerated lazily in database, category, shape order; every search below returns the
        /// first match in that order.
        /// </summary>
        private IEnumerable<DB_Base> AllShapes => mDatabases.SelectMany(d => d.Categories).SelectMany(c => c);

        /// <summary>
        /// Passes everything, so the stored SubShapeDatabase objects themselves are returned.
        /// </summary>
        public List<SubShapeDatabase> ShapeTree() => ShapeTree(d => true, c => true);

        /// <summary>
        /// The databases the first filter passes, each with the categories the second passes (a
        /// database missing some categories is a filtered copy).
        /// </summary>
        public List<SubShapeDatabase> ShapeTree(Func<SubShapeDatabase, bool> databaseFilter, Func<ShapeCategory, bool> categoryFilter)
        {
            // A database whose categories all pass, including one with no categories, is returned
            // itself. Otherwise a new SubShapeDatabase holds the passing categories, so adding to
            // or removing from the copy's list does not reach the stored database. Example: a
            // database with three categories of which two pass becomes a copy holding those two.
            // The categories are the same objects in both.
            return mDatabases.Where(databaseFilter)
                .Select(d => d.Categories.All(categoryFilter) ? d : new SubShapeDatabase(d.DatabaseName, d.IsCustom, d.FileName, d.Image, d.Categories.Where(categoryFilter)))
                .ToList();
        }

        public SubShapeDatabase FindParentDatabase(ShapeCategory category)
        {
            // ShapeCategory does not override Equals, so this matches the very category object; a
            // category from a filtered copy is still found.
            return mDatabases.FirstOrDefault(d => d.Categories.Contains(category));
        }

        private SubShapeDatabase FindDatabase(string name)
        {
            return mDatabases.FirstOrDefault(d => string.Equals(d.DatabaseName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The category of a category path "Database\Category", or null.
        /// </summary>
        public ShapeCategory FindCategory(string categoryPath)
        {
            // Database and category names are joined with a backslash and compared ignoring case.
            // With no match, the default tuple's c is null.
            return mDatabases.SelectMany(d => d.Categories.Select(c => (d, c)))
                .FirstOrDefault(x => string.Equals(x.d.DatabaseName + "\\" + x.c.DatabaseShapeCategory, categoryPath, StringComparison.OrdinalIgnoreCase)).c;
        }

        /// <summary>
        /// The shape of a path "Database\Category\Name", else, when searchNames, the first shape
        /// of that name.
        /// </summary>
        public DB_Base FindShape(string pathOrName, bool ignoreCase, bool searchNames)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // The full path is tried against every shape before any bare name. Example:
            // "Steel\W\W10X12" matches by path, while "W10X12" matches only when searchNames is
            // set, and then the first shape of that name in search order wins.
            return AllShapes.FirstOrDefault(s => string.Equals(s.Path, pathOrName, comparison)) ??
                (searchNames ? AllShapes.FirstOrDefault(s => string.Equals(s.Name, pathOrName, comparison)) : null);
        }

        /// <summary>
        /// True when no shape has that database, category and name.
        /// </summary>
        public bool IsLocationOpen(bool ignoreCase, string database, string category, string name)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return !AllShapes.Any(s => string.Equals(s.Database, database, comparison) &&
                string.Equals(s.DB_ShapeCategory, category, comparison) && string.Equals(s.Name, name, comparison));
        }

        /// <summary>
        /// A shape to start a new one of the type from: the first of that type in the databases,
        /// else the default rectangle (which a category of another type then refuses).
        /// </summary>
        public static DB_Base CreateDefaultShape(Type shapeType)
        {
            // Uses the current DB. GetType must equal shapeType exactly, so a derived type does
            // not match.
            return DB.AllShapes.FirstOrDefault(s => s.GetType() == shapeType) ?? DB_Rectangle.Default;
        }

        #endregion

        #region editing

        /// <summary>
        /// Adds a shape at its database and category, making a missing (custom) database or
        /// category of its type.
        /// </summary>
        public string AddShape(DB_Base shape)
        {
            var database = FindDatabase(shape.Database);
            if (database == null)
            {
                // The shape is validated before a database is made, so an invalid shape never
                // creates a new database file. AddDatabase runs only when IsValid returns null.
                string error = shape.IsValid() ?? AddDatabase(shape.Database, null);
                if (error != null)
                {
                    return error;
                }
                // Looked up again to get the database that AddDatabase just appended.
                database = FindDatabase(shape.Database);
            }
            var category = database.Categories.FirstOrDefault(c => string.Equals(c.DatabaseShapeCategory, shape.DB_ShapeCategory, StringComparison.OrdinalIgnoreCase));
            if (category == null)
            {
                // A new category takes the shape's own type and no image; it reaches the file
                // through the Save in Added.
                category = new ShapeCategory(shape.DB_ShapeCategory, null, shape.GetType());
                database.mCategories.Add(category);
            }
            // Added runs only when CheckShape returns null.
            return CheckShape(category, shape, null) ?? Added(category, shape, database);
        }

        private string Added(ShapeCategory category, DB_Base shape, SubShapeDatabase database)
        {
            category.mShapes.Add(shape);
            return Save(database);
        }

        /// <summary>
        /// Why the shape cannot stand in the category (replacing the one given), or null.
        /// </summary>
        private string CheckShape(ShapeCategory category, DB_Base shape, DB_Base replacing)
        {
            // Exact type match: a subclass of the category's type is refused.
            if (category.ContainedShapeType != null && shape.GetType() != category.ContainedShapeType)
            {
                return $"The category {category.DatabaseShapeCategory} holds only {category.ContainedShapeType.Name} shapes.";
            }
            // Skipping the shape being replaced lets an edit keep its own name. Names clash
            // ignoring case, so "W10x12" clashes with "W10X12".
            if (category.Any(s => s != replacing && string.Equals(s.Name, shape.Name, StringComparison.OrdinalIgnoreCase)))
            {
                return $"There is already a shape named {shape.Name} in {category.DatabaseShapeCategory}.";
            }
            return shape.IsValid();
        }

        public string AddCategory(SubShapeDatabase database, ShapeCategory category)
        {
            // Only the name is checked; it must be unique within this database, ignoring case.
            string error = CheckName(category.DatabaseShapeCategory, database.Categories.Select(c => c.DatabaseShapeCategory), "category");
            if (error != null)
            {
                return error;
            }
            database.mCategories.Add(category);
            return Save(database);
        }

        public string AddDatabase(string name, string image)
        {
            // The name must be unique among all databases, ignoring case.
            string error = CheckName(name, mDatabases.Select(d => d.DatabaseName), "database");
            if (error != null)
            {
                return error;
            }
            // Characters not allowed in file names become underscores, so a name containing one
            // still gives a usable file name.
            string stem = new string(name.Select(ch => System.IO.Path.GetInvalidFileNameChars().Contains(ch) ? '_' : ch).ToArray());
            string fileName = stem + ".json";
            // Both loaded databases and files already on disk count as taken, and numbering starts
            // at 2. Example: if "Mine.json" exists, "Mine 2.json" is tried next, then "Mine
            // 3.json".
            for (int i = 2; mDatabases.Any(d => string.Equals(d.FileName, fileName, StringComparison.OrdinalIgnoreCase)) ||
                File.Exists(System.IO.Path.Combine(DataFolder, fileName)); i++)
            {
                fileName = $"{stem} {i}.json";
            }
            // A database made here is always custom and starts with no categories.
            var database = new SubShapeDatabase(name, true, fileName, image, null);
            mDatabases.Add(database);
            return Save(database);
        }

        private static string CheckName(string name, IEnumerable<string> taken, string what)
        {
            // Null, empty or whitespace names are refused.
            if (string.IsNullOrWhiteSpace(name))
            {
                return $"The {what} needs a name.";
            }
            return taken.Any(t => string.Equals(t, name, StringComparison.OrdinalIgnoreCase)) ? $"There is already a {what} named {name}." : null;
        }

        /// <summary>
        /// Adds the shapes of clipboard text (see ShapeText) to the category, all or none.
        /// </summary>
        public string AddFromText(ShapeCategory category, string text)
        {
            // Only categories that belong to a stored database are accepted, since the file to
            // save is found through the parent database.
            var database = FindParentDatabase(category);
            if (database == null)
            {
                return "The category is not part of the shape database.";
            }
            // Parse receives the category's single type so that it can check each row's Type
            // column, along with the database's IsCustom and the category's material.
            var shapes = ShapeText.Parse(text, category.ContainedShapeType, database.DatabaseName, category.DatabaseShapeCategory, database.IsCustom, category.Material);
            if (shapes.Error != null)
            {
                return shapes.Error;
            }
            // A snapshot of the shapes, so a refusal part way through can restore the category.
            var before = category.mShapes.ToList();
            foreach (DB_Base shape in shapes.Item)
            {
                // Each row is checked against the category including rows already added, so two
                // pasted rows with the same name fail.
                string error = CheckShape(category, shape, null);
                if (error != null)
                {
                    // Restores the snapshot, so none of the pasted shapes remain.
                    category.mShapes.Clear();
                    category.mShapes.AddRange(before);
                    return error;
                }
                category.mShapes.Add(shape);
            }
            // The file is written only after every row has passed.
            return Save(database);
        }

        /// <summary>
        /// Replaces a shape by the template, which may name another category or database.
        /// </summary>
        public string EditShape(DB_Base original, DB_Base template)
        {
            // The category currently holding original, together with its database.
            var from = mDatabases.SelectMany(d => d.Categories.Select(c => (d, c))).FirstOrDefault(x => x.c.mShapes.Contains(original));
            if (from.c == null)
            {
                return $"{original.Name} is not in the shape database.";
            }
            var to = FindDatabase(template.Database);
            // The target category must already exist; unlike AddShape, no database or category is
            // created.
            var category = to?.Categories.FirstOrDefault(c => string.Equals(c.DatabaseShapeCategory, template.DB_ShapeCategory, StringComparison.OrdinalIgnoreCase));
            if (category == null)
            {
                return $"There is no category {template.CategoryPath} in the shape database.";
            }
            // Passing original as the shape being replaced lets the template keep original's name.
            string error = CheckShape(category, template, original);
            if (error != null)
            {
                return error;
            }
            if (category == from.c)
            {
                // Within one category the shape keeps its position.
                category.mShapes[category.mShapes.IndexOf(original)] = template;
                return Save(to);
            }
            // When the category changes, the shape moves to the end of the target category.
            from.c.mShapes.Remove(original);
            category.mShapes.Add(template);
            // The source database is saved first, and the target is saved too only when it is a
            // different database. If the first save fails, the second is not attempted.
            return Save(from.d) ?? (to == from.d ? null : Save(to));
        }

        /// <summary>
        /// Renames the category (its shapes move with it) and sets its image.
        /// </summary>
        public string EditCategory(ShapeCategory category, Description description)
        {
            var database = FindParentDatabase(category);
            if (database == null)
            {
                return "The category is not part of the shape database.";
            }
            // The category itself is excluded, so keeping its name, or changing only the case, is
            // allowed.
            string error = CheckName(description.Name, database.Categories.Where(c => c != category).Select(c => c.DatabaseShapeCategory), "category");
            if (error != null)
            {
                return error;
            }
            category.DatabaseShapeCategory = description.Name;
            category.Image = description.Image;
            // Each shape carries its database and category names, so the shapes must be rebuilt
            // for their paths to follow the rename.
            Relocate(category, database);
            return Save(database);
        }

        /// <summary>
        /// Renames the database (its shapes move with it) and sets its image; its file stays.
        /// </summary>
        public string EditDatabase(SubShapeDatabase database, Description description)
        {
            // The database itself is excluded, so keeping its name is allowed.
            string error = CheckName(description.Name, mDatabases.Where(d => d != database).Select(d => d.DatabaseName), "database");
            if (error != null)
            {
                return error;
            }
            // FileName does not change, so the renamed database is saved to its old file.
            database.DatabaseName = description.Name;
            database.Image = description.Image;
            foreach (ShapeCategory category in database.Categories)
            {
                Relocate(category, database);
            }
            return Save(database);
        }

        private static void Relocate(ShapeCategory category, SubShapeDatabase database)
        {
            for (int i = 0; i < category.mShapes.Count; i++)
            {
                DB_Base s = category.mShapes[i];
                // Each shape is replaced by a new object with its name and builder flag kept.
                // References to the old shapes held elsewhere no longer match any shape in the
                // category.
                category.mShapes[i] = s.WithLocation(s.Name, s.IsBuilderShape, database.DatabaseName, category.DatabaseShapeCategory);
            }
        }

        public string RemoveShape(DB_Base shape)
        {
            // Remove runs inside Any, so the search stops at the first category that held the
            // shape, and only that database is saved.
            var database = mDatabases.FirstOrDefault(d => d.Categories.Any(c => c.mShapes.Remove(shape)));
            return database == null ? $"{shape.Name} is not in the shape database." : Save(database);
        }

        public string RemoveCategory(ShapeCategory category)
        {
            // The category is removed from the first database holding it, and only that database
            // is saved.
            var database = mDatabases.FirstOrDefault(d => d.mCategories.Remove(category));
            return database == null ? "The category is not part of the shape database." : Save(database);
        }

        public string RemoveSubDatabase(SubShapeDatabase database)
        {
            // The database leaves memory before its file is deleted.
            if (!mDatabases.Remove(database))
            {
                return $"{database.DatabaseName} is not part of the shape database.";
            }
            try
            {
                // File.Delete does not throw for a missing file, so a database whose file is
                // already gone is removed without error.
                File.Delete(System.IO.Path.Combine(DataFolder, database.FileName));
                return null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // On failure the database is restored, but it is appended, so it moves to the end
                // of the list.
                mDatabases.Add(database);
                return $"Unable to delete the shape database {database.DatabaseName}: {e.Message}";
            }
        }

        #endregion
    }
}
