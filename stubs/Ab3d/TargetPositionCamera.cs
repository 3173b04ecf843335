// Stand-in for the Ab3d.PowerToys 3D toolkit: the target-position camera. It drives an
// OrthographicCamera on its target Viewport3D (WPF draws the scene itself): the view centre is
// TargetPosition + Offset, the view turns by Heading (about the world Y axis), then Attitude (about
// the view's right axis), then Bank (about the look direction), starting from looking down -Z with +Y
// up, and CameraWidth is the width of the view in world units. It also gives the world-to-viewport
// matrix and the point under the mouse on a plane.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Ab3d.Common.Cameras;

namespace Ab3d.Cameras
{
	public class TargetPositionCamera : FrameworkElement
	{
		public static readonly DependencyProperty TargetViewport3DProperty = DependencyProperty.Register(
			nameof(TargetViewport3D), typeof(Viewport3D), typeof(TargetPositionCamera),
			new PropertyMetadata(null, (d, e) => ((TargetPositionCamera)d).Apply()));

		private readonly OrthographicCamera mCamera = new OrthographicCamera();
		private Point3D mTargetPosition;
		private Vector3D mOffset;
		private double mHeading;
		private double mAttitude;
		private double mBank;
		private double mCameraWidth = 100.0;
		private double mNearPlaneDistance = -10000.0;
		private double mFarPlaneDistance = 10000.0;

		public TargetPositionCamera()
		{
			Loaded += (sender, e) => Apply();
		}

		public Viewport3D TargetViewport3D
		{
			get { return (Viewport3D)GetValue(TargetViewport3DProperty); }
			set { SetValue(TargetViewport3DProperty, value); }
		}

		public CameraType CameraType { get; set; }

		public ShowCameraLightType ShowCameraLight { get; set; }

		/// <summary>
		/// The WPF camera this camera drives; it is the target viewport's camera.
		/// </summary>
		public ProjectionCamera CurrentCamera
		{
			get { return mCamera; }
		}

		public Point3D TargetPosition
		{
			get { return mTargetPosition; }
			set { mTargetPosition = value; Apply(); }
		}

		/// <summary>
		/// Moves the view centre away from the target in world units; rotation stays about the
		/// target direction.
		/// </summary>
		public Vector3D Offset
		{
			get { return mOffset; }
			set { mOffset = value; Apply(); }
		}

		/// <summary>
		/// Degrees.
		/// </summary>
		public double Heading
		{
			get { return mHeading; }
			set { mHeading = value; Apply(); }
		}

		public double Attitude
		{
			get { return mAttitude; }
			set { mAttitude = value; Apply(); }
		}

		public double Bank
		{
			get { return mBank; }
			set { mBank = value; Apply(); }
		}

		public double CameraWidth
		{
			get { return mCameraWidth; }
			set { mCameraWidth = value; Apply(); }
		}

		/// <summary>
		/// Measured from the view centre along the look direction; the camera sits at the view
		/// centre, so the default planes reach both ways.
		/// </summary>
		public double NearPlaneDistance
		{
			get { return mNearPlaneDistance; }
			set { mNearPlaneDistance = value; Apply(); }
		}

		public double FarPlaneDistance
		{
			get { return mFarPlaneDistance; }
			set { mFarPlaneDistance = value; Apply(); }
		}

		public void MoveRight(double distance)
		{
			Offset += Right * distance;
		}

		public void MoveLeft(double distance)
		{
			MoveRight(-distance);
		}

		public void MoveUp(double distance)
		{
			Offset += Up * distance;
		}

		public void MoveDown(double distance)
		{
			MoveUp(-distance);
		}

		public Point3D GetCameraPosition()
		{
			return mTargetPosition + mOffset;
		}

