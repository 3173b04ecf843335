using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.Preferences;
using IXRARIX.ShapeBuilder.Controls;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Dialogs;
using IXRARIX.UI.Utilities;

namespace IXRARIX.ShapeBuilder
{
	/// <summary>
	/// The program window: ribbon, the startup screen while no project is open, the project pages while one is.
	/// It is the controller's user interface and binds every UICommand to the controller.
	/// </summary>
	public partial class MainWindow : Window, IMessageBroadcaster<Change>
	{
		private TabbedWindowFrame mFrame;
		private readonly ScriptUI mScriptUI;
		private bool mExiting;

		public MainWindow()
		{
			AppWindow = this;
			InitializeComponent();
			mScriptUI = new ScriptUI(this);
			mRibbon.SetChangeDelegate(() => SB.Controller.UnitsChange());
			BindCommands();
			SB.Controller.SetUI(this);
			// A project opened at start-up (command line, crash recovery) left its view layout with the
			// start-up UI.
			var layout = (Application.Current as App)?.UIStream;
			if (layout != null && SB.Controller.IsProjectOpen)
				ReadUI(layout);
			OnChange(new Change(ChangeType.Project));
		}

		#region Statics

		public static MainWindow AppWindow { get; private set; }

		/// <summary>
		/// The window dialogs belong to.
		/// </summary>
		public static Window UIParent => (Window)AppWindow ?? Application.Current?.MainWindow;

		public static void Message(string message)
		{
			MessageBox.Show(UIParent, message, Controller<ShapeProject, Change>.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		#endregion

		/// <summary>
		/// The project pages; null while no project is open.
		/// </summary>
		public TabbedWindowFrame TabbedWindowFrame => mFrame;

		#region Changes

		private void OnChange(Change change)
		{
			bool open = SB.Controller.IsProjectOpen;
			if (open)
				EnsureFrame();
			mStartupScreen.Visibility = open ? Visibility.Collapsed : Visibility.Visible;
			if (mFrame != null)
				mFrame.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
			if (!open)
				mStartupScreen.UpdateRecentFileList();
			Title = open ? SB.Controller.SmartProjectTitle + " - " + Controller<ShapeProject, Change>.ProductName : Controller<ShapeProject, Change>.ProductName;
			mRibbon.OnChange(change);
			mFrame?.OnChange(change);
			mScriptUI.OnChange(change);
			CommandManager.InvalidateRequerySuggested();
		}

		public void BroadcastChangeMessage(Change change)
		{
			if (Dispatcher.CheckAccess())
				OnChange(change);
			else
				Dispatcher.BeginInvoke(new Action(() => OnChange(change)));
		}

		public void BroadcastFailure(string message)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				mScriptUI.OnError();
				MessageBox.Show(this, message, Controller<ShapeProject, Change>.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
			}));
		}

		public void BroadcastBusy(bool expectLong)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				Mouse.OverrideCursor = Cursors.Wait;
				mStatusText.Text = expectLong ? "Working, this may take a while..." : "Working...";
			}));
		}

		public void BroadcastReady()
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				Mouse.OverrideCursor = null;
				mStatusText.Text = string.Empty;
			}));
		}

		public void BroadcastMessage(string format, params object[] args)
		{
			string text = args == null || args.Length == 0 ? format : string.Format(format, args);
			Dispatcher.Invoke(() => Message(text));
		}

		public bool AskQuestion(string format, params object[] args)
		{
			string text = args == null || args.Length == 0 ? format : string.Format(format, args);
			return Dispatcher.Invoke(() => MessageBox.Show(this, text, Controller<ShapeProject, Change>.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
		}

		/// <summary>
		/// Index of the option the user picked, null when cancelled.
		/// </summary>
		public int? AskMultipleChoice(string question, string[] options)
		{
			return Dispatcher.Invoke(() =>
			{
				var list = new ListBox { ItemsSource = options, SelectedIndex = 0, Margin = new Thickness(8) };
				var ok = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
				var panel = new DockPanel();
				var text = new TextBlock { Text = question, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
				DockPanel.SetDock(text, Dock.Top);
				DockPanel.SetDock(ok, Dock.Bottom);
				panel.Children.Add(text);
				panel.Children.Add(ok);
				panel.Children.Add(list);
				var window = new Window { Title = Controller<ShapeProject, Change>.ProductName, Content = panel, Width = 360, Height = 320, Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
				ok.Click += (s, e) => window.DialogResult = true;
				return window.ShowDialog() == true && list.SelectedIndex >= 0 ? list.SelectedIndex : (int?)null;
			});
		}

		public bool IsControlKeyDown => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

		public bool IsShiftKeyDown => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

		public bool IsVisibleForDelete(BaseData dataItem) => dataItem.IsGraphicsVisible;

		/// <summary>
		/// Reads the view layout saved with a project: the camera and the display filter.
		/// </summary>
		public void ReadUI(BinaryReader stream)
		{
			SBFilter.Filter.Read(stream);
			EnsureFrame().Viewport.Read(stream);
		}

		public void WriteUI(BinaryWriter stream)
		{
			SBFilter.Filter.Write(stream);
			EnsureFrame().Viewport.Write(stream);
		}

		/// <summary>
		/// The project pages, made (hidden) on first need; the next project change shows them.
		/// </summary>
		private TabbedWindowFrame EnsureFrame()
		{
			if (mFrame == null)
			{
				mFrame = new TabbedWindowFrame { Visibility = Visibility.Collapsed };
				Grid.SetRow(mFrame, 1);
				mMainGrid.Children.Add(mFrame);
			}
			return mFrame;
		}

		public void ShowPreferencesUI(UserPreferences prefs, UserPreferences settings)
		{
			if (PreferencesDialog.Show("Preferences", prefs, settings))
				OnChange(new Change(ChangeType.Window));
		}

		/// <summary>
		/// Shows where the mouse is in the drawing.
		/// </summary>
		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			var view = mFrame?.ActiveGraphicView;
			mLocationText.Text = view != null && view.IsMouseOver && SB.Controller.IsProjectOpen ? view.MouseLocationText(e) : string.Empty;
		}

		#endregion
		#region Closing

		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (mExiting)
				return;
			if (!SB.Controller.Exit())
			{
				e.Cancel = true;
				return;
			}
			mExiting = true;
			mFrame?.Close();
			Application.Current.Shutdown();
		}

		#endregion
		#region Printing

		/// <summary>
		/// Prints the drawing of a page, or shows it first in a preview.
		/// </summary>
		public void SwitchToPrintPreview(Graphics.BaseView view, bool justPrint)
		{
			var image = view.GetImage();
			if (justPrint)
				PrintPreview.Print(image, true, SB.Controller.SmartProjectTitle);
			else
				PrintPreview.ShowPreview(image, true);
		}

		#endregion
	}
}
