// Stand-in for the Stimulsoft Reports.Wpf report viewer control: a main toolbar, a find toolbar
// (shown by OpenFind), a page toolbar and a scrolling view that holds one blank page visual per
// rendered page of the report. The report engine that would draw the pages is not included.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Stimulsoft.Report.Components;

namespace Stimulsoft.Report.Viewer
{
	public class StiWpfViewerControl : UserControl
	{
		private readonly ScrollViewer mScroller;

		public StiWpfViewerControl()
		{
			MainToolBar = new ToolBar();
			FindToolBar = new ToolBar { Visibility = Visibility.Collapsed };
			PageControlToolBar = new ToolBar();
			View = new StackPanel { Background = Brushes.Gray };
			mScroller = new ScrollViewer { Content = View, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(MainToolBar, Dock.Top);
			DockPanel.SetDock(FindToolBar, Dock.Top);
			DockPanel.SetDock(PageControlToolBar, Dock.Bottom);
			panel.Children.Add(MainToolBar);
			panel.Children.Add(FindToolBar);
			panel.Children.Add(PageControlToolBar);
			panel.Children.Add(mScroller);
			Content = panel;
		}

		public ToolBar MainToolBar { get; }

		public ToolBar FindToolBar { get; }

		public ToolBar PageControlToolBar { get; }

		public StackPanel View { get; }

		public Visibility FindToolBarVisibility
		{
			get { return FindToolBar.Visibility; }
			set { FindToolBar.Visibility = value; }
		}

		public ScrollBarVisibility HorScrollBarVisibility
		{
			get { return mScroller.ComputedHorizontalScrollBarVisibility == Visibility.Visible ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden; }
		}

		/// <summary>
		/// Setting the report shows a page visual for each of its rendered pages.
		/// </summary>
		public StiReport Report
		{
			set
			{
				View.Children.Clear();
				if (value != null)
				{
					foreach (StiPage page in value.RenderedPages)
					{
						View.Children.Add(new StiPageVisual(page));
					}
				}
			}
		}

		public void OpenFind()
		{
			FindToolBarVisibility = Visibility.Visible;
		}
	}

	/// <summary>
	/// A blank sheet the size of a page (report units are hundredths of an inch, 0.96 pixel each).
	/// </summary>
	public class StiPageVisual : FrameworkElement
	{
		internal StiPageVisual(StiPage page)
		{
			Width = page.PageWidth * 0.96;
			Height = page.PageHeight * 0.96;
			Margin = new Thickness(10.0);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Black, 1.0), new Rect(RenderSize));
		}
	}
}
