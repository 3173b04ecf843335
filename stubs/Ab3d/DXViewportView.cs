// Stand-in for the Ab3d.DXEngine DirectX renderer: the view that would draw its Viewport3D content
// with DirectX. The stand-in has no DirectX scene (DXScene is always null): WPF draws the Viewport3D
// it holds, so Update has nothing to do.
using System;
using System.Windows.Controls;

namespace Ab3d.DirectX
{
	/// <summary>
	/// A DirectX scene; the stand-in view never has one.
	/// </summary>
	public class DXScene
	{
		private DXScene()
		{
		}

		public DXCamera Camera { get; }
	}

	public class DXCamera
	{
		private DXCamera()
		{
		}

		public void Update(bool forceUpdate)
		{
		}
	}
}

namespace Ab3d.DirectX.Controls
{
	public class DXViewportView : ContentControl, IDisposable
	{
		public Ab3d.DirectX.DXScene DXScene
		{
			get { return null; }
		}

		public bool IsAutomaticallyUpdatingDXScene { get; set; }

		public event EventHandler SceneRendered
		{
			add
			{
			}
			remove
			{
			}
		}

		public void Update()
		{
		}

		/// <summary>
		/// The stand-in holds no DirectX resources.
		/// </summary>
		public void Dispose()
		{
		}
	}
}

namespace Ab3d.DirectX.Materials
{
	public static class WpfMaterial
	{
		/// <summary>
		/// Unread: the stand-in makes no textures from gradient brushes.
		/// </summary>
		public static int DefaultGradientBrushTextureSize { get; set; }
	}
}
