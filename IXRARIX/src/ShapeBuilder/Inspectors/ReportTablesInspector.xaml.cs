/*
 * Hosts the report table list and forwards every change notification to it unchanged; the
 * constructor only loads the XAML layout.
 */
using System.Windows.Controls;
using IXRARIX.ShapeBuilder.Data;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   /// <summary>Interaction logic for ReportTablesInspector.xaml</summary>
   public partial class ReportTablesInspector : UserControl
   {
      public ReportTablesInspector()
      {
         InitializeComponent();
      }
      
      public void OnChange(ChangeType change)
      {
         mTableListControl.OnChange(change);
      }

      private void mTableListControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
      }
   }
}
