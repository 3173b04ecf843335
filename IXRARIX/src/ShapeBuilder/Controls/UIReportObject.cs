/*
 * Tree-view data objects for the available report tables. A UIReportGroup owns an observable list
 * of UIReportTableItem, which ResetLists empties with Reset and refills with Add. Each item keeps
 * its table and a has-rows flag fixed at construction, and Title, TextBrush and Image all derive
 * from that flag. All items share one drag cursor, which the first item created loads from
 * resource bytes.
 */
using IXRARIX.Data.Report;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace IXRARIX.ShapeBuilder.Controls
{
	public class UIReportGroup : TreeViewItemBase
	{
		readonly string mName;
		ObservableCollection<UIReportTableItem> mItems;
		TableGroup mGroup;

		/// <summary>
		/// expand sets only the starting IsExpanded; ResetLists later restores it.
		/// </summary>
		public UIReportGroup(string name, TableGroup group, bool expand = false)
		{
			mItems = new ObservableCollection<UIReportTableItem>();
			mName = name;
			mGroup = group;
			IsExpanded = expand;
		}

		public void Reset()
		{
			mItems.Clear();
		}

		public string Name
		{
			get
			{
				return mName;
			}
		}


		public string Image
		{
			get
			{
				// Loads, Graphic and Results get their own icons; any other group value falls back
				// to a generic group icon.
				switch (mGroup)
				{
					case TableGroup.Loads:
						return "/ShapeBuilder;component/Resources/loadgroup.png";
					case TableGroup.Graphic:
						return "/ShapeBuilder;component/Resources/graphicreport.png";
					case TableGroup.Results:
						return "/ShapeBuilder;component/Resources/resultview.png";
					default:
						return "/ShapeBuilder;component/Resources/project-group.png";
				}
			}
		}

		public TableGroup Group => mGroup;

		public ObservableCollection<UIReportTableItem> ReportItems
		{
			get
			{
				return mItems;
			}
		}

		public void Add(IReportTable table, bool hasData)
		{
			// The has-data flag is fixed per item, so a change in data needs Reset and a new Add.
			var tableItem = new UIReportTableItem(table, hasData);
			mItems.Add(tableItem);
		}
	}

	public class UIReportTableItem : TreeViewItemBase
	{
        private IReportTable mTable;
        private bool mHasRows;

        private static System.Windows.Media.SolidColorBrush mBlackBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
        private static System.Windows.Media.SolidColorBrush mGrayBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
		private static System.Windows.Input.Cursor mCursor;

		/// <summary>
		/// Created on the first item's construction and then shared by every item, as the field is
		/// static.
		/// </summary>
		void SetupCursor()
		{
			if (mCursor == null)
			{
				mCursor = new System.Windows.Input.Cursor(new System.IO.MemoryStream(global::IXRARIX.ShapeBuilder.Properties.Resources.GenMesh));
			}
		}

		public UIReportTableItem(IReportTable table, bool hasData)
		{
            mTable = table;
            mHasRows = hasData;
			SetupCursor();
		}

        public IReportTable Table => mTable;

        public string Title                         // Tree Node Name
        {
            get
            {
                // Empty tables show " (Empty)" after their title, matching the grey brush and grey
                // icon below.
                if (!mHasRows)
                {
                    return mTable.Title + " (Empty)";
                }
                return mTable.Title;
            }
        }

        public string Description
        {
			get
			{
				return mTable.Description;
			}
        }

		public SolidColorBrush TextBrush
		{
			get
			{
				if(!mHasRows)
                {
					return mGrayBrush;
                }
				return mBlackBrush;
			}
		}

        public string Image
        {
			get
			{
				if(!mHasRows)
                {
					return "/ShapeBuilder;component/Resources/reporttable_gray.png";
                }
				return "/ShapeBuilder;component/Resources/reporttable.png";
			}
        }

		/// <summary>
		/// Shown by the report list control while an item is dragged out of the tree.
		/// </summary>
		public System.Windows.Input.Cursor Cursor
		{
			get
			{
				return mCursor;
			}
		}
	}
}
