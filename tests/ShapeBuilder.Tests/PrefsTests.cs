using System;
using System.IO;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Preferences;
using Xunit;

namespace ShapeBuilder.Tests
{
    public class PrefsTests
    {
        private class Prefs : UserPreferences
        {
            public readonly BoolPreference Flag = new BoolPreference("Flag", true);
            public readonly IntPreference Count = new IntPreference("Count", 4, 2, 8);
            public readonly StringPreference Path = new StringPreference("Path", @"a\b");
            public readonly ColorPreference Color = new ColorPreference("Color", IXRARIXColor.Black);
            public readonly FontPreference Font = new FontPreference("Font", new IXRARIXFont("Arial", 12, IXRARIXFontStyle.Regular), false);
            public readonly PhysicalPreference Length = new PhysicalPreference("Length", .125, ETUnit.Length, 1.0 / 16.0, 0.999);
            public readonly PhysicalPreference Angle = new PhysicalPreference("Angle", Math.PI / 12, ETUnit.Angle);

            public Prefs(string file) : base("Tests", "1", file)
            {
                IPreferenceCategory general = AddCategory("General");
                general.AddPreference(Flag);
                general.AddPreference(Count);
                general.AddPreference(Path);
                IPreferenceCategory view = AddCategory("View");
                view.AddPreference(Color);
                view.AddPreference(Font);
                view.AddPreference(Length);
                view.AddPreference(Angle);
            }
        }

        private static string TempFile() => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PrefsTests", Guid.NewGuid().ToString("N"));

        [Fact]
        public void EveryKindIsSavedAndLoadedBack()
        {
            string file = TempFile();
            Prefs saved = new Prefs(file);
            saved.Flag.BoolValue = false;
            saved.Count.IntValue = 7;
            saved.Path.SetValue(@"C:\Projects\x = y");
            saved.Color.ColorValue = IXRARIXColor.FromArgb(0x7F, 1, 2, 3);
            Assert.True(saved.Font.SetValue("Courier New;20;Bold"));
            saved.Length.DoubleValue = 0.0625;
            saved.Angle.DoubleValue = Math.PI / 4;
            Assert.True(saved.Save());

            Prefs loaded = new Prefs(file);
            Assert.True(loaded.Load());
            Assert.False(loaded.Flag.BoolValue);
            Assert.Equal(7, loaded.Count.IntValue);
            Assert.Equal(@"C:\Projects\x = y", loaded.Path.Text);
            Assert.Equal(saved.Color.ColorValue.ToArgb(), loaded.Color.ColorValue.ToArgb());
            Assert.Equal("Courier New", loaded.Font.FontValue.Name);
            Assert.Equal(20f, loaded.Font.FontValue.Size);
            Assert.True(loaded.Font.FontValue.Bold);
            Assert.Equal(0.0625, loaded.Length.DoubleValue, 9);
            Assert.Equal(Math.PI / 4, loaded.Angle.DoubleValue, 9);
            File.Delete(file + ".ini");
        }

        [Fact]
        public void MissingFileOrBadEntriesLeaveDefaults()
        {
            string file = TempFile();
            Prefs prefs = new Prefs(file);
            Assert.False(prefs.Load());
            Assert.Equal(4, prefs.Count.IntValue);

            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(prefs.FilePath));
            File.WriteAllText(prefs.FilePath, "[General]\nFlag=maybe\nCount=99\ngarbage line\n[View]\nColor=NoSuchColour\nFont=Arial\nLength=2 parsecs\n");
            prefs.Count.IntValue = 5;
            Assert.True(prefs.Load());
            Assert.True(prefs.Flag.BoolValue);
            Assert.Equal(4, prefs.Count.IntValue);
            Assert.Equal(@"a\b", prefs.Path.Text);
            Assert.Equal(IXRARIXColor.Black.ToArgb(), prefs.Color.ColorValue.ToArgb());
            Assert.Equal(12f, prefs.Font.FontValue.Size);
            Assert.Equal(.125, prefs.Length.DoubleValue, 9);
            File.Delete(file + ".ini");
        }
    }
}
