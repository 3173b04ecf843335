/*
 * Operations a script can drive in the shape builder UI. It imports a DXF layer, picks materials
 * or database sections, zooms to extents and generates dimensions. It also adds and exports
 * reports, and gives or exports results.
 */
using System.Windows;
using IXRARIX.Core.Reporting;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Data.ShapeProfiles.Base;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.UI.Dialogs;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.MVP;

namespace IXRARIX.ShapeBuilder.Management
{
    public interface IScriptUI
    {
        /// <summary>
        /// Takes a file path, CAD import options and one layer name, and returns a string.
        /// </summary>
        string ImportDXF(string path, CadImportOptions options, string layer);
        string PickMaterial();

        // Graphic Screen
        void ZoomExtents();

        // Commands
        void GenerateDimensions();

        // Reporting Window Manegement
        void AddBasicReport();

        // Reporting Functions
        string ExportReport(string path);

        // misc
        string PickDatabaseSection();
        string QuickResults();
        void ExportResults(string path);
    }
}
