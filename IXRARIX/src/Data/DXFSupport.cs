/*
 * Writes geometry as a DXF text file. WriteCADFile first turns blank layer names into "0", then
 * writes the HEADER, TABLES and ENTITIES sections in that order. Every pair in the file goes
 * through Group, which writes a code line and then a value line, and Point adds the three
 * coordinate pairs of a location. One shared instance is reached through Instance. File errors of
 * the four caught kinds come back as a message, while any other exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRARIX.Core.Interfaces;

namespace IXRARIX.Data
{
    /// <summary>
    /// Writes geometry to an ASCII DXF file (release 12): polygons as closed POLYLINEs, lines as LINEs and
    /// points as POINTs, each kind on its own layer.
    /// </summary>
    public class DXFSupport
    {
        public static DXFSupport Instance { get; } = new DXFSupport();

        /// <summary>
        /// The constructor is private, so Instance is the only object of this class.
        /// </summary>
        private DXFSupport()
        {
        }

        /// <summary>
        /// Null on success, else why the file could not be written. An empty layer name is layer "0".
        /// </summary>
        public string WriteCADFile(string path, IEnumerable<IPolygon3D> polygons, string polygonLayer, IEnumerable<ILine3D> lines, string lineLayer,
            IEnumerable<IPoint3D> points, string pointLayer)
        {
            // A null, empty or whitespace-only name becomes "0", so no layer entry or entity is
            // written with a blank layer name.
            polygonLayer = LayerName(polygonLayer);
            lineLayer = LayerName(lineLayer);
            pointLayer = LayerName(pointLayer);
            try
            {
                // StreamWriter overwrites any existing file at path rather than appending to it.
                using (var writer = new StreamWriter(path))
                {
                    Section(writer, "HEADER");
                    Group(writer, 9, "$ACADVER");
                    Group(writer, 1, "AC1009");
                    Group(writer, 0, "ENDSEC");

                    Section(writer, "TABLES");
                    // Layer "0" is always listed, and names that differ only in case count once.
                    // For example, "Walls", "walls" and "" give the list "0", "Walls".
                    var layers = new[] { "0", polygonLayer, lineLayer, pointLayer }.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                    Group(writer, 0, "TABLE");
                    Group(writer, 2, "LAYER");
                    // The table's group 70 holds the number of layer entries written below it.
                    Group(writer, 70, layers.Count.ToString(CultureInfo.InvariantCulture));
                    foreach (string layer in layers)
                    {
                        Group(writer, 0, "LAYER");
                        Group(writer, 2, layer);
                        Group(writer, 70, "0");
                        // Each layer is written with colour 7 and the CONTINUOUS linetype.
                        Group(writer, 62, "7");
                        Group(writer, 6, "CONTINUOUS");
                    }
                    Group(writer, 0, "ENDTAB");
                    Group(writer, 0, "ENDSEC");

                    Section(writer, "ENTITIES");
                    foreach (IPolygon3D polygon in polygons)
                    {
                        Group(writer, 0, "POLYLINE");
                        Group(writer, 8, polygonLayer);
                        // Group 66 = 1 says VERTEX entities follow, ending at SEQEND. Group 70 = 1
                        // closes the polyline, so the last corner joins the first without being
                        // repeated.
                        Group(writer, 66, "1");
                        Group(writer, 70, "1");
                        // The polyline's own location is written as 0,0,0; the real corners are
                        // carried by the vertices.
                        Point(writer, 0, 0.0, 0.0, 0.0);
                        foreach (IPoint3D corner in polygon.CornerPoints)
                        {
                            Group(writer, 0, "VERTEX");
                            Group(writer, 8, polygonLayer);
                            Point(writer, 0, corner.X, corner.Y, corner.Z);
                        }
                        Group(writer, 0, "SEQEND");
                        Group(writer, 8, polygonLayer);
                    }
                    foreach (ILine3D line in lines)
                    {
                        Group(writer, 0, "LINE");
                        Group(writer, 8, lineLayer);
                        Point(writer, 0, line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z);
                        // Index 1 writes the end point as groups 11, 21 and 31, while the start
                        // point uses 10, 20 and 30.
                        Point(writer, 1, line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z);
                    }
                    foreach (IPoint3D point in points)
                    {
                        Group(writer, 0, "POINT");
                        Group(writer, 8, pointLayer);
                        Point(writer, 0, point.X, point.Y, point.Z);
                    }
                    Group(writer, 0, "ENDSEC");
                    Group(writer, 0, "EOF");
                }
                // Null is returned only after the using block has closed the writer, so the file
                // is complete on disk.
                return null;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                // Only IO, access, argument and not-supported errors become this message; the file
                // may already be partly written.
                return "Unable to write " + path + ": " + e.Message;
            }
        }

        private static string LayerName(string layer)
        {
            return string.IsNullOrWhiteSpace(layer) ? "0" : layer;
        }

        private static void Section(TextWriter writer, string name)
        {
            Group(writer, 0, "SECTION");
            Group(writer, 2, name);
        }

        private static void Group(TextWriter writer, int code, string value)
        {
            // The code is formatted with the invariant culture, so it never picks up digit
            // characters from the current culture.
            writer.WriteLine(code.ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(value);
        }

        /// <summary>
        /// The coordinate groups 10/20/30 (index 0) or 11/21/31 (index 1).
        /// </summary>
        private static void Point(TextWriter writer, int index, double x, double y, double z)
        {
            // The "R" format with the invariant culture gives a '.' decimal point and a string
            // that parses back to the same double, so 0.1 is written as "0.1".
            Group(writer, 10 + index, x.ToString("R", CultureInfo.InvariantCulture));
            Group(writer, 20 + index, y.ToString("R", CultureInfo.InvariantCulture));
            Group(writer, 30 + index, z.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
