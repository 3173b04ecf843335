/*
 * Report graphic table that carries a bitmap converted from a BitmapSource. Its availability,
 * generation and row checks all ask only whether the clipboard currently holds an image, whatever
 * bitmap is stored.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Report;
using IXRARIX.Core.Utility.Reporting;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class ClipboardGraphics : GraphicTable
    {
        #region Fields

        /// <summary>
        /// Static, so it is shared by every instance. The named constructor overwrites it, so later
        /// parameterless instances and clones take the most recently given name.
        /// </summary>
        private static string mName = "Clipboard Graphics";

        private System.Drawing.Bitmap mBitmap;

        #endregion // Fields

        public ClipboardGraphics()
            : base(mName, TableGroup.Graphic)
        {
        }

        public ClipboardGraphics(string name, BitmapSource source)
            : base(name, TableGroup.Graphic)
        {
            mName = name;
            mBitmap = GetFromSource(source);
        }

        public override string Description
        {
            get { return "Displays the graphic image placed on the cliboard."; }
        }

        public override ReportTable CloneDefault()
        {
            // The clone shares the same bitmap reference and takes its title from the shared
            // static name.
            return new ClipboardGraphics { Title = mName, mBitmap = mBitmap};
        }

        public override Type DataType { get { return typeof(BitmapSource); } }

        private static bool HaveClipboardImage { get { return Clipboard.ContainsImage(); } }

        public override bool IsAvailableForProject(IReadOnlyProject project)
        { return HaveClipboardImage; }

        protected override bool GenerateTable(IProgramTextReport report, bool testOnly)
        { return HaveClipboardImage; }

        /// <summary>
        /// Depends on live clipboard state, so the answer can change between a check and the actual
        /// generation.
        /// </summary>
        public override bool WouldGenerateRows(ITextReport report)
        {
            return HaveClipboardImage;
        }

        public override System.Drawing.Bitmap Bitmap { get { return mBitmap; } }
    }
}
