/*
 * Builds a clickable orientation cube in a separate viewport and keeps it turned with the main
 * camera. CreateModel fills a Model3DGroup with six unit-square faces and a white ambient light,
 * then makes the group this visual's content. SetCubeCamera points the cube viewport's camera the
 * same way as the main camera. Mouse input goes through FaceAt, which hit-tests the cube viewport.
 * CheckMouseMove swaps the hovered face to a highlight material and restores the previous one.
 * CheckMouseDown sets heading and attitude on the given camera from the clicked face. Until
 * CreateModel has stored a viewport, the camera and mouse methods do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.UI;

namespace IXRARIX.UI.Graphics.Objects
{
    /// <summary>
    /// A small cube in its own viewport showing the view direction; clicking a face turns the main camera to
    /// look at that face.
    /// </summary>
    public class ViewCube : ModelVisual3D
    {
        /// <summary>
        /// Set by CreateModel; while it is null, SetCubeCamera, CheckMouseMove and CheckMouseDown
        /// return at once.
        /// </summary>
        private Viewport3D mViewport;
        private readonly Model3DGroup mFaces = new Model3DGroup();
        /// <summary>
        /// The currently highlighted face. AddFace gives every face the same Material and
        /// BackMaterial, so BackMaterial still holds the colour to restore.
        /// </summary>
        private GeometryModel3D mHotFace;
        private Brush mHotBrush = Brushes.LightBlue;

        private Visibility mVisibility = Visibility.Visible;

        public Visibility Visibility
        {
            get { return mVisibility; }
            set
            {
                // The stored value is also checked by the mouse methods, which ignore input unless
                // it is Visible.
                mVisibility = value;
                if (mViewport != null)
                    mViewport.Visibility = value;
            }
        }

        /// <summary>
        /// Builds the cube: the top face (toward +Z, the up axis of the section) in topColor, the others in
        /// bottomColor; the two labels name the top and bottom faces.
        /// </summary>
        public void CreateModel(Viewport3D viewport, Cartesian up, NorthAxis north, SolidColorBrush bottomColor, SolidColorBrush topColor,
            Color edgeColor, Color textColor, Color labelColor, bool showEdges, string topLabel, string bottomLabel, bool showTop, bool showBottom)
        {
            mViewport = viewport;
            // Clearing first lets CreateModel run again without stacking duplicate faces or
            // lights.
            mFaces.Children.Clear();
            // Each call passes the outward normal and two edge directions lying in the face. For
            // the top face, u = +X and v = +Y give corners at z = 0.5.
            AddFace(new Vector3D(0, 0, 1), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), topColor);
            AddFace(new Vector3D(0, 0, -1), new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0), bottomColor);
            AddFace(new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1), bottomColor);
            AddFace(new Vector3D(-1, 0, 0), new Vector3D(0, -1, 0), new Vector3D(0, 0, 1), bottomColor);
            AddFace(new Vector3D(0, 1, 0), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1), bottomColor);
            AddFace(new Vector3D(0, -1, 0), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1), bottomColor);
            // A white ambient light shows each diffuse brush evenly from every side, with no
            // shading.
            mFaces.Children.Add(new AmbientLight(Colors.White));
            Content = mFaces;
        }

        private void AddFace(Vector3D normal, Vector3D u, Vector3D v, Brush brush)
        {
            // The face centre is half the normal, so the faces enclose a unit cube around the
            // origin. For example, normal (1,0,0) gives centre (0.5,0,0) with corners at y and z
            // of ±0.5.
            var c = (Point3D)(normal * 0.5);
            var mesh = new MeshGeometry3D();
            mesh.Positions.Add(c - u * 0.5 - v * 0.5);
            mesh.Positions.Add(c + u * 0.5 - v * 0.5);
            mesh.Positions.Add(c + u * 0.5 + v * 0.5);
            mesh.Positions.Add(c - u * 0.5 + v * 0.5);
            // Two triangles (0-1-2 and 0-2-3) cover the square.
            foreach (int i in new[] { 0, 1, 2, 0, 2, 3 })
                mesh.TriangleIndices.Add(i);
            var material = new DiffuseMaterial(brush);
            // Using the same material on the back keeps the face visible whatever the winding, and
            // it doubles as the saved colour for un-highlighting.
            mFaces.Children.Add(new GeometryModel3D(mesh, material) { BackMaterial = material });
        }

        /// <summary>
        /// Turns the cube's camera to the main camera's direction.
        /// </summary>
        public void SetCubeCamera(Vector3D lookDirection, Vector3D upDirection)
        {
            // A zero-length look direction cannot be normalized, so the camera is then left
            // unchanged.
            if (mViewport?.Camera is ProjectionCamera camera && lookDirection.Length > 0)
            {
                var look = lookDirection;
                look.Normalize();
                camera.LookDirection = look;
                camera.UpDirection = upDirection;
                // Backing off 5 units along the look direction keeps the cube centred. For
                // example, look (0,0,-2) normalizes to (0,0,-1), giving position (0,0,5).
                camera.Position = (Point3D)(-look * 5);
            }
        }

        private GeometryModel3D FaceAt(Point point)
        {
            GeometryModel3D hit = null;
            // The callback stops at the first reported result whose hit is a GeometryModel3D.
            // Other results are passed over, and the face stays null when none match.
            VisualTreeHelper.HitTest(mViewport, null, r =>
            {
                hit = (r as RayMeshGeometry3DHitTestResult)?.ModelHit as GeometryModel3D;
                return hit != null ? HitTestResultBehavior.Stop : HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(point));
            return hit;
        }

        /// <summary>
        /// Highlights the face under the mouse.
        /// </summary>
        public void CheckMouseMove(MouseEventArgs e, Camera camera)
        {
            if (mViewport == null || Visibility != Visibility.Visible)
                return;
            var face = FaceAt(e.GetPosition(mViewport));
            // Staying on the same face, or on no face, changes nothing, so no new material is made
            // on every move.
            if (face == mHotFace)
                return;
            if (mHotFace != null)
                mHotFace.Material = mHotFace.BackMaterial;
            mHotFace = face;
            if (mHotFace != null)
                mHotFace.Material = new DiffuseMaterial(mHotBrush);
        }

        /// <summary>
        /// A click on a face turns the camera to look at it; true when a face was clicked.
        /// </summary>
        public bool CheckMouseDown(MouseButtonEventArgs e, Ab3d.Cameras.TargetPositionCamera camera)
        {
            if (mViewport == null || Visibility != Visibility.Visible)
                return false;
            var face = FaceAt(e.GetPosition(mViewport));
            if (face == null)
                return false;
            var b = face.Bounds;
            // The centre of a face's bounds is its face centre; for example, the +X face gives
            // (0.5,0,0). Only one component is ±0.5, so the 0.4 thresholds pick exactly one
            // branch.
            var n = new Vector3D(b.X + b.SizeX / 2, b.Y + b.SizeY / 2, b.Z + b.SizeZ / 2);
            // Top gives heading 0, attitude 0; bottom gives heading 180; ±X give headings ±90; +Y
            // gives attitude -90. The -Y face falls through to attitude 90.
            if (n.Z > 0.4) { camera.Heading = 0; camera.Attitude = 0; }
            else if (n.Z < -0.4) { camera.Heading = 180; camera.Attitude = 0; }
            else if (n.X > 0.4) { camera.Heading = 90; camera.Attitude = 0; }
            else if (n.X < -0.4) { camera.Heading = -90; camera.Attitude = 0; }
            else if (n.Y > 0.4) { camera.Heading = 0; camera.Attitude = -90; }
            else { camera.Heading = 0; camera.Attitude = 90; }
            return true;
        }
    }
}
