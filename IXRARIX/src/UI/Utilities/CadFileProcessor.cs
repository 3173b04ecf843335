using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using WW.Cad.Model;
using WW.Cad.IO;

namespace IXRARIX.UI.Utilities
{
    /// <summary>
    /// A layer of a drawing, with how many entities it holds.
    /// </summary>
    public class CadLayer
    {
        public CadLayer(string layerName, int entityCount)
        {
            LayerName = layerName;
            EntityCount = entityCount;
        }

        public string LayerName { get; }

        public int EntityCount { get; }

        public override string ToString() => LayerName + " (" + EntityCount + ")";
    }

    /// <summary>
    /// What a drawing gave: its closed outlines, named by layer.
    /// </summary>
    public class CadFileObjects
    {
        public CadFileObjects(IReadOnlyList<NamedObject<Polygon3D>> polygons)
        {
            Polygons = polygons;
        }

        public IReadOnlyList<NamedObject<Polygon3D>> Polygons { get; }
    }

    /// <summary>
    /// Reads a DXF drawing and turns the entities of chosen layers into closed outlines: closed entities
    /// directly, and open lines, arcs and polylines that meet end to end joined into outlines.
    /// </summary>
    public class CadFileProcessor : ICadProcessor
    {
        public CadFileProcessor(string path)
        {
            Model = DxfReader.Read(path);
            Layers = Model.Layers
                .Select(l => new CadLayer(l.Name, Model.Entities.Count(e => string.Equals(e.Layer, l.Name, StringComparison.OrdinalIgnoreCase))))
                .Where(l => l.EntityCount > 0)
                .ToList();
        }

        public DxfModel Model { get; }

        public IReadOnlyList<CadLayer> Layers { get; }

        public IBox3D ModelBounds()
        {
            var bounds = Model.GetBounds();
            if (bounds.IsEmpty)
                return new Box3D();
            return new Box3D(new Point3D(bounds.Min.X, bounds.Min.Y, bounds.Min.Z), new Point3D(bounds.Max.X, bounds.Max.Y, bounds.Max.Z));
        }

        public CadFileObjects ProcessCadFile(IEnumerable<string> layers, CadImportOptions options)
        {
            var names = new HashSet<string>(layers, StringComparer.OrdinalIgnoreCase);
            double scale = options.CadMultiplier;
            var polygons = new List<NamedObject<Polygon3D>>();
            var open = new List<KeyValuePair<string, List<IPoint3D>>>();
            foreach (var entity in Model.Entities.Where(e => names.Contains(e.Layer)))
            {
                var points = entity.Flatten(options.ArcDivisions).Select(p => (IPoint3D)new Point3D(p.X * scale, p.Y * scale, p.Z * scale)).ToList();
                if (points.Count < 2)
                    continue;
                if (entity.IsClosed)
                    Add(polygons, entity.Layer, points);
                else
                    open.Add(new KeyValuePair<string, List<IPoint3D>>(entity.Layer, points));
            }
            Join(open, polygons, Tolerance(scale));
            return new CadFileObjects(polygons);
        }

        private double Tolerance(double scale)
        {
            var b = Model.GetBounds();
            double size = b.IsEmpty ? 1.0 : Math.Max(b.Max.X - b.Min.X, b.Max.Y - b.Min.Y) * scale;
            return Math.Max(size * 1e-6, 1e-9);
        }

        private static void Add(List<NamedObject<Polygon3D>> polygons, string layer, List<IPoint3D> points)
        {
            var polygon = Polygon3D.TryConstructPolygon3D(points);
            if (polygon != null)
                polygons.Add(new NamedObject<Polygon3D>(layer, polygon));
        }

        /// <summary>
        /// Chains open pieces whose ends meet (within tolerance) into closed outlines; pieces that never close
        /// are dropped.
        /// </summary>
        private static void Join(List<KeyValuePair<string, List<IPoint3D>>> pieces, List<NamedObject<Polygon3D>> polygons, double tolerance)
        {
            bool Meets(IPoint3D a, IPoint3D b) => Math.Abs(a.X - b.X) <= tolerance && Math.Abs(a.Y - b.Y) <= tolerance && Math.Abs(a.Z - b.Z) <= tolerance;
            var left = pieces.ToList();
            while (left.Count > 0)
            {
                var layer = left[0].Key;
                var chain = new List<IPoint3D>(left[0].Value);
                left.RemoveAt(0);
                bool grown = true;
                while (grown && !Meets(chain[0], chain[chain.Count - 1]))
                {
                    grown = false;
                    for (int i = 0; i < left.Count; i++)
                    {
                        var piece = left[i].Value;
                        if (Meets(chain[chain.Count - 1], piece[0]))
                            chain.AddRange(piece.Skip(1));
                        else if (Meets(chain[chain.Count - 1], piece[piece.Count - 1]))
                            chain.AddRange(Enumerable.Reverse(piece).Skip(1));
                        else
                            continue;
                        left.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                if (chain.Count > 3 && Meets(chain[0], chain[chain.Count - 1]))
                {
                    chain.RemoveAt(chain.Count - 1);
                    Add(polygons, layer, chain);
                }
            }
        }
    }
}
