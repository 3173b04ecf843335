/*
 * A load page that raises property changes, exposes its LoadSource, builds a report table and
 * responds to unit changes.
 */
using IXRARIX.Data.Load;
using System.ComponentModel;
using DataTable = System.Data.DataTable;

namespace IXRARIX.UI.Dialogs.LoadHelper
{
    public interface ILoadPage : INotifyPropertyChanged
    {
        LoadSource LoadSource { get; }
        DataTable GetReportTable();
        void UnitChange();
    }
}
