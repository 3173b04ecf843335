/*
 * Lets the user build the active text report from two panes: a tree of available tables, grouped
 * into loads, simple results, advanced results and graphics, and a list of the tables already in
 * the report. Tables go into the report by double-click or by dragging out of the tree. They leave
 * it by Delete, a row's Remove button, the Remove All context item, or a drop onto the tree. Each
 * edit goes through SB.Controller. ResetLists rebuilds both panes from the report and is called
 * from OnChange and from the filter inspector. Drag state is held in mLastMouseDown,
 * mSelectedAvailableItem and mDraggedItem.
 */
using IXRARIX.Data;
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Data.Reporting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.ObjectModel;

namespace IXRARIX.ShapeBuilder.Controls
{
	public partial class ReportListControl : UserControl
	{
		#region Fields

		/// <summary>
		/// The groups are static, so every instance of this control shares the same tree nodes and
		/// their items.
		/// </summary>
		static UIReportGroup mLoadGroup = new UIReportGroup("Load Tables", TableGroup.Loads);
		/// <summary>
		/// The simple and advanced result groups pass true and so start expanded.
		/// </summary>
		static UIReportGroup mSimpleResultGroup = new UIReportGroup("Simple Result Tables", TableGroup.Results, true);
		static UIReportGroup mAdvancedResultGroup = new UIReportGroup("Advanced Result Tables", TableGroup.Results, true);
		static UIReportGroup mGraphicsGroup = new UIReportGroup("Graphics", TableGroup.Graphic);

		/// <summary>
		/// Set only by OnAvailableTableSelectedItemChanged, and null when the tree selection is not
		/// a table item; double-click and drag start both read it.
		/// </summary>
		UIReportTableItem mSelectedAvailableItem = null;
		/// <summary>
		/// Non-null only between a qualifying mouse move and the next mouse up or buttonless move,
		/// so it marks a drag from the tree in progress.
		/// </summary>
		UIReportTableItem mDraggedItem = null;

		ListViewDragDropManager<DisplayTable> mIncludedDragDropManager;
		/// <summary>
		/// Lazily filled cache for TreeViewScrollViewer.
		/// </summary>
		ScrollViewer m_scrollViewer;
		/// <summary>
		/// Position, relative to this control, of the last left-button press on the tree; mouse
		/// move measures drag distance from it.
		/// </summary>
		Point mLastMouseDown;

		#endregion // Fields

		#region Construction
		public ReportListControl()
		{
			InitializeComponent();
			Loaded += OnWindowLoaded;

			mTreeView.SelectedItemChanged += this.OnAvailableTableSelectedItemChanged;
			mTreeView.MouseDoubleClick += this.OnAvailableTableDoubleClick;

			// initialize drag-and-drop behavior
			mIncludedDragDropManager = new ListViewDragDropManager<DisplayTable>(mIncludedTablesList, false, false);
			// The Drop handler pushes the list's new order to the report after the drag manager
			// reorders it.
			mIncludedTablesList.Drop += this.OnListViewDrop;

			SetTableListInspector();
		}
		private void SetTableListInspector()
		{
			var filter = TableListFilter.Instance;
			// ResetLists is passed as the callback, so the available tree is rebuilt with the
			// filter's new setting when the inspector invokes it.
			mTableListInspector.Inspector = new UI.Inspector.NotifyInspector(filter, () => ResetLists());
			mTableListInspector.NameWidth *= 2.5;
		}
		/// <summary>
		/// Row wrapper for the included-tables list; RemoveReport and the drop handler unwrap Table
		/// to talk to the controller.
		/// </summary>
		class DisplayTable
		{
			public IReportTable Table { get; } 
			public DisplayTable(IReportTable table)
			{
				Table = table;
			}
			public string Title
			{
				get
				{
					// Appends " (Empty)" when no project is open or the table would produce no
					// rows for the active report.
					return Table.Title + (HasRows ? "": " (Empty)");
				}
			}
			private bool HasRows
			{
				get
				{
					var controller = SB.Controller;
					return controller.IsProjectOpen && Table.WouldGenerateRows(controller.ActiveTextReport);
				}
			}
		}

		/// <summary>
		/// Single shared settings object edited in the inspector; ShowAll decides whether empty
		/// tables are listed in the tree and how groups expand.
		/// </summary>
		class TableListFilter : UIObject
		{
			public enum ShowSelection
			{
				All,
				WithData
			}
			private static readonly TableListFilter mInstance = new TableListFilter();
			private ShowSelection mFlag;

			[Browsable(false)]
			public static TableListFilter Instance => mInstance;
			private TableListFilter()
			{
				// Defaults to showing only tables that would produce rows.
				ShowType = ShowSelection.WithData;
			}
			[Browsable(false)]
			public bool ShowAll => ShowType == ShowSelection.All;

