using System;
using System.IO;

namespace IXRARIX.UI.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// The folder name of the program's user data.
        /// </summary>
        public const string ProductFolder = "ShapeBuilder";
    }

    public static class DataFolders
    {
        /// <summary>
        /// The user's own files of the program (custom shapes, logos ...): Documents\ShapeBuilder.
        /// </summary>
        public static string CustomerFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Constants.ProductFolder);

        public static string GetCustomerFilePath(string fileName) => Path.Combine(CustomerFolder, fileName);
    }

    public static class TextUtility
    {
        public static System.Drawing.Font ToDrawingFont(IXRARIX.Data.Annotations.IXRARIXFont font)
        {
            var style = System.Drawing.FontStyle.Regular;
            if (font.Bold)
                style |= System.Drawing.FontStyle.Bold;
            if (font.Italic)
                style |= System.Drawing.FontStyle.Italic;
            return new System.Drawing.Font(font.Name, font.Size, style);
        }
    }
}
