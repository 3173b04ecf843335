/*
 * Turns the open project's mesh into a frozen WPF 3D model in which each four-node element becomes
 * a slab between z = 0 and z = -1. Each slab is drawn in its material colour or, for stress
 * results, coloured along a gradient brush. Draw reads the mesh, the element info and the results
 * chosen by the filter, then builds every element's model in parallel through local helpers that
 * share those values and the requested range. A static template supplies the triangle indices, and
 * each element clones it and fills in its own positions and texture coordinates. Everything is
 * frozen so models built on worker threads can be used by the rendering thread.
 */
using Ab3d.Controls;
using Ab3d.Meshes;
using Ab3d.Models;
using Ab3d.Utilities;
using Ab3d.Visuals;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using static IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.UI.Filters;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using static IXRARIX.UI.Graphics.BaseVisual3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public static class ResultVisual
    {

        /// <summary>
        /// Holds only triangle indices; the static constructor builds it before Draw can run, and
        /// each element takes a clone of it.
        /// </summary>
        private static readonly MeshGeometry3D QuadTemplate;

        public static Model3D Draw(double rangeStart, double rangeEnd, Brush _brush)
        {
            // Returns null when no project is open or the project has no mesh, so callers must
            // handle a missing model.
            if (!Controller.IsProjectOpen) return null;
            var mesh = Controller.Project.Mesh;
            if (mesh == null) return null;
            // The caller's brush is cloned before freezing, so the caller's own brush stays
            // unfrozen; a null brush stays null.
            var brush = _brush?.Clone();
            brush?.Freeze();
            var gradientMat = new DiffuseMaterial(brush);
            gradientMat.Freeze();
            var results = Controller.Project.MeshResults(SBFilter.Filter.ResultType);
            var info = Controller.Project.ElementInfo;
            // One frozen solid material per distinct colour, shared by every element of that
            // colour instead of one material per element.
            var cache = info
                .Select(i => i.MaterialColor)
                .Distinct()
                .ToDictionary(c => c, c => ResultVisual.ToDiffuseMaterial(c));
        
            // Each parallel iteration writes only its own slot, and the loop below adds the slots
            // in index order, so the group follows mesh order whatever the thread timing.
            var geometries = new GeometryModel3D[mesh.ElementCount];
        
            Parallel.For(0, mesh.ElementCount, i => {
                geometries[i] = BuildModelForElement(i);
            });
            var model3DGroup = new Model3DGroup();
            foreach (var geom in geometries)
                model3DGroup.Children.Add(geom);
            model3DGroup.Freeze();
            return model3DGroup;
            
            // Local helper that builds a GeometryModel3D for a given element index.
            // It fully encapsulates mesh processing, coordinate math, and material assignment.
            GeometryModel3D BuildModelForElement(int elementIndex)
            {
                // Clone the template and apply transformed positions
                MeshGeometry3D quad = BuildGeometryForElement(elementIndex);
                (PointCollection textureCoords, Material material) = GetTextureAndMaterial(elementIndex);

                // Assign texture coordinates and freeze for performance
                quad.TextureCoordinates = textureCoords;
                // Freezing matters because this runs on a thread-pool thread; an unfrozen WPF
                // object could not be used by the thread that renders the group.
                quad.Freeze();

                var geomModel = new GeometryModel3D()
                {
                    Geometry = quad,
                    Material = material
                };

                geomModel.Material.Freeze();
                geomModel.Freeze();

                return geomModel;
            }

            // Returns transformed MeshGeometry3D for a given element index
            MeshGeometry3D BuildGeometryForElement(int elementIndex)
            {
                var el = mesh.Element(elementIndex);
                var baseNode = el.Node(0);
                var node1 = el.Node(1);
                var node2 = el.Node(2);
                var node3 = el.Node(3);

                // Z of the lower face; the nodes' own Z is ignored, so every slab lies on the X-Y
                // plane and is one unit deep.
                var height = -1.0;
                var scale = new System.Windows.Media.Media3D.Point3D(baseNode.X, baseNode.Y, height);
                var scale2 = new System.Windows.Media.Media3D.Point3D(node1.X, node1.Y, height);
                var scale3 = new System.Windows.Media.Media3D.Point3D(node2.X, node2.Y, height);
                var scale4 = new System.Windows.Media.Media3D.Point3D(node3.X, node3.Y, height);

                var unit = new System.Windows.Media.Media3D.Point3D(baseNode.X, baseNode.Y, 0.0);
                var unit3 = new System.Windows.Media.Media3D.Point3D(node1.X, node1.Y, 0.0);
                var unit2 = new System.Windows.Media.Media3D.Point3D(node2.X, node2.Y, 0.0);
                var unit4 = new System.Windows.Media.Media3D.Point3D(node3.X, node3.Y, 0.0);

                var quad = QuadTemplate.Clone();
                // Three copies of the same eight corners (0-3 at z = 0, 4-7 at z = -1) give each
                // face its own vertices; positions i, i+8 and i+16 are the same corner, and the
                // texture coordinates repeat in the same pattern.
                quad.Positions = new Point3DCollection(new[] {
                    unit, unit3, unit2, unit4,
                    scale, scale2, scale3, scale4,
                    unit, unit3, unit2, unit4,
                    scale, scale2, scale3, scale4,
                    unit, unit3, unit2, unit4,
                    scale, scale2, scale3, scale4,
                });

                return quad;
            }

            // Returns appropriate texture coordinates and material
            (PointCollection textureCoordinates, Material material) GetTextureAndMaterial(int elementIndex)
            {
                // Gradient colouring is used only for stress results with a positive range; the
                // range check also keeps Clip from dividing by zero or a negative width.
                if (ProjectExtensions.IsStressResult(SBFilter.Filter.ResultType) && rangeEnd - rangeStart > 0)
                {
                    var tex = GetInterpolatedTexCoords(elementIndex);
                    // U carries the scaled result for each node and V is fixed at 0.5, so the
                    // brush is sampled along one horizontal line; the four points repeat six times
                    // to cover all 24 positions.
                    var p0 = new Point(tex[0], 0.5);
                    var p1 = new Point(tex[1], 0.5);
                    var p2 = new Point(tex[2], 0.5);
                    var p3 = new Point(tex[3], 0.5);
                    return (
                        new PointCollection(new[] {
                            p0, p1, p2, p3,
                            p0, p1, p2, p3,
                            p0, p1, p2, p3,
                            p0, p1, p2, p3,
                            p0, p1, p2, p3,
                            p0, p1, p2, p3,
                        }),
                        gradientMat
                    );
                }
                else
                {
                    // Without a gradient the texture coordinates are empty and the element gets
                    // the cached solid material for its colour.
                    return (
                        new PointCollection(),
                        cache[info[elementIndex].MaterialColor]
                    );
                }
            }

            // Returns interpolated texture coordinates for stress results
            double[] GetInterpolatedTexCoords(int index)
            {
                return Enumerable.Range(0, 4)
                           .Select(iNode => getCoord(index, iNode))
                           .ToArray();
            }

            double getCoord(int index, int iNode)
            {
                // With no results every node maps to 0.0.
                if (results == null) return 0.0;
                var value = results.Value(index, iNode, SBFilter.Filter.BlendResults);
                return Clip(value);
            }

            double Clip(double x)
            {
                // Scales the value into the range and passes it to DoubleUtility.Bound with limits
                // 0.01 and 0.99; e.g. start 0, end 200 and value 50 give 0.25, while 250 gives
                // 1.25 before bounding.
                return DoubleUtility.Bound((x - rangeStart) / (rangeEnd - rangeStart), 0.01, 0.99);
            }
        }
        private static MeshGeometry3D BuildQuadTemplate()
        {
            // Triangle indices shared by every element; positions are assigned to a clone per element.
            var quad = new MeshGeometry3D();
            // The first six indices form the z = 0 face from positions 0-3 and the last six the z
            // = -1 face from 4-7; the four middle groups are side walls built from the copies at
            // 8-23.
            quad.TriangleIndices = new Int32Collection(new[]
            {
                0, 1, 3, 1, 2, 3,
                9,8,12,12,13,9,
                18,17,21,21,22,18,
                11,10,14,14,15,11,
                16,19,23,23,20,16,
                5,4,7,6,5,7
            });
            quad.Freeze();
            return quad;
        }
        static ResultVisual()
        {
            QuadTemplate = BuildQuadTemplate();
        }

        /// <summary>
        /// Frozen solid material for a project colour; Draw builds one of these per distinct colour
        /// in its cache.
        /// </summary>
        internal static DiffuseMaterial ToDiffuseMaterial(IXRARIXColor color)
        {
            var brush = new SolidColorBrush(ColorUtility.ToMediaColor(color));
            brush.Freeze();
            var mat = new DiffuseMaterial(brush);
            mat.Freeze();
            return mat;
        }
    }
}
