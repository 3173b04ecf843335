/*
 * Measures how large world lengths look on screen in a WPF 3D scene. GetCurrentZoomFactor climbs
 * the visual tree to the enclosing Viewport3DVisual, asks TryWorldToViewportTransform for the
 * world-to-pixel matrix, and measures how many pixels a unit step from the origin spans. That
 * matrix applies the inverse camera placement, the view, the projection and then the screen
 * mapping in that order. A camera or viewport size it cannot handle makes it report invalid, and
 * the zoom factor then falls back to 1.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Screen measures of a WPF 3D scene.
	/// </summary>
	public static class GraphicsMathUtils
	{
		/// <summary>
		/// World length per screen pixel, measured at the world origin along up (the camera's up direction when up is
		/// zero). 1 when the visual is not in a viewport that can be measured.
		/// </summary>
		public static double GetCurrentZoomFactor(Visual3D visual, Vector3D up = default)
		{
			var viewport = FindViewport(visual);
			if (viewport == null)
			{
				return 1.0;
			}
			// An explicit up direction wins; only a zero one is replaced by the camera's.
			if (up.LengthSquared == 0.0 && viewport.Camera is ProjectionCamera camera)
			{
				up = camera.UpDirection;
			}
			var transform = TryWorldToViewportTransform(viewport, out bool valid);
			if (!valid || up.LengthSquared == 0.0)
			{
				return 1.0;
			}
			up.Normalize();
			var origin = transform.Transform(new Point3D(0.0, 0.0, 0.0));
			var along = transform.Transform(new Point3D(up.X, up.Y, up.Z));
			// Only screen X and Y count, so depth never changes the result; for example, a unit
			// step spanning 50 pixels gives a factor of 0.02.
			double pixels = Math.Sqrt((along.X - origin.X) * (along.X - origin.X) + (along.Y - origin.Y) * (along.Y - origin.Y));
			return pixels > 0.0 && !double.IsNaN(pixels) ? 1.0 / pixels : 1.0;
		}

		/// <summary>
		/// The transform from world points to viewport pixels (camera, projection, then screen); valid is false when
		/// the camera or viewport size does not allow one.
		/// </summary>
		public static Matrix3D TryWorldToViewportTransform(Viewport3DVisual viewport, out bool valid)
		{
			valid = false;
			var camera = viewport?.Camera as ProjectionCamera;
			Rect area = viewport?.Viewport ?? Rect.Empty;
			if (camera == null || area.IsEmpty || area.Width <= 0.0 || area.Height <= 0.0)
			{
				return Matrix3D.Identity;
			}
			var view = ViewMatrix(camera);
			// The camera's Transform moves the camera itself, so world points must first go
			// through its inverse before the view matrix applies.
			if (camera.Transform != null && !camera.Transform.Value.IsIdentity)
			{
				var placement = camera.Transform.Value;
				if (!placement.HasInverse)
				{
					return Matrix3D.Identity;
				}
				placement.Invert();
				view = placement * view;
			}
			var projection = ProjectionMatrix(camera, area.Width / area.Height);
			if (!projection.HasValue)
			{
				return Matrix3D.Identity;
			}
			double sx = area.Width / 2.0, sy = area.Height / 2.0;
			// Maps projected x and y from -1..1 onto the viewport rectangle, flipping y because
			// screen y grows downward; for example, a width of 800 gives sx = 400, so x = -1 lands
			// on area.X and x = 1 on area.X + 800.
			var screen = new Matrix3D(sx, 0, 0, 0, 0, -sy, 0, 0, 0, 0, 1, 0, area.X + sx, area.Y + sy, 0, 1);
			valid = true;
			return view * projection.Value * screen;
		}

		private static Viewport3DVisual FindViewport(DependencyObject visual)
		{
			while (visual != null && !(visual is Viewport3DVisual))
			{
				visual = VisualTreeHelper.GetParent(visual);
			}
			return visual as Viewport3DVisual;
		}

		private static Matrix3D ViewMatrix(ProjectionCamera camera)
		{
			var back = -camera.LookDirection;
			back.Normalize();
			// Up × back gives right; up is then rebuilt from back and right so the three axes are
			// perpendicular.
			var right = Vector3D.CrossProduct(camera.UpDirection, back);
			right.Normalize();
			var up = Vector3D.CrossProduct(back, right);
			var position = (Vector3D)camera.Position;
			return new Matrix3D(
				right.X, up.X, back.X, 0,
				right.Y, up.Y, back.Y, 0,
				right.Z, up.Z, back.Z, 0,
				-Vector3D.DotProduct(right, position), -Vector3D.DotProduct(up, position), -Vector3D.DotProduct(back, position), 1);
		}

		private static Matrix3D? ProjectionMatrix(ProjectionCamera camera, double aspect)
		{
			double near = camera.NearPlaneDistance, far = camera.FarPlaneDistance;
			// With an infinite far plane, far/(near - far) tends to -1 and near*far/(near - far)
			// tends to -near, so the limits are used.
			double depth = double.IsPositiveInfinity(far) ? -1.0 : far / (near - far);
			double shift = double.IsPositiveInfinity(far) ? -near : near * far / (near - far);
			if (camera is OrthographicCamera orthographic)
			{
				double width = orthographic.Width;
				double farDepth = double.IsPositiveInfinity(far) ? 0.0 : 1.0 / (near - far);
				return new Matrix3D(2.0 / width, 0, 0, 0, 0, 2.0 * aspect / width, 0, 0, 0, 0, farDepth, 0, 0, 0, near * farDepth, 1);
			}
			if (camera is PerspectiveCamera perspective)
			{
				// FieldOfView is horizontal and in degrees; PI*fov/360 is the half angle in
				// radians, so 90° gives xScale = 1, and the y scale grows with the aspect ratio.
				double xScale = 1.0 / Math.Tan(Math.PI * perspective.FieldOfView / 360.0);
				return new Matrix3D(xScale, 0, 0, 0, 0, xScale * aspect, 0, 0, 0, 0, depth, -1, 0, 0, shift, 0);
			}
			// Any other camera type has no projection here, and the transform is then reported
			// invalid.
			return null;
		}
	}
}
