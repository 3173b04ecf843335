/*
 * Checks the material and shape databases end to end. It covers lookups by name and by path, and
 * edits to a copy of the shape data that must outlast a reload from disk. It also writes a
 * material and a shape through one binary stream and reads them back. The class joins the
 * ControllerTests.ProgramState collection, so xUnit never runs it alongside other tests in that
 * collection. Each test instance gets its own copied shape folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Database.LibreOffice;
using Xunit;

namespace ShapeBuilder.Tests
{
	[Collection(ControllerTests.ProgramState)]
	public class DatabasesTests : IDisposable
	{
		// Shape edits go to a copy of the shipped data.
		private readonly string mShapes = ControllerTests.CopyShapes();

		public DatabasesTests()
		{
			// Loading returns null when it succeeds, so each test starts from a freshly loaded
			// material database.
			Assert.Null(MaterialDatabase.LoadDatabase());
		}

		public void Dispose() => ControllerTests.DropShapes(mShapes);

		[Fact]
		public void LoadsShapeAndMaterialByName()
		{
			var steel = Assert.IsType<Steel>(MaterialDatabase.DB.FindMaterial("ASTM A992"));
			Assert.Equal((29000.0, 50.0, "IXRARIX\\Steel\\ASTM A992"), (steel.E, steel.FyMin, steel.Path));

			var w = Assert.IsType<DB_IShape>(ShapeDatabase.DB.FindShape("W8X31", true, true));
			Assert.Null(w.IsValid());
			Assert.Equal((9.13, 110.0, 37.1), (w.Area, w.Ix, w.Iy));
			Assert.Equal(1, w.Outlines);
			// Checked as Ix / 4 = 110 / 4 = 27.5, to six decimal places.
			Assert.Equal(110.0 / 4.0, w.SxPlus, 6);
			Assert.Same(steel, MaterialDatabase.DB.MaterialFromPath(w.DefaultMaterial));

			var pipe = Assert.IsType<DB_Pipe>(ShapeDatabase.DB.FindShape("AISC Shapes\\Pipe\\Pipe4STD", false, false));
			Assert.Equal(2.97, pipe.Area, 2);
			Assert.Equal(1, pipe.Holes);
		}

		[Fact]
		public void EditsSurviveSaveAndReload()
		{
			var db = ShapeDatabase.DB;
			Assert.Null(db.AddDatabase("My Shapes", null));
			var custom = db.ShapeTree().Single(d => d.DatabaseName == "My Shapes");
			Assert.Null(db.AddCategory(custom, new ShapeCategory("Plates", null, typeof(DB_Rectangle))));
			Assert.Null(db.AddShape(new DB_Rectangle("PL1/2X6", true, "My Shapes", "Plates", Steel.DEFAULT_PATH, 6.0, 0.5, 0.24, 0.0, 0.0, 0.0)));
			// The same name in lower case is refused, so shape names clash regardless of case.
			Assert.NotNull(db.AddShape(new DB_Rectangle("pl1/2x6", true, "My Shapes", "Plates", Steel.DEFAULT_PATH, 1.0, 1.0, 0.14, 0.0, 0.0, 0.0)));
			// Renames the category, and the reload below finds the plate under its new name, Flat
			// Bars.
			Assert.Null(db.EditCategory(db.FindCategory("My Shapes\\Plates"), new ShapeDatabase.Description("Flat Bars", null)));

			var original = db.FindShape("AISC Shapes\\W\\W12X26", false, false);
			var builder = original.ToBuilder();
			builder.Name = "W12X26 Renamed";
			builder.ValueText = "ix = 205";
			Assert.Null(db.EditShape(original, builder.ToShape().Item));

			var category = db.FindCategory("AISC Shapes\\L");
			string text = ShapeText.Print(db.FindParentDatabase(category), category, out bool error);
			Assert.False(error);
			// Angle text is refused by a category built for DB_Rectangle, and accepted once a
			// DB_Angle category exists.
			Assert.NotNull(db.AddFromText(db.FindCategory("My Shapes\\Flat Bars"), text));
			Assert.Null(db.AddCategory(custom, new ShapeCategory("Angles", null, typeof(DB_Angle))));
			Assert.Null(db.AddFromText(db.FindCategory("My Shapes\\Angles"), text));

			// Reloading reads the edits back from the copied files, so the checks that follow test
			// what was saved.
			Assert.Null(ShapeDatabase.LoadDatabase());
			db = ShapeDatabase.DB;
			var plate = Assert.IsType<DB_Rectangle>(db.FindShape("My Shapes\\Flat Bars\\PL1/2X6", false, false));
			// The area of 3.0 is 6 × 0.5.
			Assert.Equal((6.0, 0.5, 3.0), (plate.Width, plate.Depth, plate.Area));
			Assert.Null(db.FindShape("W12X26", true, true));
			Assert.Equal(205.0, Assert.IsType<DB_IShape>(db.FindShape("W12X26 Renamed", false, true)).Ix);
			// The copied angle matches the shipped one once that one is moved to the new database
			// and category.
			Assert.True(db.FindShape("My Shapes\\Angles\\L4X4X1/2", false, false).IsSameShape(
				db.FindShape("AISC Shapes\\L\\L4X4X1/2", false, false).WithLocation("L4X4X1/2", true, "My Shapes", "Angles")));
		}

		[Fact]
		public void ProjectFilesKeepMaterialsAndShapes()
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			var aluminum = MaterialDatabase.DB.Materials.OfType<Aluminum>().First();
			var angle = ShapeDatabase.DB.FindShape("L4X4X1/2", true, true);
			MaterialFactory.Write(writer, aluminum);
			DBShapeFactory.Write(writer, angle);
			// Rewinds the stream so that the reads start at the material, in the order the writes
			// put them.
			stream.Position = 0;
			var reader = new BinaryReader(stream);
			Assert.True(MaterialFactory.Read<Aluminum>(reader).IsSameMaterial(aluminum));
			Assert.True(DBShapeFactory.Read(reader).IsSameShape(angle));
		}
	}
}
