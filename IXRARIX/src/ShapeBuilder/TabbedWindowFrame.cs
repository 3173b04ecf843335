/*
 * Builds the three pages of an open project and keeps the sketch and result drawings on one shared
 * graphics viewport. Only the drawing whose page is selected holds the viewport. OnTabChanged
 * releases both views and lets the shown one adopt it, or neither on the report page, then
 * switches the viewport's mode and layers. OnChange forwards project changes to every page.
 * PlotImage renders a sketch or result picture by switching the viewport's mode and the filter's
 * result type, then puts both back for the page on screen. GraphicController maps 3D world points
 * onto the viewport's text canvas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using IXRARIX.ShapeBuilder.Controls;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Graphics;
using IXRARIX.ShapeBuilder.Inspectors;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Inspector;

namespace IXRARIX.ShapeBuilder
{
	/// <summary>
	/// The pages of an open project: the sketch (shape trees, drawing, selection inspector), the results (result
	/// buttons, drawing) and the report (table lists, report). The two drawings share one graphics viewport.
	/// </summary>
	public class TabbedWindowFrame : UserControl
	{
		private readonly TabControl mTabs = new TabControl();
		private readonly TabItem mSketchTab;
		private readonly TabItem mResultTab;
		private readonly TabItem mReportTab;
		/// <summary>
		/// Only one of the two drawing views holds this viewport at a time, through AdoptView and
		/// ReleaseView.
		/// </summary>
		private readonly GraphicsViewport mViewport = new GraphicsViewport();
		private readonly ModelView mModelView = new ModelView();
		private readonly ResultView mResultView = new ResultView();
		private readonly Create mCreate = new Create();
		private readonly SelectionInspector mSelectionInspector = new SelectionInspector();
		private readonly InspectorControl mFilterInspector = new InspectorControl();
		private readonly ReportTablesInspector mReportTables = new ReportTablesInspector();
		private readonly ReportFilterInspector mReportFilter = new ReportFilterInspector();
		/// <summary>
		/// One button per ResultDisplay value, filled by the constructor and refreshed by OnChange.
		/// </summary>
		private readonly List<ResultButton> mResultButtons = new List<ResultButton>();
		public readonly ReportView mReportView = new ReportView();

		public TabbedWindowFrame()
		{
			mModelView.SetView(mViewport);
			mResultView.SetView(mViewport);
			// A display setting changed (a result button, the filter inspector): every page redraws.
			SBFilter.Filter.SetChangeDelegate(change => MainWindow.AppWindow?.BroadcastChangeMessage(change));
			mFilterInspector.Inspector = new SingleInspector(SBFilter.Filter);
			// Each drawing gets its own menu object, which OnViewContextMenuOpening fills each
			// time it opens.
			foreach (var view in new BaseView[] { mModelView, mResultView })
			{
				view.ContextMenu = new ContextMenu();
				view.ContextMenuOpening += OnViewContextMenuOpening;
			}

			// Upper half holds the create panel and lower half the scrolling filter inspector, in
			// equal star rows.
			var sketchLeft = new Grid();
			sketchLeft.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			sketchLeft.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			var filterScroll = new ScrollViewer { Content = mFilterInspector, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
			Grid.SetRow(filterScroll, 1);
			sketchLeft.Children.Add(mCreate);
			sketchLeft.Children.Add(filterScroll);
			mSketchTab = new TabItem { Header = "Sketch", Content = ThreeColumns(sketchLeft, mModelView, new ScrollViewer { Content = mSelectionInspector, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }) };

			var buttons = new StackPanel { Margin = new Thickness(4) };
			// The buttons follow the enum's declared order, so a new ResultDisplay value adds a
			// button with no other change.
			foreach (var result in System.Enum.GetValues(typeof(ResultDisplay)).Cast<ResultDisplay>())
			{
				var button = new ResultButton(result);
				mResultButtons.Add(button);
				buttons.Children.Add(button);
			}
			mResultTab = new TabItem { Header = "Results", Content = ThreeColumns(new ScrollViewer { Content = buttons, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }, mResultView, null) };

			var reportLeft = new DockPanel();
			DockPanel.SetDock(mReportFilter, Dock.Bottom);
			reportLeft.Children.Add(mReportFilter);
			reportLeft.Children.Add(mReportTables);
			mReportTab = new TabItem { Header = "Report", Content = ThreeColumns(reportLeft, mReportView, null) };

			mTabs.Items.Add(mSketchTab);
			mTabs.Items.Add(mResultTab);
			mTabs.Items.Add(mReportTab);
			mTabs.SelectionChanged += OnTabChanged;
			Content = mTabs;
			// ActiveTab counts an unselected or sketch tab as the sketch page, so the model view
			// takes the viewport first; OnTabChanged moves it on later switches.
			mModelView.AdoptView();
		}

		/// <summary>
		/// The view's menu is built afresh for where and what is selected; an empty one stays shut.
		/// </summary>
		private static void OnViewContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var view = (BaseView)sender;
			// The items are built into a list when the menu opens; marking the event handled when
			// the list is empty keeps the empty menu from showing.
			view.ContextMenu.ItemsSource = view.GetContextMenu.ToList();
			e.Handled = !view.ContextMenu.HasItems;
		}

		/// <summary>
		/// Columns are left (260), splitter, center (star), splitter, right (300). The left element
		/// stays in the default column 0. With no right element, as on the result and report pages,
		/// the last column has width 0 and the second splitter is left out.
		/// </summary>
		private static Grid ThreeColumns(UIElement left, UIElement center, UIElement right)
		{
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(260) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = right != null ? new GridLength(300) : new GridLength(0) });
			grid.Children.Add(left);
			var splitter = new GridSplitter { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch };
			Grid.SetColumn(splitter, 1);
			grid.Children.Add(splitter);
			Grid.SetColumn(center, 2);
			grid.Children.Add(center);
			if (right != null)
			{
				var splitter2 = new GridSplitter { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch };
				Grid.SetColumn(splitter2, 3);
				grid.Children.Add(splitter2);
				Grid.SetColumn(right, 4);
				grid.Children.Add(right);
			}
			return grid;
		}

		public ActiveTab ActiveTab => mTabs.SelectedItem == mResultTab ? ActiveTab.ResultView : mTabs.SelectedItem == mReportTab ? ActiveTab.ReportView : ActiveTab.SketchView;

		/// <summary>
		/// The drawing page shown; null on the report page.
		/// </summary>
		public BaseView ActiveGraphicView => ActiveTab == ActiveTab.SketchView ? mModelView : ActiveTab == ActiveTab.ResultView ? mResultView : null;

		public ModelView ModelView => mModelView;

		public GraphicsViewport Viewport => mViewport;

		/// <summary>
		/// Each read returns a new wrapper around the same viewport.
		/// </summary>
		public GraphicController GraphicController => new GraphicController(mViewport);

		public void ShowTab(ActiveTab tab)
		{
			mTabs.SelectedItem = tab == ActiveTab.ResultView ? mResultTab : tab == ActiveTab.ReportView ? mReportTab : mSketchTab;
		}

		private void OnTabChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles up from selectors inside the pages, such as lists; only the
			// tab control's own change switches pages.
			if (e.Source != mTabs)
				return;
			// Both views release the viewport before one adopts it, so on the report page neither
			// holds it and the mode stays ReportView.
			mModelView.ReleaseView();
			mResultView.ReleaseView();
			var mode = GraphicMode.ReportView;
			if (ActiveTab == ActiveTab.SketchView)
			{
				mModelView.AdoptView();
				mode = GraphicMode.Model;
			}
			else if (ActiveTab == ActiveTab.ResultView)
			{
				mResultView.AdoptView();
				mode = GraphicMode.Results;
			}
			mViewport.UpdateGraphicViewType(mode);
			// Layers, the redraw and the report view are only updated while a project is open; the
			// viewport's view type is switched either way.
			if (Management.SB.Controller.IsProjectOpen)
			{
				mViewport.UpdateLayers(mode);
				mViewport.OnChange(new Change(ChangeType.Window));
				mReportView.OnChange(ChangeType.Window, ActiveTab == ActiveTab.ReportView);
			}
		}

		/// <summary>
		/// A picture of the drawing: the sketch (result null) or a result plot, whatever page is shown.
		/// </summary>
		public BitmapSource PlotImage(ResultDisplay? result)
		{
			// The displayed result type is kept here and restored after rendering; a null result
			// leaves the filter untouched and draws the sketch.
			var shownResult = SBFilter.Filter.ResultType;
			var mode = result == null ? GraphicMode.Model : GraphicMode.Results;
			if (result != null)
				SBFilter.Filter.ResultType = result.Value;
			// A viewport that has never been laid out, such as when only the report page has been
			// shown, is measured and arranged at 800 by 600 so the bitmap has a size.
			if (mViewport.ActualWidth <= 0 || mViewport.ActualHeight <= 0)
			{
				mViewport.Measure(new Size(800, 600));
				mViewport.Arrange(new Rect(0, 0, 800, 600));
			}
			mViewport.UpdateGraphicViewType(mode);
			mViewport.UpdateLayers(mode);
			mViewport.LoadAllVisuals();
			mViewport.ZoomToVisibleExtents();
			mViewport.UpdateLayout();
			// At 96 dpi the bitmap's pixels match the viewport's device-independent size. Max(1,
			// ...) keeps a zero size from reaching the bitmap constructor.
			var bitmap = new RenderTargetBitmap(System.Math.Max(1, (int)mViewport.ActualWidth), System.Math.Max(1, (int)mViewport.ActualHeight), 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(mViewport);
			bitmap.Freeze();
			SBFilter.Filter.ResultType = shownResult;
			// The shown page's mode is worked out again here, so the viewport returns to whatever
			// page is on screen, not to the mode used for the picture.
			var shownMode = ActiveTab == ActiveTab.ResultView ? GraphicMode.Results : ActiveTab == ActiveTab.SketchView ? GraphicMode.Model : GraphicMode.ReportView;
			mViewport.UpdateGraphicViewType(shownMode);
			mViewport.UpdateLayers(shownMode);
			mViewport.LoadAllVisuals();
			return bitmap;
		}

		public void ZoomWindowToAll()
		{
			mViewport.ZoomToVisibleExtents();
		}

		/// <summary>
		/// Passes a project change to every page.
		/// </summary>
		public void OnChange(Change change)
		{
			mCreate.OnChange(change);
			// The create panel gets every change, including closing the project; the other pages
			// only get changes while a project is open.
			if (!Management.SB.Controller.IsProjectOpen)
				return;
			mSelectionInspector.OnChange(change.Type);
			mFilterInspector.Inspector.Refresh();
			mModelView.OnChange(change);
			mResultView.OnChange(change);
			// While the report page is shown the viewport is not redrawn; OnTabChanged sends it a
			// Window change when a drawing page is selected again.
			if (ActiveTab != ActiveTab.ReportView)
				mViewport.OnChange(change);
			foreach (var button in mResultButtons)
				button.OnChange();
			mReportTables.OnChange(change.Type);
			mReportFilter.OnChange(change.Type);
			mReportView.OnChange(change.Type, ActiveTab == ActiveTab.ReportView);
		}

		public void Close()
		{
			mViewport.Close();
		}
	}

	/// <summary>
	/// Maps world points of the graphics viewport to points of its text canvas.
	/// </summary>
	public class GraphicController
	{
		private readonly GraphicsViewport mViewport;

		public GraphicController(GraphicsViewport viewport)
		{
			mViewport = viewport;
		}

		public Point GetTextCanvasPoint(Point3D pt)
		{
			var viewport = mViewport.MainViewport;
			// A point of NaN, NaN means the viewport has no camera or no size yet, so callers must
			// check for it before placing text.
			if (viewport.Camera == null || viewport.ActualWidth <= 0 || viewport.ActualHeight <= 0)
				return new Point(double.NaN, double.NaN);
			// The point is projected into 2D viewport coordinates, then moved into the text
			// canvas's coordinate space.
			var p = GraphicsMath.WorldToViewport(viewport.Camera, new Size(viewport.ActualWidth, viewport.ActualHeight)).Transform(pt);
			return viewport.TranslatePoint(new Point(p.X, p.Y), mViewport.TextDrawingCanvas);
		}
	}
}
