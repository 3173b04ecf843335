/*
 * Base view-model for tree view items. It holds selection and expansion state and raises a
 * PropertyChanged event whenever either is set, so bound tree items stay in step.
 */
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Controls
{
	public class TreeViewItemBase : INotifyPropertyChanged
	{
		private bool mIsSelected;
		private bool mIsExpanded;

		public bool IsSelected
		{
			get { return mIsSelected; }
			set
			{
				mIsSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		public bool IsExpanded
		{
			get { return mIsExpanded; }
			set
			{
				mIsExpanded = value;
				NotifyPropertyChanged("IsExpanded");
			}
		}

		/// <summary>
		/// Has the same effect as setting IsExpanded. The notification is raised even when the
		/// value is unchanged.
		/// </summary>
		public void RestoreExpandedState(bool shouldExpand)
		{
			mIsExpanded = shouldExpand;
			NotifyPropertyChanged("IsExpanded");
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string propName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}
}