			[Browsable(false)]
			public ShowSelection ShowType
			{
				get { return mFlag; }
				set { mFlag = value; }
			}
			static readonly IReadOnlyDictionary<string, Enum> ShowMap = new Dictionary<string, Enum>
			{
				{ "All", ShowSelection.All },
				{ "Tables With Data", ShowSelection.WithData }
			};

			/// <summary>
			/// Gives the inspector display labels for ShowType, e.g. "Tables With Data" maps to
			/// WithData; other properties use the base mapping.
			/// </summary>
			public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
			{
				if (propertyName == nameof(ShowType))
				{
					return ShowMap;
				}
				return base.EnumConverter(propertyName);
			}
		}
		#endregion // Construction

		#region Event Handling
		public void OnChange(ChangeType change)
		{
			// Without an open project and an active report there is nothing to list, so every
			// change kind is ignored.
			if (!SB.Controller.IsProjectOpen)
			{
				return;
			}
			if (SB.Controller.ActiveTextReport == null)
			{
				return;
			}

			switch (change)
			{
				case ChangeType.Project:
				case ChangeType.Window:
				case ChangeType.FlatteningDone:
				case ChangeType.SimpleAnalysisDone:
				case ChangeType.MeshingDone:
				case ChangeType.AdvancedAnalysisDone:
				case ChangeType.NormalStressDone:
				case ChangeType.ShearFlowDone:
				case ChangeType.ReportManipulation:
					{
						// All listed change kinds rebuild both panes in full; any other ChangeType
						// leaves them as they are.
						ResetLists();
						break;
					}
			}
		}

		private void RemoveReport(DisplayTable table)
		{
			// Null-tolerant, so callers may pass the result of an as-cast that failed.
			if (table?.Table != null)
			{
				SB.Controller.ActiveReportRemoveTable(table.Table);
			}
		}

		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Dropping an included row onto the tree removes it from the report.
			mTreeView.Drop += mTreeView_Drop;
			mTreeView.AllowDrop = true;
			this.KeyUp += ReportListControl_KeyUp;
		}

