/*
 * Code-behind for a ribbon control that is its own data context and exposes recent files, unit
 * styles, the selected unit style and undo/redo menus to its XAML bindings. Choosing a unit style
 * sets Unit.UnitStyle and calls the delegate given to SetChangeDelegate. OnChange resyncs the
 * draw-mode toggle buttons on project or window changes and re-raises the unit style notifications
 * unless the change came from the ribbon's own unit style setter. The undo and redo drop-downs are
 * rebuilt from SB.Controller each time they open. Each item's Tag holds how many steps that item
 * undoes or redoes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Controls;
using IXRARIX.UI.Utilities;
using static IXRARIX.ShapeBuilder.SBFilter;

namespace IXRARIX.ShapeBuilder.Controls
{
	/// <summary>
	/// Interaction logic for Ribbon.xaml
	/// </summary>
	public partial class Ribbon : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// True only while SelectedUnitStyle's setter is broadcasting, so OnChange skips re-raising
		/// the unit notifications during that broadcast.
		/// </summary>
		private bool mMyChange;
		private System.Action mUnitsChange;
		private readonly BitmapImage mUndoIcon, mRedoIcon;
		private int mRibbonIndex;

		public Ribbon()
		{
			// Bindings in the XAML resolve against this control's own properties.
			DataContext = this;

			InitializeComponent();

			mUndoIcon = new BitmapImage(new System.Uri("pack://application:,,,/ShapeBuilder;component/Controls/RibbonImages/20x20/Undo20.png"));
			mRedoIcon = new BitmapImage(new System.Uri("pack://application:,,,/ShapeBuilder;component/Controls/RibbonImages/20x20/Redo20.png"));

			RibbonUtilities.SetupRibbonGroups(mRibbon);
		}

		/// <summary>
		/// The delegate is called after each unit style change made through this ribbon.
		/// </summary>
		public void SetChangeDelegate(System.Action broadCastChange)
		{
			Debugging.AssertObject(broadCastChange, "change delegate sent to Ribbon");
			mUnitsChange = broadCastChange;
		}

		public IEnumerable<RecentFileItem> RecentFiles { get { return SB.Controller.RecentFiles.Items(); } }

		public IEnumerable<string> UnitStyles { get { return Unit.UnitStyleNames; } }

		public string SelectedUnitStyle
		{
			get { return Unit.UnitStyle; }
			set
			{
				// Null, empty or already-current styles are ignored, so nothing is broadcast. The
				// comparison is case-sensitive.
				if (!string.IsNullOrEmpty(value) && string.Compare(value, Unit.UnitStyle) != 0)
				{
					mMyChange = true;              // use mMyChange so data binding will ignore the selection change message
					Unit.UnitStyle = value;
					// Stays null until SetChangeDelegate is called; the style still changes, but
					// nothing is broadcast.
					if (mUnitsChange != null)
						mUnitsChange();
					mMyChange = false;
				}
			}
		}

		public void OnChange(Change change)
		{
			// When DrawMode matches one of these six modes, exactly one button is checked;
			// otherwise none is.
			if (ChangeType.Project == change.Type || ChangeType.Window == change.Type)
			{
				mDrawNothing.IsChecked = Filter.DrawMode == DrawMode.DrawNothing;
				mDrawAreas.IsChecked = Filter.DrawMode == DrawMode.DrawAreas;
				mAddDimensionVertical.IsChecked = Filter.DrawMode == DrawMode.DrawVerticalDimensions;
				mAddDimensionHorizontal.IsChecked = Filter.DrawMode == DrawMode.DrawHorizontalDimensions;
				mAddDimensionParallel.IsChecked = Filter.DrawMode == DrawMode.DrawParallelDimensions;
				mAddImensionAngular.IsChecked = Filter.DrawMode == DrawMode.DrawAngularDimensions;
			}
			// A broadcast from SelectedUnitStyle that comes back here finds mMyChange true, so
			// these notifications are skipped.
			if (mMyChange == false)
			{
				OnPropertyChanged("UnitStyles");
				OnPropertyChanged("SelectedUnitStyle");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		// avoids default context menu that allows minimize of ribbon
		private void OnContextMenu(object sender, ContextMenuEventArgs e)
		{
			e.Handled = true;
		}

		private void DropDownOpened(object sender, System.EventArgs e)
		{
			// Raised on every open so the binding reads the controller's recent file list again.
			OnPropertyChanged("RecentFiles");
		}

		public int RibbonIndex
		{
			get { return mRibbonIndex; }
			set
			{
				mRibbonIndex = value;
				OnPropertyChanged("RibbonIndex");
			}
		}

		public string PrecisionDescription { get { return UICommands.IncreasePrecision.ToolTipDescription; } }

		private void UndoItem_Click(object sender, RoutedEventArgs e)
		{
			RibbonMenuItem m = sender as RibbonMenuItem;
			if (m != null)
			{
				// A count taken from a Tag of "3" undoes the last three steps. Non-positive counts
				// do nothing.
				int count = m.Tag.ToString().atoi();
				if (0 < count)
					SB.Controller.Undo(count);
			}
		}

		private void OnShowUndoList(object sender, System.EventArgs e)
		{
			// The list is rebuilt from scratch each time the menu opens, so it reflects the
			// current undo stack.
			mUndoButton.Items.Clear();
			int count = 0;
			foreach (string item in SB.Controller.UndoItems)
			{
				count++;
				// Items are numbered from 1. The first item gets Tag "1" and "Undo this"; the
				// fourth gets Tag "4" and "Undo last 4 items".
				RibbonMenuItem m = new RibbonMenuItem { Header = item, Tag = count.ToString(), ImageSource = mUndoIcon, ToolTip = count > 1 ? string.Format("Undo last {0} items", count) : "Undo this" };
				// If the resource is not found, the item keeps its default template.
				ControlTemplate t = TryFindResource("RibbonMenuItemControlTemplate") as ControlTemplate;
				if (t != null)
					m.Template = t;
				m.Click += UndoItem_Click;
				mUndoButton.Items.Add(m);
				// Stops after the tenth item, so the menu never lists more than ten entries.
				if (10 <= count)
					break;
			}
		}

		private void RedoItem_Click(object sender, RoutedEventArgs e)
		{
			RibbonMenuItem m = sender as RibbonMenuItem;
			if (m != null)
			{
				int count = m.Tag.ToString().atoi();
				if (0 < count)
					SB.Controller.Redo(count);
			}
		}

		/// <summary>
		/// Mirrors OnShowUndoList for the redo stack, with the same numbering and ten-item cap.
		/// </summary>
		private void OnShowRedoList(object sender, System.EventArgs e)
		{
			mRedoButton.Items.Clear();
			int count = 0;
			foreach (string item in SB.Controller.RedoItems)
			{
				count++;
				RibbonMenuItem m = new RibbonMenuItem { Header = item, Tag = count.ToString(), ImageSource = mRedoIcon, ToolTip = count > 1 ? string.Format("Redo last {0} undo items", count) : "Redo this" };
				ControlTemplate t = TryFindResource("RibbonMenuItemControlTemplate") as ControlTemplate;
				if (t != null)
					m.Template = t;
				m.Click += RedoItem_Click;
				mRedoButton.Items.Add(m);
				if (10 <= count)
					break;
			}
		}
	}
}
