/*
 * A radio-style button for one ResultDisplay that binds to itself. Checked is true while the
 * global filter's ResultType is this button's result. Setting it true selects the result, and
 * unchecking is ignored. OnChange re-raises Enabled and Checked so bindings re-read the project
 * and filter state.
 */
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using System.ComponentModel;

namespace IXRARIX.ShapeBuilder.Controls
{
	public partial class ResultButton : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{
		IXRARIX.ShapeBuilder.Data.ResultDisplay mResult;

		public ResultButton(IXRARIX.ShapeBuilder.Data.ResultDisplay result)
		{
			mResult = result;
			// DataContext is set before InitializeComponent, so the bindings resolve against this
			// control.
			this.DataContext = this;
			InitializeComponent();
		}

		public void OnChange()
		{
			OnPropertyChanged("Enabled");
			OnPropertyChanged("Checked");
		}

		public string ResultName
		{
			get
			{
				return mResult.Name();
			}
		}

		public string ResultDescription
		{
			get
			{
				return mResult.Description();
			}
		}

		public bool? Checked
		{
			get
			{
				return SBFilter.Filter.ResultType == mResult;
			}
			set
			{
				// Only a true value writes the filter; false or null leaves the current result
				// type in place.
				if (value.HasValue && value.Value)
				{
					SBFilter.Filter.ResultType = mResult;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				// Disabled whenever no project is open or the project reports the result as
				// unavailable.
				return SB.Controller.IsProjectOpen && SB.Controller.Project.IsAvailable(mResult);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}
}
