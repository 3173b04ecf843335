/*
 * Shows information and warning boxes through settable delegates. The default delegates give the
 * box the main window as its owner when one exists; otherwise the box has no owner.
 */
using System;
using System.Windows;

namespace IXRARIX.Core.Utility
{
	/// <summary>
	/// Message boxes as delegates (text, caption), over the active window.
	/// </summary>
	public static class MessageBoxLink
	{
		/// <summary>
		/// Settable, so a caller can replace how the text is shown without changing the callers
		/// that use it.
		/// </summary>
		public static Action<string, string> ShowInfo { get; set; } = (text, caption) => Show(text, caption, MessageBoxImage.Information);

		public static Action<string, string> ShowWarning { get; set; } = (text, caption) => Show(text, caption, MessageBoxImage.Warning);

		private static void Show(string text, string caption, MessageBoxImage image)
		{
			// Application.Current is null when no WPF application is running, and MainWindow can
			// also be null. Both cases fall back to a box with no owner.
			var owner = Application.Current?.MainWindow;
			if (owner != null)
				MessageBox.Show(owner, text, caption, MessageBoxButton.OK, image);
			else
				MessageBox.Show(text, caption, MessageBoxButton.OK, image);
		}
	}
}
