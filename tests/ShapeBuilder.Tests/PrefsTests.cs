/*
 * Round-trips preferences and settings through files in a temporary folder. Values are set and
 * saved, the in-memory statics are then overwritten, and fresh objects must load the saved values
 * back from the files. After that, a hand-written file with unreadable and out-of-range entries
 * must load with the defaults in their place. The settings folder and the display decimal places
 * are program-wide, so both are captured first and restored in finally.
 */
using System;
using System.IO;
using System.Linq;
using IXRARIX.Core.Units;
using IXRARIX.Data.Preferences;
using IXRARIX.ShapeBuilder.Data;
using Xunit;

namespace ShapeBuilder.Tests
{
    /// <summary>
    /// The program's preferences and settings, saved and loaded as the controller does at exit and start.
    /// </summary>
    [Collection(ControllerTests.ProgramState)]
    public class PrefsTests
    {
        /// <summary>
        /// Single throws unless exactly one category and one preference match, so a misspelt name
        /// fails the test.
        /// </summary>
        private static IPreferenceItem Item(UserPreferences prefs, string category, string name) =>
            prefs.Categories.Single(c => c.Name == category).Preferences.Single(p => p.Name == name);

        [Fact]
        public void EveryKindIsSavedAndLoadedBackAndBadEntriesLeaveDefaults()
        {
            string folder = UserPreferences.SettingsFolder;
            int places = Unit.DisplayDecimalPlaces;
            // A fresh folder per run keeps the saves from meeting files left by other runs.
            string own = Path.Combine(Path.GetTempPath(), "PrefsTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(own);
            UserPreferences.SettingsFolder = own;
            try
            {
                var saved = new SBPreferences("ShapeBuilder", "15");
                // Nothing has been saved in the new folder yet, so Load reports false.
                Assert.False(saved.Load());
                saved.ShowStartup = false;
                saved.SnapWithin = 0.0625;
                saved.RotateAmount = Math.PI / 4;
                Assert.True(Item(saved, "Sketch View", "Vertex Size").SetValue("7"));
                Assert.True(Item(saved, "Sketch View", "Dimensions").SetValue("Courier New;20;Bold"));
                Assert.True(Item(saved, "Colors", "Shear Center").SetValue("#7F010203"));
                Assert.True(saved.Save());
                var settings = new SBSettings("ShapeBuilder", "15");
                // The path holds a backslash and " = ", which must survive the name=value lines of
                // the file.
                SBSettings.DefaultProjectPath.SetValue(@"C:\Projects\x = y");
                Unit.DisplayDecimalPlaces = 5;
                Assert.True(settings.Save());
                // Overwriting the statics after saving means the asserts below can only pass if
                // loading restores them.
                SBSettings.DefaultProjectPath.SetValue("elsewhere");
                SBColors.ShearCenter.ResetDefault();
                Unit.DisplayDecimalPlaces = 2;

                var loaded = new SBPreferences("ShapeBuilder", "15");
                Assert.True(loaded.Load());
                Assert.True(new SBSettings("ShapeBuilder", "15").Load());
                Assert.False(loaded.ShowStartup);
                Assert.Equal(0.0625, loaded.SnapWithin, 9);
                Assert.Equal(Math.PI / 4, loaded.RotateAmount, 9);
                Assert.Equal(7, loaded.VertexSize);
                Assert.Equal(("Courier New", 20f, true), (loaded.DimensionFont.Name, loaded.DimensionFont.Size, loaded.DimensionFont.Bold));
                Assert.Equal((@"C:\Projects\x = y", 5), (SBSettings.DefaultProjectPath.Text, Unit.DisplayDecimalPlaces));
                Assert.Equal("#7F010203", SBColors.ShearCenter.ValueText);

                // Entries that do not read, or lie outside their range, fall back to the defaults.
                File.WriteAllText(loaded.FilePath, "[Project]\nStartup Dialog=maybe\n[Operations]\nSnap Within=2 in\nRotate Shape=2 parsecs\ngarbage line\n[Sketch View]\nVertex Size=99\nDimensions=Arial\n");
                Assert.True(loaded.Load());
                Assert.True(loaded.ShowStartup);
                // The expected values are the defaults that replace the rejected entries.
                Assert.Equal((0.125, Math.PI / 12, 4, 16f), (loaded.SnapWithin, loaded.RotateAmount, loaded.VertexSize, loaded.DimensionFont.Size));
                // The rewritten file has no Colors section, so the shear centre colour falls back
                // as well.
                Assert.Equal("DarkGreen", SBColors.ShearCenter.ValueText);
            }
            finally
            {
                Directory.Delete(own, true);
                UserPreferences.SettingsFolder = folder;
                // Loading the settings also changed the precision setting, so it is reset along
                // with the display places.
                Unit.DisplayDecimalPlaces = SBSettings.Precision.IntValue = places;
            }
        }
    }
}
