/*
 * Supplies cursors by name. The first call to Get builds all of them from embedded resource bytes
 * and keeps them in one dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using IXRARIX.Core.Utility;

namespace IXRARIX.ShapeBuilder
{
    public static class SmartCursors
    {
        public static Cursor Get(string cursorName)
        {
            Debugging.CheckCondition(!string.IsNullOrEmpty(cursorName));

            // The dictionary stays null until the first request, so resources load only when a
            // cursor is needed.
            if (mCursors == null)
            {
                LoadResources();
            }

            // The name must match a key added in LoadResources exactly; the default string
            // comparer is case-sensitive.
            Debugging.AssertCondition(mCursors.ContainsKey(cursorName), "cursor name is invalid or not in resources.");
            return mCursors[cursorName];
        }

        private static void LoadResources()
        {
            mCursors = new System.Collections.Generic.Dictionary<string, Cursor>();
            AddResource("DimParallel", Properties.Resources.DimParallel);

            AddResource("DimX", Properties.Resources.DimX);
            AddResource("DimY", Properties.Resources.DimY);
            AddResource("AreaCursor", Properties.Resources.AreaCursor);
            AddResource("DimAngular", Properties.Resources.DimAngular);
            AddResource("StressPlot", Properties.Resources.StressPlot);
        }

        private static void AddResource(string name, byte[] resource)
        {
            Debugging.CheckCondition(resource != null);
            // Each cursor is read from an in-memory stream over its resource bytes. Adding a
            // repeated name would throw from Dictionary.Add.
            var c = new Cursor(new MemoryStream(resource));
            mCursors.Add(name, c);
        }

        private static Dictionary<string, Cursor> mCursors;
    }
}