		/// <summary>
		/// Maps world points to viewport pixels (X right, Y down from the top left); Z is the depth
		/// along the look direction from the view centre. False when there is no viewport with a
		/// size.
		/// </summary>
		public bool GetWorldToViewportMatrix(ref Matrix3D matrix, bool forceMatrixRefresh)
		{
			Viewport3D viewport = TargetViewport3D;
			if (viewport == null || viewport.ActualWidth <= 0.0 || viewport.ActualHeight <= 0.0 || mCameraWidth <= 0.0)
			{
				return false;
			}
			double scale = viewport.ActualWidth / mCameraWidth;
			Vector3D right = Right * scale;
			Vector3D up = Up * -scale;
			Vector3D look = Look;
			Vector3D center = (Vector3D)GetCameraPosition();
			matrix = new Matrix3D(
				right.X, up.X, look.X, 0.0,
				right.Y, up.Y, look.Y, 0.0,
				right.Z, up.Z, look.Z, 0.0,
				viewport.ActualWidth / 2.0 - Vector3D.DotProduct(center, right),
				viewport.ActualHeight / 2.0 - Vector3D.DotProduct(center, up),
				-Vector3D.DotProduct(center, look), 1.0);
			return true;
		}

		/// <summary>
		/// Where the view ray through the viewport point meets the plane through planePoint with
		/// the given normal; false when the ray runs along the plane or there is no viewport.
		/// </summary>
		public bool GetMousePositionOnPlane(Point mousePosition, Point3D planePoint, Vector3D planeNormal, out Point3D intersection)
		{
			intersection = new Point3D();
			Matrix3D matrix = new Matrix3D();
			if (!GetWorldToViewportMatrix(ref matrix, true) || !matrix.HasInverse)
			{
				return false;
			}
			matrix.Invert();
			Point3D origin = matrix.Transform(new Point3D(mousePosition.X, mousePosition.Y, 0.0));
			Vector3D look = Look;
			double along = Vector3D.DotProduct(look, planeNormal);
			if (Math.Abs(along) < 1e-12)
			{
				return false;
			}
			intersection = origin + look * (Vector3D.DotProduct(planePoint - origin, planeNormal) / along);
			return true;
		}

		private Vector3D Look
		{
			get { return Turned(new Vector3D(0.0, 0.0, -1.0)); }
		}

		private Vector3D Up
		{
			get { return Turned(new Vector3D(0.0, 1.0, 0.0)); }
		}

		private Vector3D Right
		{
			get { return Vector3D.CrossProduct(Look, Up); }
		}

		private Vector3D Turned(Vector3D vector)
		{
			Matrix3D turn = Matrix3D.Identity;
			turn.Rotate(new Quaternion(new Vector3D(0.0, 0.0, -1.0), mBank));
			turn.Rotate(new Quaternion(new Vector3D(1.0, 0.0, 0.0), mAttitude));
			turn.Rotate(new Quaternion(new Vector3D(0.0, 1.0, 0.0), mHeading));
			return turn.Transform(vector);
		}

		/// <summary>
		/// Only values that differ are set, so the WPF camera raises Changed once per real change.
		/// </summary>
		private void Apply()
		{
			Viewport3D viewport = TargetViewport3D;
			if (viewport != null && viewport.Camera != mCamera)
			{
				viewport.Camera = mCamera;
			}
			SetIfChanged(ProjectionCamera.PositionProperty, GetCameraPosition());
			SetIfChanged(ProjectionCamera.LookDirectionProperty, Look);
			SetIfChanged(ProjectionCamera.UpDirectionProperty, Up);
			SetIfChanged(OrthographicCamera.WidthProperty, mCameraWidth);
			SetIfChanged(ProjectionCamera.NearPlaneDistanceProperty, mNearPlaneDistance);
			SetIfChanged(ProjectionCamera.FarPlaneDistanceProperty, mFarPlaneDistance);
		}

		private void SetIfChanged(DependencyProperty property, object value)
		{
			if (!Equals(mCamera.GetValue(property), value))
			{
				mCamera.SetValue(property, value);
			}
		}
	}
}

namespace Ab3d.Common.Cameras
{
	public enum CameraType
	{
		OrthographicCamera
	}

	/// <summary>
	/// Whether the camera adds a light shining along its look direction; the stand-in adds none
	/// (the program lights its own scene).
	/// </summary>
	public enum ShowCameraLightType
	{
		Auto
	}
}
