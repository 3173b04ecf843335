// Stand-in for the Ab3d.PowerToys 3D toolkit: the mouse camera controller. Dragging over the events
// source element with exactly the MoveCameraConditions held pans the target camera with the mouse;
// with exactly the RotateCameraConditions it turns the camera (half a degree per pixel). The wheel and
// touch settings are unread: the program turns wheel zoom off and zooms itself.
using System;
using System.Windows;
using System.Windows.Input;
using Ab3d.Cameras;

namespace Ab3d.Controls
{
	public class MouseCameraController : FrameworkElement
	{
		[Flags]
		public enum MouseAndKeyboardConditions
		{
			RightMouseButtonPressed = 1,
			ControlKey = 2,
			AltKey = 4
		}

		public static readonly DependencyProperty TargetCameraProperty = DependencyProperty.Register(
			nameof(TargetCamera), typeof(TargetPositionCamera), typeof(MouseCameraController));

		public static readonly DependencyProperty EventsSourceElementProperty = DependencyProperty.Register(
			nameof(EventsSourceElement), typeof(UIElement), typeof(MouseCameraController),
			new PropertyMetadata(null, (d, e) => ((MouseCameraController)d).OnEventsSourceChanged((UIElement)e.OldValue, (UIElement)e.NewValue)));

		private Point? mLastPosition;

		public TargetPositionCamera TargetCamera
		{
			get { return (TargetPositionCamera)GetValue(TargetCameraProperty); }
			set { SetValue(TargetCameraProperty, value); }
		}

		public UIElement EventsSourceElement
		{
			get { return (UIElement)GetValue(EventsSourceElementProperty); }
			set { SetValue(EventsSourceElementProperty, value); }
		}

		/// <summary>
		/// 0 (none) never matches.
		/// </summary>
		public MouseAndKeyboardConditions MoveCameraConditions { get; set; }

		public MouseAndKeyboardConditions RotateCameraConditions { get; set; }

		/// <summary>
		/// Degrees the events source is turned on screen; past 90 the drag directions reverse.
		/// </summary>
		public double EventsSourceElementRotationChange { get; set; }

		public bool IsMouseWheelZoomEnabled { get; set; }

		public bool IsRotateCursorShownOnMouseOver { get; set; }

		public bool IsTouchMoveEnabled { get; set; }

		public bool IsTouchRotateEnabled { get; set; }

		public bool IsTouchZoomEnabled { get; set; }

		private void OnEventsSourceChanged(UIElement oldSource, UIElement newSource)
		{
			if (oldSource != null)
			{
				oldSource.RemoveHandler(MouseMoveEvent, new MouseEventHandler(OnSourceMouseMove));
			}
			if (newSource != null)
			{
				newSource.AddHandler(MouseMoveEvent, new MouseEventHandler(OnSourceMouseMove), true);
			}
		}

		private void OnSourceMouseMove(object sender, MouseEventArgs e)
		{
			TargetPositionCamera camera = TargetCamera;
			MouseAndKeyboardConditions held = Held(e);
			bool move = held != 0 && held == MoveCameraConditions;
			bool rotate = held != 0 && held == RotateCameraConditions;
			Point position = e.GetPosition(EventsSourceElement);
			if (camera == null || !(move || rotate))
			{
				mLastPosition = null;
				return;
			}
			if (mLastPosition.HasValue)
			{
				Vector drag = position - mLastPosition.Value;
				if (Math.Cos(EventsSourceElementRotationChange * Math.PI / 180.0) < 0.0)
				{
					drag = -drag;
				}
				if (rotate)
				{
					camera.Heading -= drag.X * 0.5;
					camera.Attitude -= drag.Y * 0.5;
				}
				else if (camera.TargetViewport3D != null && camera.TargetViewport3D.ActualWidth > 0.0)
				{
					double scale = camera.CameraWidth / camera.TargetViewport3D.ActualWidth;
					camera.MoveLeft(drag.X * scale);
					camera.MoveUp(drag.Y * scale);
				}
			}
			mLastPosition = position;
		}

		private static MouseAndKeyboardConditions Held(MouseEventArgs e)
		{
			MouseAndKeyboardConditions held = 0;
			if (e.RightButton == MouseButtonState.Pressed)
			{
				held |= MouseAndKeyboardConditions.RightMouseButtonPressed;
			}
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
			{
				held |= MouseAndKeyboardConditions.ControlKey;
			}
			if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
			{
				held |= MouseAndKeyboardConditions.AltKey;
			}
			return held;
		}
	}
}
