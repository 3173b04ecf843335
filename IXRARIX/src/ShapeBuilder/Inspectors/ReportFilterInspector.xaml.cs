/*
 * Provides the property panel for report tables. A UserControl hosts a SingleInspector over a
 * ReportFilter, and ReportFilter exposes the selected table of the active text report as editable
 * properties. Getters read the table through SB.Controller.ActiveTextReport and fall back to fixed
 * values when no table is selected. Setters pass changes to the controller rather than writing to
 * the table. OnChange refreshes the inspector after a change, and Visible and IsPropertyReadOnly
 * decide which rows show and which can be edited.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Inspector;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   /// <summary>Interaction logic for ReportFilterInspector.xaml</summary>
   public partial class ReportFilterInspector : UserControl
   {
      readonly ReportFilter mFilter;
      
      public ReportFilterInspector()
      {
         InitializeComponent();
         mFilter = new ReportFilter();
         // The filter is created before the inspector, so the SingleInspector wraps the same
         // instance that OnChange later refreshes.
         mReportFilterInspector.Inspector = new SingleInspector(mFilter); 
      }

      // update inspector when the table selection changes
      public void OnChange(ChangeType change)
      {
         // The filter's properties reach the active report through the controller, so nothing is
         // refreshed when no project is open.
         if (!SB.Controller.IsProjectOpen)
            return;

         mFilter.OnChange();
         mReportFilterInspector.Inspector.Refresh();
      }
   }

   public class ReportFilter : IXRARIX.Data.UIObject
   {
      #region Properties

      IProgramTextReport Report => SB.Controller.ActiveTextReport;
      IReportTable Table => Report.SelectedTable;

      #endregion Properties
      #region Construction

      public ReportFilter()
      {
         OnChange();
      }

      #endregion Construction
      #region Setting Changes

      public void OnChange()
      {
      }
      #endregion
      #region Inspector Properties

      [System.ComponentModel.Description("The title to use at the top of the table in the report")]
      [System.ComponentModel.Category("Selected Table")]
      [System.ComponentModel.DisplayName("Title")]
      public string Title
      {
         // The placeholder text also serves as the no-table marker that IsPropertyReadOnly checks.
         get => Table?.Title ?? "(Click inside a table)";
         set
         {
            // Blank or whitespace-only titles are ignored, and the table keeps its current name.
            if (!string.IsNullOrWhiteSpace(value))
               SB.Controller.ActiveReportRenameSelectedTable(value);
         }
      }

      [System.ComponentModel.Category("Selected Table")]
      [System.ComponentModel.Description("How much of the page width should the table occupy? Combine with Allow Side-by-Side to make shorter reports.")]
      [System.ComponentModel.DisplayName("Page Width")]
      public TableWidthType WidthType
      {
         get => Table?.WidthType ?? TableWidthType.Full;
         set => SB.Controller.ActiveReportWidthType(value);
      }

      [System.ComponentModel.Category("Selected Table")]
      [System.ComponentModel.Description("Tables are arranged to fit across page widths and are grouped together by this number.\nPush tables down the page or onto the next by giving them a larger number.")]
      [System.ComponentModel.DisplayName("Order Number")]
      public int GroupByID
      {
         get => Table?.GroupingID ?? 0;
         set => SB.Controller.ActiveReportGroupID(value);
      }

      [System.ComponentModel.Category("Report Setting")]
      [System.ComponentModel.DisplayName("Show Descriptions")]
      [System.ComponentModel.Description("Include property descriptions in all tables to explain notation.")]
      [Core.Utility.Reflection.BooleanText("Yes", "No")]
      public bool ShowDescription
      {
         // True when every available column is included; with no table both counts are null and
         // compare equal, so it reads true.
         get => Table?.AvailableColumns.Count == Table?.IncludedColumns.Count;
         set => SB.Controller.ActiveReportShowDescriptions(value);
      }
      
      public override System.Collections.Generic.IReadOnlyDictionary<string, System.Enum> EnumConverter(string propertyName)
      {
         // The property grid shows display labels such as "One-Third" for TableWidthType.Third
         // instead of the raw enum names.
         if (propertyName == nameof(WidthType))
            return mWidthTypeMap;
         return base.EnumConverter(propertyName);
      }

      public override bool Visible(string propertyName, string categoryName)
      {
         if (!SB.Controller.IsProjectOpen)
            return false;

         var tableIsSelected = Table != null;
         switch (propertyName)
         {
            case nameof(Title): 
               return true;
            case nameof(WidthType): 
            case nameof(GroupByID): 
               return tableIsSelected;
            case nameof(ShowDescription):
               var isGraphicTable = Table is GraphicTable;
               // With no table both sides are null and this is true, but tableIsSelected already
               // hides the row in that case.
               var defaultPropertiesAreIncluded = Table?.AvailableColumns.Count == Table?.AvailableColumns.Count(c => c.IsDefaultColumn);
               // Descriptions are offered only for non-graphic tables that have at least one
               // non-default column.
               return tableIsSelected && !isGraphicTable && !defaultPropertiesAreIncluded;
            default:
               return true;
         }
      }

      public override bool IsPropertyReadOnly(string propertyName)
      {
         // Title becomes read-only while the placeholder is shown, which is when no table is
         // selected.
         return propertyName == nameof(Title) ? Title == "(Click inside a table)" : base.IsPropertyReadOnly(propertyName);
      }

      private static readonly System.Collections.Generic.Dictionary<string, System.Enum> mWidthTypeMap = new System.Collections.Generic.Dictionary<string, System.Enum>
      {
         { nameof(TableWidthType.Full), TableWidthType.Full },
         { "One-Third", TableWidthType.Third },
         { nameof(TableWidthType.Half), TableWidthType.Half },
         { "Two-Thirds", TableWidthType.TwoThirds }
      };

      #endregion
   }
}
