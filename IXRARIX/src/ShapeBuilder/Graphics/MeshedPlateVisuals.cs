/*
 * Draws the finite-element mesh of the open project as black wireframe lines in the results view.
 * Refresh rebuilds the single child on each call. It draws only when a project is open, the
 * project has a mesh, the active view is Results and the result filter is MeshOnly; otherwise the
 * visual is left empty.
 */
using System;
using System.Linq;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.Core.Mesher;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using IXRARIX.Core.Interfaces;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class MeshedPlateVisuals : ModelVisual3D
    {
        public MeshedPlateVisuals() : base()
        {
        }

        public void Refresh()
        {
            Children.Clear();
           
            if (SB.Controller.IsProjectOpen && 
                SB.Controller.Project.Mesh != null && 
                BaseGraphics.ActiveViewType == GraphicMode.Results &&
                SBFilter.Filter.ResultType == ShapeBuilder.Data.ResultDisplay.MeshOnly)
            {
                var mesh = SB.Controller.Project.Mesh;

                // get nodes as mediapoints, suggested by "Ab3DTools Tips"
                var nodes = mesh.Nodes.Select(node => node.WithAdd(z: 0.001).ToMediaPoint3D()).ToArray();
                var geometry = new Point3DCollection();
                void AddMeshLinesToGeometry(MeshElement e, int i)
                {
                    // this has faster performance than polyline 
                    // using arrays and capturing locals made it worse
                    geometry.Add(nodes[e.Node(i).Index]);
                }

                // Positions are taken in pairs as separate segments, so the eight adds per element
                // give edges 0-1, 1-2, 2-3 and 3-0. For example, 100 elements give 800 positions,
                // and an edge shared by two elements is added twice.
                foreach (MeshElement element in mesh.Elements)
                {
                    AddMeshLinesToGeometry(element, 0);
                    AddMeshLinesToGeometry(element, 1);
                    AddMeshLinesToGeometry(element, 1);
                    AddMeshLinesToGeometry(element, 2);
                    AddMeshLinesToGeometry(element, 2);
                    AddMeshLinesToGeometry(element, 3);
                    AddMeshLinesToGeometry(element, 3);
                    AddMeshLinesToGeometry(element, 0);
                }
                // Frozen before being handed to the line visual, so it cannot change afterwards.
                geometry.Freeze();

                Children.Add(new Ab3d.Visuals.MultiLineVisual3D()
                {
                    Positions = geometry,
                    LineColor = Colors.Black,
                    LineThickness = 1
                });
            }
        }
    }
}
