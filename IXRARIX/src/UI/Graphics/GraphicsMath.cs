/*
 * Builds one matrix that carries world points to viewport pixels: a view matrix from the camera
 * frame, then an orthographic or perspective projection, then a scale and flip into pixels with
 * the origin at the top left. A camera that is not a ProjectionCamera gets only the pixel mapping.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace IXRARIX.UI.Graphics
{
    /// <summary>
    /// Camera matrices of WPF's projection and orthographic cameras.
    /// </summary>
    public static class GraphicsMath
    {
        /// <summary>
        /// World to viewport pixels (origin top left) for a camera over a viewport of the given size.
        /// </summary>
        public static Matrix3D WorldToViewport(Camera camera, Size size)
        {
            var matrix = Matrix3D.Identity;
            if (camera is ProjectionCamera projection)
            {
                var look = projection.LookDirection;
                look.Normalize();
                var up = projection.UpDirection;
                var right = Vector3D.CrossProduct(look, up);
                right.Normalize();
                // Recomputing up from right and look keeps the three axes perpendicular even when
                // UpDirection is not perpendicular to LookDirection.
                up = Vector3D.CrossProduct(right, look);
                var position = (Vector3D)projection.Position;
                var view = new Matrix3D(right.X, up.X, -look.X, 0, right.Y, up.Y, -look.Y, 0, right.Z, up.Z, -look.Z, 0,
                    -Vector3D.DotProduct(right, position), -Vector3D.DotProduct(up, position), Vector3D.DotProduct(look, position), 1);
                double aspect = size.Width / size.Height;
                Matrix3D projectionMatrix;
                if (camera is OrthographicCamera ortho)
                {
                    double w = ortho.Width, h = w / aspect;
                    projectionMatrix = new Matrix3D(2 / w, 0, 0, 0, 0, 2 / h, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
                }
                else
                {
                    double fov = ((PerspectiveCamera)camera).FieldOfView * Math.PI / 180;
                    double xScale = 1 / Math.Tan(fov / 2);
                    // The -1 puts -z into w, so transforming a point divides by its depth.
                    projectionMatrix = new Matrix3D(xScale, 0, 0, 0, 0, xScale * aspect, 0, 0, 0, 0, -1, -1, 0, 0, 0, 0);
                }
                matrix = view * projectionMatrix;
            }
            // Example: for an 800 by 600 viewport, projected (0,0) lands on pixel (400,300) and
            // (1,1) on (800,0), since y is negated.
            var screen = new Matrix3D(size.Width / 2, 0, 0, 0, 0, -size.Height / 2, 0, 0, 0, 0, 1, 0, size.Width / 2, size.Height / 2, 0, 1);
            return matrix * screen;
        }
    }
}
