using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRARIX.ShapeBuilder.Controls
{
	/// <summary>
	/// Lets the user reorder the items of a ListView bound to an ObservableCollection by dragging them. The list's
	/// own Drop handlers run after the reorder, while IsDragInProgress is still true.
	/// </summary>
	public class ListViewDragDropManager<T> where T : class
	{
		private readonly ListView mList;
		private Point? mStart;
		private T mDragged;

		/// <param name="showDragAdorner">Unused here: the item is not drawn under the mouse.</param>
		/// <param name="allowOtherLists">False: drops from other lists are refused.</param>
		public ListViewDragDropManager(ListView list, bool showDragAdorner, bool allowOtherLists)
		{
			mList = list;
			mList.AllowDrop = true;
			mList.PreviewMouseLeftButtonDown += (s, e) => { mStart = e.GetPosition(mList); mDragged = ItemAt(e.OriginalSource as DependencyObject); };
			mList.PreviewMouseMove += OnMouseMove;
			mList.Drop += OnDrop;
		}

		public bool IsDragInProgress { get; private set; }

		private T ItemAt(DependencyObject source)
		{
			while (source != null && !(source is ListViewItem))
				source = VisualTreeHelper.GetParent(source);
			return (source as ListViewItem)?.DataContext as T;
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed || mStart == null || mDragged == null || IsDragInProgress)
				return;
			var delta = e.GetPosition(mList) - mStart.Value;
			if (System.Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;
			IsDragInProgress = true;
			DragDrop.DoDragDrop(mList, new DataObject(typeof(T), mDragged), DragDropEffects.Move);
			IsDragInProgress = false;
			mStart = null;
		}

		private void OnDrop(object sender, DragEventArgs e)
		{
			var dropped = e.Data.GetData(typeof(T)) as T;
			var target = ItemAt(e.OriginalSource as DependencyObject);
			if (dropped == null || !(mList.ItemsSource is ObservableCollection<T> items) || !items.Contains(dropped))
				return;
			int to = target != null ? items.IndexOf(target) : items.Count - 1;
			int from = items.IndexOf(dropped);
			if (from != to && to >= 0)
				items.Move(from, to);
		}
	}
}
