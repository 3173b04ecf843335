/*
 * Imports a CAD file as shapes. A CadFileProcessor reads the file, and the layers and options come
 * either from the caller or from a dialog. The polygons found are flattened and oriented, and the
 * resulting parts are handed to Controller.AddShapes. The caller gets back a message string, or
 * null on success or cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using static IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.UI.Utilities;

namespace IXRARIX.ShapeBuilder
{
    public static class SBCadUtility
    {
        public static string ImportDxf(string path, CadImportOptions options, IEnumerable<string> layers)
        {
            try
            {
                CadFileProcessor cadFileProcessor = new CadFileProcessor(path);
                // When no layers are passed, every layer in the file is used.
                layers = layers ?? (from l in cadFileProcessor.Layers select l.LayerName);

                // With no options given, the dialog supplies both layers and options, and its
                // layers replace any that were passed in.
                if (options == null)
                {
                    (layers, options) = AskImportOptions(cadFileProcessor);
                }

                if ((layers == null) || (options == null))
                {
                    return null;    // user must have cancelled
                }

                var polys = cadFileProcessor.ProcessCadFile(layers, options).Polygons;

                Return<IEnumerable<StructuralSectionPart>> parts = ConvertDxfToParts(polys, options);

                // A conversion error is returned first. Otherwise AddShapes returning true gives
                // null, and false gives the fixed advice message.
                return parts.Error ?? (Controller.AddShapes(parts.Item) ? null : "Unable to create one or more shapes from the import file. Suggestion: Simplify your import file to include just shape outlines. In DXF, you might trace shapes with POLYLINE entities.");
            }
            catch (Exception ex)
            {
                // Any exception becomes its message, so callers only ever receive a string or
                // null.
                return ex.Message;
            }
        }

        /// <summary>
        /// The import dialog, kept out of ImportDxf so that an import with options given runs without WPF.
        /// </summary>
        private static (IEnumerable<string>, CadImportOptions) AskImportOptions(CadFileProcessor cadFileProcessor)
        {
            return Dialogs.ImportCadFile.ShowDlg(System.Windows.Application.Current.MainWindow, cadFileProcessor.ModelBounds(), cadFileProcessor.Layers);
        }

        private static Return<IEnumerable<StructuralSectionPart>> ConvertDxfToParts(IReadOnlyList<NamedObject<Polygon3D>> cadObjects, CadImportOptions options)
        {
            // An empty polygon list becomes an error result rather than an empty set of parts.
            if (!cadObjects.Any())
            {
                return new Return<IEnumerable<StructuralSectionPart>>("No polygons were found in the cad file.");
            }

            var XYPlane = new Plane3D(Vector3D.GlobalZ, Vector3D.GlobalX, Point3D.Origin);
            // Every polygon is projected onto the global XY plane and keeps its name.
            var allParts = cadObjects.Select(i => new NamedObject<Polygon3D>(i.Name, i.Item.SquashOnPlane(XYPlane))).ToList();

            // A polygon counts as a hole when any other polygon reports containing it, and holes
            // are made clockwise. Only containment is tested, so a polygon sitting inside a hole
            // is also treated as a hole.
            var holes = allParts.Where(p => allParts.Any(i => !ReferenceEquals(p, i) && i.Item.IsPolygonContained(p.Item))).TeeSequence(h =>
            {
                if (!h.Item.HasClockwiseOrdering)
                {
                    h.Item.ReverseCorners();
                }
            });

            // The remaining outlines are made counter-clockwise and come before the holes in the
            // sequence passed on.
            var spec = allParts.Except(holes).TeeSequence(b =>
            {
                if (b.Item.HasClockwiseOrdering)
                {
                    b.Item.ReverseCorners();
                }
            }).Concat(holes);

            var parts =
                from p in spec
                select StructuralSection.CreateImportOrRectangle(p.Name, p.Item, options.Material);

            return new Return<IEnumerable<StructuralSectionPart>>(parts);
        }
    }
}