		private void ReportListControl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			//if key pressed is delete, remove selected item
			if (mIncludedTablesList.SelectedItem != null && e.Key == System.Windows.Input.Key.Delete)
			{
				// Delete acts on the included list's selection only, never on the tree.
				var selectedTable = mIncludedTablesList.SelectedItem as DisplayTable;
				RemoveReport(selectedTable);
			}

		}

		private void mTreeView_Drop(object sender, DragEventArgs e)
		{
			if(mIncludedTablesList.SelectedItem != null)
			{
				var selectedTable = mIncludedTablesList.SelectedItem as DisplayTable;
				// Removes whatever is selected in the included list, since a drag started there
				// selects that row first.
				RemoveReport(selectedTable);
			}
			e.Handled = true;
		}

		ScrollViewer TreeViewScrollViewer
		{
			get
			{
				if (m_scrollViewer == null)
				{
					// Reaches the tree's ScrollViewer by going two levels into its visual
					// template; the result is cached once found.
					DependencyObject firstChild = VisualTreeHelper.GetChild(mTreeView, 0);
					if (firstChild != null)
						m_scrollViewer = VisualTreeHelper.GetChild(firstChild, 0) as ScrollViewer;
				}

				return m_scrollViewer;
			}
		}

		//When a user starts dragging an item, initiate drag-and-drop.
		private void OnAvailableTableMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				// Example: a press at (100,50) and a move to (105,62) gives a Y change of 12,
				// which is over the 10 pixel threshold, so a drag starts if X is inside the
				// viewport.
				Point curMouseDown = e.GetPosition(this);

				// Only drag when user moved the mouse outside of the ScrollViewer (Extra Boundry) or when the ScrollViewer is not scrolling because there are not enough items (e.g. when the ListView has a lot of space)
				if ((TreeViewScrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden || curMouseDown.X < TreeViewScrollViewer.ViewportWidth) &&
					(Math.Abs(curMouseDown.X - mLastMouseDown.X) > 10.0 ||
					Math.Abs(curMouseDown.Y - mLastMouseDown.Y) > 10.0)
				   )
				{
					if(mSelectedAvailableItem != null)
					{
						mDraggedItem = mSelectedAvailableItem;
						this.Cursor = mDraggedItem.Cursor;
						// Capturing the mouse makes the tree receive the mouse up even when the
						// button is released over the included list.
						mTreeView.CaptureMouse();
					}
				}
			}
			else
			{
				// Moving with the button up cancels any pending drag.
				mDraggedItem = null;
			}
		} // OnAvailableTableMouseMove

		private void OnAvailableTableMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				mLastMouseDown = e.GetPosition(this);
			}
		}

		private void OnAvailableTableMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (mDraggedItem != null)
			{
				// Undoes the capture and cursor set in OnAvailableTableMouseMove.
				mTreeView.ReleaseMouseCapture();
				this.Cursor = Cursors.Arrow;

				Point curMouseDown = e.GetPosition(this);

				// Treat dragging and mouse up outside of the treeview as double-click action
				if ((mDraggedItem != null && curMouseDown.X > this.ActualWidth && curMouseDown.Y >= 0 && curMouseDown.Y <= this.ActualHeight) || mDraggedItem != null)
				{
                    // The dragged table is appended to the active report; the panes update when
                    // OnChange follows with a report change.
                    var table = mDraggedItem.Table;
                    SB.Controller.ActiveReportAddTable(table);
                }
			} // Report dropped

			mDraggedItem = null;
		} // OnAvailableTableMouseUp

		private void OnAvailableTableDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (mSelectedAvailableItem != null)
			{
                SB.Controller.ActiveReportAddTable(mSelectedAvailableItem.Table);
				// Marks the event handled only when a table item was selected, so double-clicking
				// a group header still reaches the tree.
				e.Handled = true;
			}
		} // OnAvailableTableDoubleClick

		private void OnAvailableTableSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			e.Handled = true;

			mSelectedAvailableItem = null;

			UIReportTableItem treeItem = mTreeView.SelectedItem as UIReportTableItem;
			if (treeItem == null)
				return;

			mSelectedAvailableItem = treeItem;

		} // OnAvailableTableSelectedItemChanged

		private void OnRemoveTable(object sender, RoutedEventArgs e)
		{
			// Check if removal was issued with a button.
			if (sender is System.Windows.Controls.Button)
			{
				// Find the index of the item our Remove button is on
				object itemRemoveButtonIsOn = (sender as FrameworkElement).DataContext;
				// The button's DataContext is its row's DisplayTable; IndexOf gives -1 when it is
				// not in the list, and that case is skipped.
				int IndexOfItemRemoveButtonIsOn = mIncludedTablesList.Items.IndexOf(itemRemoveButtonIsOn);

				if (IndexOfItemRemoveButtonIsOn >= 0)
				{
					//get the item in the ListView
					DisplayTable table = mIncludedTablesList.Items[IndexOfItemRemoveButtonIsOn] as DisplayTable;

					if (table != null)
					{
                        RemoveReport(table);
					}
				}
			}
		} // OnRemoveTable
		// Called when the user has finished dragging out the dragged item.
		private void OnListViewDrop(object sender, DragEventArgs e)
		{
			// A cancelled or rejected drop changes nothing.
			if (e.Effects == DragDropEffects.None)
				return;

			// like most WPF content, the source of the event is actually each individual list item
			if (sender == mIncludedTablesList)
			{
				if (mIncludedDragDropManager.IsDragInProgress)
				{
					var items = mIncludedTablesList.ItemsSource as ObservableCollection<DisplayTable>;
					if (items != null)
					{
                        // The list's current order is sent to the controller as the report's new
                        // table order.
                        SB.Controller.ActiveReportRearrangeTables(items.Select(t => t.Table).ToList());
                    }
				}
			}
		} // OnListViewDrop

		private void OnIncludedTablesContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// A new menu is built on each opening, so its single item is never added twice.
			this.ContextMenu = new ContextMenu();
			var menu = this.ContextMenu;
			menu.Items.Clear();

			var removeAllItem = new MenuItem();
			removeAllItem.Header = "Remove All Tables";
			removeAllItem.Click += OnRemoveAllTables;
			menu.Items.Add(removeAllItem);

			this.ContextMenu.IsOpen = true;
			this.ContextMenu.StaysOpen = true;
		} // OnIncludedTablesContextMenuOpening

		private void OnRemoveAllTables(object sender, RoutedEventArgs e)
		{
			// Rearranging to an empty list clears every table from the report.
			SB.Controller.ActiveReportRearrangeTables(new List<IReportTable>());
		} // OnRemoveAllTables
		#endregion // Event Handling

		#region Report Tables Refreshing

		void ResetLists()
		{
			// The included list is emptied first, so it stays empty if no report is active.
			mIncludedTablesList.ItemsSource = new ObservableCollection<DisplayTable>();
			if (SB.Controller.IsProjectOpen)
			{
                var textRpt = SB.Controller.ActiveTextReport;
                if (textRpt == null)
                {
                    return;
                }

                // have not added report tables yet.
                if (mTreeView.Items.Count == 0)
                {
                    mTreeView.Items.Add(mLoadGroup);
                    mTreeView.Items.Add(mSimpleResultGroup);
                    mTreeView.Items.Add(mAdvancedResultGroup);
                    mTreeView.Items.Add(mGraphicsGroup);
                }

                mLoadGroup.Reset();
                mSimpleResultGroup.Reset();
                mAdvancedResultGroup.Reset();
                mGraphicsGroup.Reset();

                foreach (var table in TableFactory.Instance.Tables)
                {
                    // Each table in the factory is tested once against the report; it is listed
                    // when it has rows or the filter shows all, and the flag greys it out
                    // otherwise.
                    bool addRows = table.WouldGenerateRows(textRpt);
                    if (addRows || TableListFilter.Instance.ShowAll)
                    {

                        switch (table.Group)
                        {
                            case TableGroup.Loads:
                                mLoadGroup.Add(table, addRows);
                                break;
                            case TableGroup.Results:
                                AddResultTable(table, addRows);
                                break;
                            case TableGroup.Graphic:
                                mGraphicsGroup.Add(table, addRows);
                                break;
                        }
                    }
                }
                // Both result groups get the same Results check, so they expand or collapse
                // together.
                mLoadGroup.RestoreExpandedState(ShouldExpand(textRpt, TableGroup.Loads));
                mSimpleResultGroup.RestoreExpandedState(ShouldExpand(textRpt, TableGroup.Results));
                mAdvancedResultGroup.RestoreExpandedState(ShouldExpand(textRpt, TableGroup.Results));
                mGraphicsGroup.RestoreExpandedState(ShouldExpand(textRpt, TableGroup.Graphic));

                // Rows are rebuilt in the report's IncludedTables order.
                mIncludedTablesList.ItemsSource = new ObservableCollection<DisplayTable>(textRpt.IncludedTables.Select(t => new DisplayTable(t)));
            }
		}

        private static void AddResultTable(IReportTable table, bool hasData)
        {
            // A result table whose title is in SimpleResultTables.TableTitles goes to the simple
            // group; other Results tables go to the advanced group.
            if (IsSimple(table))
            {
                mSimpleResultGroup.Add(table, hasData);
            }
            else if (table.Group == TableGroup.Results)
            {
                mAdvancedResultGroup.Add(table, hasData);
            }
        }

        private static bool IsSimple(IReportTable table)
        {
            return SimpleResultTables.TableTitles.Contains(table.Title);
        }

        static bool ShouldExpand(IProgramTextReport tr, TableGroup groupType)
		{
			// Returns true whenever empty tables are hidden; with ShowAll, only groups with at
			// least one table that would produce rows expand.
			return !TableListFilter.Instance.ShowAll || TableFactory.Instance.Tables.Where(t => t.Group == groupType).Any(t => t.WouldGenerateRows(tr));
		}
		private void OnCollapsed(object sender, RoutedEventArgs e)
		{
			// Get the TreeViewItem
			TreeViewItem tvItem = e.OriginalSource as TreeViewItem;
			if (tvItem != null)
			{
				// Get the bound item and set its IsExpanded to false
				TreeViewItemBase myClass = tvItem.DataContext as TreeViewItemBase;
				// Keeps the bound item's IsExpanded in step when the user collapses a node, so
				// later restores start from the user's choice.
				if (myClass != null) myClass.IsExpanded = false;
			}
		}

		private void mIncludedTablesList_DragOver(object sender, DragEventArgs e)
		{
			ListView listView = sender as ListView;
			// Scroll up or down if mouse is over the up or down part of the list.
			ScrollViewer scrollViewer = FindVisualChild<ScrollViewer>(mIncludedTablesList);
			// Example: with a list 300 high, a pointer at Y 295 is past 290, so each DragOver
			// scrolls down by 3; a pointer at Y 4 scrolls up by 3.
			double tolerance = 10; //top of list
			double mouseY = e.GetPosition(listView).Y;
			double offset = 3;

			if (mouseY < tolerance)
			{
				scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - offset);
			}
			else if (mouseY > listView.ActualHeight - tolerance)  //bottom of list
			{
				scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + offset);
			}
		}

		/// <summary>
		/// Helper method used to find a visual child object of type "childItem"
		/// </summary>      
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
        	// Depth-first search: returns the first match along each branch before trying later
        	// siblings, and null when nothing of that type is found.
        	for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
        	{
				DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);

				if (child != null && child is childItem)
					return (childItem)child;

				else
				{
                    childItem childOfChild = FindVisualChild<childItem>(child);

					if (childOfChild != null)
						return childOfChild;
				}
			}

			return null;
		}
		#endregion

	}
}
