using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Report;
using IXRARIX.UI.Utilities;
using IXRARIX.UI.Utilities.Printers;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.ShapeBuilder.Management;
using System.Linq;
using System.ComponentModel;

using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

namespace IXRARIX.ShapeBuilder
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : UserControl, INotifyPropertyChanged
    {
        Font textFont = null;
        Font titleFont = null;
        Font headerFont = null;
        Font footerFont = null;
        Color tableHeaderBkColor;
        Color subTableHeaderBkColor;
        Color maximumBackgroundColor;
        Color minimumBackgroundColor;
        double headerHeight;
        /// <summary>
        /// In report units.
        /// </summary>
        double renderedHeaderHeight = 0;
        private double renderedFooterHeight = 0;
        private double mRowHeight = 20;
        StiReport mReport = null;

        /// <summary>
        /// First index is which block of tables this table is in. I.e. which may be next to another table on the page.
        /// Second list is the right boundaries of each column in that table.
        /// This whole monstrocity is because the RightPosition property of StiText causes the entire table to be
        /// epsilontly clipped (and doesn't work in the Stimulsoft dialogs)
        /// </summary>
        List<List<double>> mTableRight;
        bool mNeedReportGeneration;
        bool mHasCompressedTables;

        StiPageFooterBand mPageFooterBand;
        StiPageHeaderBand mPageHeaderBand;

        /// <summary>
        /// One key for each side by side table. Values are the heights as rendered in the preview.
        /// This dictionary is transient.
        /// </summary>
        Dictionary<int, double> mPanelHeights;
        /// <summary>
        /// One key for each side by side table. Values are the heights as rendered in the preview.
        /// This dictionary is transient.
        /// </summary>
        Dictionary<int, double> mTableHeaderHeights;
        /// <summary>
        /// One key for each side by side table.
        /// This dictionary persists.
        /// </summary>
        Dictionary<int, string> mTableNames;
        /// <summary>
        /// One key for each table side by side or alone in a report.
        /// This dictionary persists.
        /// </summary>
        Dictionary<IReportTable, int> mPanelIDs;

        /// <summary>
        /// As the viewer renders, this will be set to the component (e.g. textbox) currently under the mouse.
        /// Used to find the current table and highlight it in the Project Manager.
        /// This property persists. For instance if you leave the window after right-clicking on a table, it will still
        /// be set. If you left the report, and especially if you clicked on the project manger, it would be nice to
        /// clear it. Probably requires a big change to the way report is generated.
        /// </summary>
        StiComponent mCurrentComponent = null;
        IReadOnlyList<IReportTable> mReportTables = null;

        bool generatingReport = false;
        object renderPanel;
        private DataSet mCludgeUnusedDataSet;

        /// <summary>
        /// CALL ONLY ON A PROJECT CHANGE.
        /// Called to check to see if any preferences effecting this view have changed
        /// </summary>
        void UpdatePreferences()
        {
            textFont = TextUtility.ToDrawingFont(BaseTextReport.TableTextFont.FontValue);
            titleFont = TextUtility.ToDrawingFont(BaseTextReport.TableTitleFont.FontValue);
            headerFont = TextUtility.ToDrawingFont(BaseTextReport.HeaderFont.FontValue);
            footerFont = TextUtility.ToDrawingFont(BaseTextReport.FooterFont.FontValue);
            tableHeaderBkColor = SBColors.TableHeaderBackgroundColorPreference.ColorValue.ToDrawingColor();
            subTableHeaderBkColor = SBColors.TableHeaderBackgroundColorPreference.ColorValue.ToDrawingColor();
            headerHeight = BaseTextReport.HeaderHeight.DoubleValue;
            
        }

        /// <summary>
        /// Printable height of page
        /// </summary>
        double mPrintablePageHeight
        {
            get
            {
                // Page height minus the first rendered header and footer and both margins. For
                // example 1100 - 120 - 40 - 50 - 50 = 840 hundredths of an inch. Until the first
                // pass has run, the rendered heights are zero and the whole header and footer
                // space counts as printable.
                return mReport.Pages[0].PageHeight - renderedHeaderHeight - renderedFooterHeight - mReport.Pages[0].Margins.Top - mReport.Pages[0].Margins.Bottom;
            }
            
        }

        static ReportView()
        {
            // This is set in the static constructor, before any report or viewer is created.
            Stimulsoft.Base.StiLicense.Key = "YOUR_STIMULSOFT_LICENSE_KEY";
            InitializeViewerSettings();
        }

        public ReportView()
        {
            maximumBackgroundColor = ColorTranslator.FromHtml("#ffe6e6");
            minimumBackgroundColor = ColorTranslator.FromHtml("#e6f7ff");

            UpdatePreferences();

            DataContext = this;

            // InitializeReport below assigns to mReportViewer, which exists only after
            // InitializeComponent.
            InitializeComponent();

            AllowDrop = false;

            mNeedReportGeneration = false;

            if (mCludgeUnusedDataSet == null)
            {
                mReport = new StiReport();
                InitializeReport();

                // This essentially makes the constants always include ShapeBuilder1.
                List<string> referencedAssemblies = mReport.ReferencedAssemblies.ToList();
                // These are added so the report script compiled by Compile can resolve types from
                // these assemblies.
                referencedAssemblies.Add("ShapeBuilder.exe");
                referencedAssemblies.Add("PresentationFramework.dll");
                referencedAssemblies.Add("System.Xaml.dll");
                referencedAssemblies.Add("System.Drawing.dll");
                referencedAssemblies.Add("PresentationCore.dll");
                referencedAssemblies.Add("WindowsBase.dll");
                string myCodebase = typeof(Constants).Assembly.CodeBase;
                referencedAssemblies.Add(myCodebase);
                mReport.ReferencedAssemblies = referencedAssemblies.ToArray();
            }
        }

        private void mReportViewer_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.S))
            {
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Ctrl+S is marked handled so the viewer does not act on it.
                    e.Handled = true;
                }
            }
        }

        void InitializeReport()
        {
            // Initialize defaults.
            mReport.ReportUnit = StiReportUnitType.HundredthsOfInch;
            mReport.EngineVersion = Stimulsoft.Report.Engine.StiEngineVersion.EngineV2;
            mReport.ReportAlias = "Report";
            mReport.ReportName = "Report";

            mReport.ScriptLanguage = StiReportLanguageType.CSharp;
            mReport.ReportGuid = "46e509181e7b4a038d2374ea5a5c2533";
            mReport.ReportVersion = "2015.1.0";
            mReport.ReportChanged = System.DateTime.Now;
            mReport.ReportCreated = System.DateTime.Now;

            SynchronizePrinterSettings();

            // Header + footer
            StiPage page = mReport.Pages[0];
            mPageHeaderBand = CreatePageHeader(page);
            mPageFooterBand = CreatePageFooter(page);

            // Run it
            mReportViewer.Report = mReport;
            mReportViewer.Loaded += MReportViewer_Loaded;
        }

        private void MReportViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Catches up on a generation that was postponed while the view was hidden or not yet
            // loaded.
            if ( mNeedReportGeneration && IsVisible ) GenerateReport();
        }
        
        /// <summary>
        /// Update the report to match current ShapeBuilder.IndexIntoReport
        /// </summary>
        public void OnChange( ChangeType change, bool visible)
        {
            // Prevent thread locks at start-up
            if(!SB.Controller.IsProjectOpen)
                return;

            switch (change)
            {
                // These might refer to user preferences, such as fonts, that require a project change to be implemented.
                case ChangeType.Project:
                    UpdatePreferences();
                    mNeedReportGeneration = true;
                    break;
                // A selection change alone never forces regeneration.
                case ChangeType.ReportTableSelection:
                    break;

                default:
                    {
                        IProgramTextReport curComponent = SB.Controller.ActiveTextReport;
                        // Other changes regenerate only when the active report says it needs it.
                        if (curComponent != null && curComponent.NeedsGeneration)
                            mNeedReportGeneration = true;
                    }
                    break;
            }

            // It is used during tab changes to avoid regenerating from viewing a hidden page.
            if (mNeedReportGeneration & visible && !generatingReport)
            {
                    generatingReport = true;
                    GenerateReport();
                    generatingReport = false;
            }
        }

        /// <summary>
        /// Opens the find dialog
        /// </summary>
        public void OnFind()
        {
            mReportViewer.OpenFind();
        }

        /// <summary>
        /// Creates a report to match the data currently in the IndexIntoReport.
        /// </summary>
        public void GenerateReport()
        {
            // The report viewer is not loaded and ready to accept the commands, yet (so just a note to come back later). I think this is builder startup.
            if (mReport == null) return;

            IProgramTextReport activeReport = SB.Controller.ActiveTextReport;
            if (activeReport == null)
                return;

            mLoadingBox.Visibility = Visibility.Visible;

            // Reset the report.
            mReport.DataSources.Clear();
            mReport.DataStore.Clear();
            mReport.RenderedPages.Clear();
            mReport.Pages[0].Components.Clear();
            mReport.Dictionary.Clear();
            mReport.Dictionary.ClearAllStates();
            mReport.Dictionary.RemoveUnusedDataSourcesV2();
            mReport.Dictionary.DataSources.Clear();
            mReport.Bookmark.Bookmarks.Clear();

            SynchronizePrinterSettings();

            // Update the header and footer
            StiPage page = mReport.Pages[0];
            mPageHeaderBand = CreatePageHeader(page);
            mPageFooterBand = CreatePageFooter(page);

            mNeedReportGeneration = false;

            // Delete all non-page components in the viewer.
            for (int i = mReportViewer.View.Children.Count - 1; i >= 0; i--)
            {
                UIElement o = mReportViewer.View.Children[i];

                if (!(o is Stimulsoft.Report.Viewer.StiPageVisual))
                    mReportViewer.View.Children.Remove(o);
            }

            // Take title ans options set in static declaration
            mReport.ReportName = SB.Controller.SmartProjectTitle;

            // This is a global Stimulsoft option, so it applies to every viewer in the process.
            StiOptions.Viewer.ViewerTitle = SB.Controller.SmartProjectTitle;

            int panelIndex = -1;
            int rowCount = 0;
            mTableRight = new List<List<double>>();
            mPanelHeights = new Dictionary<int, double>();
            mTableHeaderHeights = new Dictionary<int, double>();
            mTableNames = new Dictionary<int, string>();
            mPanelIDs = new Dictionary<IReportTable, int>();
           
            // Add DataBand for tables
            StiDataBand DataBand1 = new StiDataBand();
            DataBand1.ClientRectangle = new Stimulsoft.Base.Drawing.RectangleD(
                0D,
                0D,
                19D,
                20D);
            DataBand1.Name = "PanelDataBand";
            DataBand1.Page = mReport.Pages[0];
            DataBand1.Parent = mReport.Pages[0];
            mReport.Pages[0].Components.AddRange(new StiComponent[]{
				DataBand1});

            // Rows are cleared before GetGeneratedReportTables builds them again.
            foreach (IReportTable table in activeReport.IncludedTables)
                table.ClearRows();

            // Generation happens here. Excel reports are generated, I think, in the ExcelView.OnDraw methods.
            mReportTables = activeReport.GetGeneratedReportTables();
            // This must be set before the loop, because AddTable reads it to decide whether a
            // table's bands go inside its panel or straight onto the page.
            mHasCompressedTables = activeReport.HasSideBySideTables;

            foreach (IReportTable table in mReportTables)
            {
                Debugging.CheckCondition(table.HaveGeneratedRows);

                // A table that appears twice gets only one panel. When AddTable rejects a table,
                // the index is taken back so the next table reuses it and panel names stay
                // contiguous.
                if (!mPanelIDs.ContainsKey(table))
                {
                    panelIndex++;

                    // If true, add to the panel
                    if (AddTable(table, panelIndex, ref DataBand1, activeReport, ref rowCount))
                        mPanelIDs.Add(table, panelIndex);
                    else
                        panelIndex--;
                }
            }

            // PREVIEW WAS BLANK
            if (mReportTables.Count == 0)
            {
                string message = "Report is empty. Click the Basic Report button on the toolbar, or drag tables from the Project Manager.";
                // The message sits one and a quarter rows down (y = 25), one row high and page
                // wide.
                StiText StiTextReportTitle = new StiText(
                    new Stimulsoft.Base.Drawing.RectangleD((double)0.0, (double)(mRowHeight * 1.25d), mReport.Pages[0].Width, mRowHeight));
                StiTextReportTitle.Text.Value = message;
                StiTextReportTitle.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                StiTextReportTitle.Font = headerFont;
                StiTextReportTitle.GrowToHeight = true;
                StiTextReportTitle.Editable = false;
                StiTextReportTitle.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.None;
                StiTextReportTitle.WordWrap = true;
                StiTextReportTitle.CanGrow = true;
                StiTextReportTitle.CanShrink = false;

                DataBand1.Components.Add(StiTextReportTitle);
            }

            // ReportView_AfterPrint records a height only while it is still zero, so both must be
            // reset before every render or the old header and footer heights would stay.
            renderedFooterHeight = 0;
            renderedHeaderHeight = 0;

            // The page header and footer are added after the tables.
            mReport.Pages[0].Components.Add(mPageHeaderBand);
            mReport.Pages[0].Components.Add(mPageFooterBand);

            // The heights that AdjustTables needs are only recorded by the AfterPrint handlers
            // during the first pass, and page_BeforePrint arranges only on a later pass. A single
            // pass would therefore never move any panel.
            if (mHasCompressedTables)
                mReport.NumberOfPass = StiNumberOfPass.DoublePass; // Must be at least double pass to support line-by-line height adjustments
            else
                mReport.NumberOfPass = StiNumberOfPass.SinglePass;

            // Set page for all components
            foreach (StiComponent com in this.mReport.GetComponents())
                com.Page = mReport.Pages[0];

            // Every exit path from here on resets the cursor and hides the loading box.
            Mouse.OverrideCursor = Cursors.Wait;

            mReport.NeedsCompiling = true;
            try
            {
                mReport.Compile();
            }
            catch (Exception ex)
            {
                // A compile failure is reported silently and leaves the previous preview in place.
                CrashHandler.SilentCrashReport("ReportViewer, Render", ex);

                Mouse.OverrideCursor = null;
                mLoadingBox.Visibility = Visibility.Hidden;
                return;
            }

            // Framework for getting the heights of compressed tables, which is needed to arrange properly.
            // Jeez, maybe it would be nice to have ONE framework for navigating the report, and not two that both depend
            // on the same names...
            /// <see cref="mPanelHeights"/>
            if (panelIndex >= 0)
            {
                // Panel and header band names must match the "Panel"+index and "HeaderBand"+index
                // names given in AddTable and AddDataTable. Indices run from 0 to panelIndex
                // without gaps because a rejected table gives its index back.
                for (int i = 0; i <= panelIndex; i++)
                {
                    // Handlers are attached to the compiled report's components, not the
                    // template's, so this has to come after Compile.
                    StiPanel p = mReport.CompiledReport.GetComponentByName("Panel" + i.ToString()) as StiPanel;
                    if (p != null)
                    {
                        p.AfterPrint += panel_AfterPrint;
                        p.GetTag += panel_GetTag;
                    }

                    StiColumnHeaderBand h = mReport.CompiledReport.GetComponentByName("HeaderBand" + i.ToString()) as StiColumnHeaderBand;
                    if (h != null)
                    {
                        h.AfterPrint += headerBand_AfterPrint;
                        h.GetTag += headerBand_GetTag;
                    }
                }
            }

            // These lookups are dereferenced directly, so CreatePageHeader and CreatePageFooter
            // must keep the names "PageHeaderBand" and "PageFooterBand".
            mReport.CompiledReport.GetComponentByName("PageHeaderBand").AfterPrint += ReportView_AfterPrint;
            mReport.CompiledReport.GetComponentByName("PageHeaderBand").GetTag += ReportView_GetTag;
            mReport.CompiledReport.GetComponentByName("PageFooterBand").AfterPrint += ReportView_AfterPrint;
            mReport.CompiledReport.GetComponentByName("PageFooterBand").GetTag += ReportView_GetTag;

            mReport.CompiledReport.Pages[0].BeforePrint += page_BeforePrint;

            // Needed to avoid stale pointers to the old rendered report. Yeah Stimulsoft is a mess.
            mReportViewer.Report = null;

            try
            {
                mReport.RenderWithWpf(false);
            }
            catch (Exception ex)
            {
                CrashHandler.SilentCrashReport("ReportViewer, RenderWithWpf", ex);

                Mouse.OverrideCursor = null;
                mLoadingBox.Visibility = Visibility.Hidden;
                return;
            }

            // The viewer gets the report back only after a successful render.
            mReportViewer.Report = mReport;

            Mouse.OverrideCursor = null;
            mLoadingBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Adds graphical or column-oriented tables to the main data band ("DataBand1"). Contains 4/5 of all logic for
        /// report labels, headers, footers, etc.  Updates mPanels, mPanelIDs, mTableRight, etc.
        /// </summary>
        /// <param name="table">Data for this table</param>
        /// <param name="tableIndex">Table id</param>
        /// <param name="DataBand1">Containing data band, single for whole report</param>
        /// <param name="tr">The report the table belongs to</param>
        /// <param name="rowCount">Row and index of columns. Used in subsequent calls.</param>
        /// <returns>False if the table won't be in this report.</returns>
        bool AddTable(IReportTable table, int tableIndex, ref StiDataBand DataBand1, IProgramTextReport tr, ref int rowCount)
        {
            // If this table would not be included given the filtering settings, then
            // don't add it. The tableIndex will not be iterated in this case, so the next
            // table will reuse the old panelID index. Whatever.
            if (!table.WouldGenerateRows(tr))
                return false;

            // At this point I'm pretty convinced the use of width below is incorrect, but we'll wait to see if we use the
            // "side-by-side' feature in the Report Viewer first.
            double width = mReport.Pages[0].Width; // Page width minus margins.
            // Units are hundredths of an inch. With a page width of 800: Half gives 385, Third
            // gives about 251.7, and TwoThirds gives 800 - (266.7 + 15), about 518.3.
            if (table.WidthType == TableWidthType.Half)
                width = width / 2 - 15;
            else if (table.WidthType == TableWidthType.Third)
                width = width / 3 - 15;
            else if (table.WidthType == TableWidthType.TwoThirds)
                width -= width / 3 + 15;

            // Canvas that holds everything for the current table and its header, which may be text or image.
            StiPanel panel = new StiPanel(new Stimulsoft.Base.Drawing.RectangleD(0, 0, width, mRowHeight / 2));
            // This name is looked up after compiling, to hook height measurement, and by GetSti to
            // reposition the panel.
            panel.Name = "Panel" + tableIndex.ToString();
            panel.CanGrow = true;
            panel.SetVertAlign(Stimulsoft.Base.Drawing.StiVertAlignment.Top);
            panel.SetHorAlign(Stimulsoft.Base.Drawing.StiHorAlignment.Center);
            panel.CanBreak = true;
            panel.Dockable = false; // "Determines whether the component will be automatically positioned in the specified area in conformance with the docking."
            panel.ShiftMode = Stimulsoft.Report.Components.StiShiftMode.None;

            // The PARENT can simply by the main block that parents all panels, if there is no side-by-side block

            // If the table type is "side-by-side", add it to a "sub panel" block that will allow further reductions in blank space by compressing each column of the
            // reports.
            StiComponentsCollection parent = mReport.Pages[0].Components;
            // With side-by-side tables, the bands live inside the panel so that moving the panel
            // moves the whole table. Otherwise they go on the page, and the panel is still added
            // but holds none of the table's bands.
            if (mHasCompressedTables)
                parent = panel.Components;

            // Initialize the collection and go
            bool containsData = false;
            if (table.Group == TableGroup.Graphic || table is GraphicTable)
            {
                Bitmap b = (table as GraphicTable).Bitmap;
                if (b != null && b.Width > 0 && b.Height > 0)
                {
                    // The height keeps the bitmap's aspect ratio, e.g. width 385 with a 1000x500
                    // bitmap gives 192.5.
                    var height = width * (double)b.Height / (double)b.Width;
                    StiImage StiImage1 = new StiImage(
                        new Stimulsoft.Base.Drawing.RectangleD(0, 0, width, height));
                    // The name is parsed on mouse-up as "Graphic" followed by the table index.
                    StiImage1.Name = "Graphic" + tableIndex.ToString();
                    StiImage1.Page = mReport.Pages[0];
                    StiImage1.Stretch = true;
                    StiImage1.ToolTip = new StiToolTipExpression("To improve graphics: 1. Adjust filter settings.  2. Change the aspect ratio of the window to fit better (see help).\r\nIn the report: Click the image to modify width or order.");


                    StiDataBand DataBandImage = new StiDataBand();
                    DataBandImage.ClientRectangle = new Stimulsoft.Base.Drawing.RectangleD(
                        0,
                        0,
                        19,
                        20);
                    DataBandImage.Name = "ImageDataBand" + tableIndex.ToString();
                    DataBandImage.Page = mReport.Pages[0];
                    DataBandImage.Parent = DataBand1;
                    DataBandImage.NewPageBefore = table.PageBreakBefore;
                    StiImage1.Parent = DataBandImage;
                    StiImage1.Image = b;
                    DataBandImage.Components.Add(StiImage1);

                    // Allow main block to split so that compact tables can reduce whitespace. But don't let "compact" table blocks split, since they are already compact.
                    DataBandImage.CanBreak = false;
                    DataBandImage.BreakIfLessThan = 100;
                    panel.CanBreak = false; // Works at a micro level and can help with any delays in System.CanBreak evaluation
                    StiImage1.CanBreak = false;

                    parent.Add(DataBandImage);
                    containsData = true;
                }

                mTableRight.Add(new List<double>());
            }
            else
            {
                DataTable tableData = table.AsDataTable(true, 1000);
                tableData.TableName = "Table" + tableIndex.ToString();
                int pageColumnCount = 1;
                StiColumnHeaderBand columnHeader;
                containsData = AddDataTable(table, tableData, tableIndex, width, parent, pageColumnCount, out columnHeader);
                if (containsData)
                    rowCount += tableData.Rows.Count;
            }

            if (containsData)
            {
                panel.Page = mReport.Pages[0];
                panel.Parent = DataBand1;
                DataBand1.Components.AddRange(new StiComponent[] { panel });

                // The entries are seeded with zero because the AfterPrint handlers only update
                // keys that already exist, and ArrangeInput looks up every panel ID here.
                mPanelHeights.Add(tableIndex, 0); // Added here for validation reasons
                mTableHeaderHeights.Add(tableIndex, 0); // Added for validation
                mTableNames.Add(tableIndex, table.Title); // Added for validation

                // Check for free trial license to add watermark
                string text = "";
                // The watermark is set on the page, so it covers every page. It is set again for
                // each table that has data.
                if (LicenseeInformation.License == LicenseType.FreeTrial)
                    text = "Free Trial";
                else if (LicenseeInformation.License == LicenseType.Educational)
                    text = "Educational";

                // Add watermark
                if (text.Length > 0)
                {
                    StiPage pg = mReport.Pages[0];
                    pg.Watermark = new StiWatermark();
                    pg.Watermark.Enabled = true;
                    pg.Watermark.Text = text;
                    pg.Watermark.Angle = 45;
                }
            }

            return containsData;
        }

        /// <summary>
        /// Used by AddTable to add a column-oriented table to the report. This is called at the end of the report backing field generation code.
        /// </summary>
        bool AddDataTable(IReportTable table, DataTable data, int tableIndex, double width, StiComponentsCollection collection, int pageColumnCount, out StiColumnHeaderBand headerBand)
        {
            // Check for empty table
            headerBand = null;
            // If the table has no columns, nothing is added and headerBand stays null.
            if (data == null || data.Columns.Count < 1)
                return false;

            double space = 5;
            // The table is registered under its TableName ("Table" + index). Synchronize builds
            // the dictionary data source whose columns are enumerated below.
            mReport.RegData( data );
            mReport.Dictionary.Synchronize();

            // pageColumnCount is 1 from AddTable, so maxColumns is 1, there is no spacing, and
            // columnWidth equals the table width. With 2 columns and width 800, each would be 800
            // / 2 - 5 = 395.
            double maxColumns = pageColumnCount;
            if (maxColumns < 0)
                maxColumns = 10;

            double columnSpacing = 0;
            if (maxColumns > 1)
                columnSpacing = space;

            double columnWidth = width / maxColumns - columnSpacing;

            // Add header band
            headerBand = new StiColumnHeaderBand();
            headerBand.Height = mRowHeight;
            headerBand.Name = "HeaderBand" + tableIndex.ToString();
            headerBand.PrintIfEmpty = false; // "Determines whether the band is visible if there are no data in it."
            /*
                         * These are the two key header options, and they are important.
                         * SetBreakability: "Allow/disallow component or band to break across columns or pages." So this determines only true WITHIN the current subtable panel.
                         * CanBreak: "Allow component to break across columns or pages." This is what will allow the next table panel to print while this one is printing.
                         */
            headerBand.SetWordWrap(true);
            headerBand.SetVertAlign(Stimulsoft.Base.Drawing.StiVertAlignment.Top);
            headerBand.NewPageBefore = table.PageBreakBefore;

            headerBand.CanBreak = true;
            // With a font height of 15 this is min(45, 100) = 45.
            headerBand.BreakIfLessThan = Math.Min((float)(textFont.Height * 3), 100);

            collection.Add(headerBand);

            // The column headers are dynamic to accommodate multi-column tables
            StiDataBand dataBand1 = new StiDataBand();
            dataBand1.DataSourceName = data.TableName;
            dataBand1.Height = mRowHeight;
            dataBand1.Name = "DataBand" + tableIndex.ToString();
            dataBand1.PrintIfDetailEmpty = false;
            dataBand1.Columns = pageColumnCount;
            dataBand1.ColumnWidth = columnWidth;
            dataBand1.ColumnGaps = columnSpacing;
            dataBand1.ColumnDirection = Stimulsoft.Report.Components.StiColumnDirection.AcrossThenDown;

            /*
                * I believe this is the most critical flag in generating proper side-by-side tables, and is being used in conjunction
                * with the StiPanel objects above which will take on the table height.
                * I really do wish this flag on the StiPanel was not required but get the error "Component is already in Page." if it
                * is not used. 
                '
                * I believe the flag can be "cancel", because the PANELS will take the tables and do breaks, not the BANDS. Things get
                * confusing because there are two batches of headers when the tables are being tested. But in theeory this should work.
                * Moreover, no other really meaningful settings in this block would seem to affect anything in STI async code.
                */
            dataBand1.CanBreak = true;
            // With 4 rows and a font height of 15 this is min(30, 100) = 30.
            dataBand1.BreakIfLessThan = Math.Min((float)(table.GeneratedRowCount * textFont.Height / 2d), 100);

            collection.Add(dataBand1);

            // Column titles
            double textHeight = mRowHeight * 1.5; // height will be 1.5 * mRowHeight
            // The title fills the top 1.5 rows (0 to 30), so column headers start at y = 30.
            StiText titleText = new StiText(
                new Stimulsoft.Base.Drawing.RectangleD(0, 0, columnWidth, textHeight));

            titleText.Text = table.Title;

            titleText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
            // The name is parsed on mouse-up as "TableTitle" followed by the table index.
            titleText.Name = "TableTitle " + tableIndex.ToString();
            new Font(BaseTextReport.TableTextFont.FontValue.Name, BaseTextReport.TableTextFont.FontValue.Size, System.Drawing.FontStyle.Bold);
            titleText.Font = titleFont;

            headerBand.Components.Add(titleText);

            List<double> columnRights = new List<double>();
            double columnLeft = 0;
            int columnNum = 0;
            foreach (StiDataColumn c in mReport.Dictionary.DataSources[data.TableName].Columns)
            {
                // Data-source columns and IncludedColumns are walked in step, so IncludedColumns
                // must have at least as many entries, in the same order as the data table's
                // columns.
                ITableColumn tableColumn = table.IncludedColumns[columnNum];
                double columnWidth2 = width / data.Columns.Count / maxColumns - columnSpacing;
                // Each column takes its fraction of the table width, e.g. 800 * 0.25 = 200. The
                // columns fill the table only when the fractions add up to 1.
                columnWidth2 = columnWidth * table.IncludedColumns[columnNum].TableFractionWidth;
                // Every column type other than Text is treated as numeric and right-aligned.
                bool numeric = !(tableColumn.ColumnType == ColumnType.Text);

                // Table column headers
                if (table.ShowColumnHeaders)
                {
                    StiText headerText = new StiText(
                        new Stimulsoft.Base.Drawing.RectangleD(
                            columnLeft,
                            textHeight,
                            columnWidth2,
                            mRowHeight));
                    // A subheader, when present, goes on a second line of the header cell.
                    headerText.Text.Value = tableColumn.Header + (tableColumn.SubHeader.Length > 0 ? "\n" + tableColumn.SubHeader : "");
                    headerText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Center;
                    // These names are parsed back by ParseObjectName to find the table on click;
                    // keep the "HeaderText table column" layout.
                    headerText.Name = "HeaderText " + tableIndex.ToString() + " " + columnNum.ToString();
                    headerText.Brush = new Stimulsoft.Base.Drawing.StiSolidBrush(tableHeaderBkColor);
                    headerText.Font = headerFont;
                    headerText.GrowToHeight = true;
                    headerText.Editable = false;
                    headerText.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.All;
                    headerText.WordWrap = true;
                    headerText.CanGrow = true;
                    headerText.CanShrink = false;

                    headerBand.Components.Add(headerText);
                }

                // Table Data
                StiText dataText = new StiText(
                    new Stimulsoft.Base.Drawing.RectangleD(columnLeft, 0, columnWidth2, mRowHeight));
                // The result is an expression such as {Table0.Column}. ReplaceSymbols makes the
                // column name usable as an identifier in the compiled report script.
                dataText.Text = '{' + data.TableName + '.' + Stimulsoft.Report.CodeDom.StiCodeDomSerializator.ReplaceSymbols(c.Name) + '}';
                dataText.Name = "DataText " + tableIndex.ToString() + " " + columnNum.ToString();
                dataText.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.Left | Stimulsoft.Base.Drawing.StiBorderSides.Right;
                dataText.Border.Color = Color.LightGray;
                dataText.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.Bottom;
                dataText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Center;
                dataText.Font = textFont;
                dataText.WordWrap = true;
                dataText.CanGrow = true;
                dataText.CanShrink = false;
                dataText.GrowToHeight = true;

                // Horizontal alignment goes before columns only (they have to be right justified) or after labels only, when left justification applies,
                // as stimulsoft just doesn't seem to have anything to do left justification.
                if (numeric)
                    dataText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
                else
                    dataText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
                dataText.Border.Side = Stimulsoft.Base.Drawing.StiBorderSides.All;

                dataBand1.Components.Add(dataText);

                columnLeft += columnWidth2;
                // The bookmark goes on the header band and shows the table title. It is set only
                // when the table has a second column.
                if (columnNum == 1)
                {
                    headerBand.Bookmark = new StiBookmarkExpression(dataText.Text.Value);
                    headerBand.Bookmark.Value = table.Title;
                }

                // Cumulative right edges, e.g. widths 200 and 300 give 200 and 500.
                columnRights.Add(columnLeft);
                columnNum++;
            }

            AddTableFooter(collection, table.Footnote, width, tableIndex);

            mTableRight.Add(columnRights);

            return true;
        }

        private void AddTableFooter(StiComponentsCollection collection, string text, double tableWidth, int tableIndex)
        {
            // A null or empty footnote adds no footer band.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            double textHeight = mRowHeight * 1.5; // height will be 1.5 * mRowHeight
            StiText tableFooter = new StiText(
                new Stimulsoft.Base.Drawing.RectangleD(1, 2, tableWidth, textHeight)
            )
            {
                Text = text,
                VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Top,
                Name = $"TableFooter {tableIndex}"
            };
            var footerBand = new Stimulsoft.Report.Components.StiColumnFooterBand
            {
                Height = mRowHeight,
                Name = $"FooterBand {tableIndex}",
                PrintIfEmpty = false,
            };
            footerBand.SetWordWrap(true);
            // Keeping the footer together and unbreakable keeps the footnote in one piece on one
            // page.
            footerBand.KeepFooterTogether = true;
            footerBand.CanBreak = false;
            footerBand.SetVertAlign(Stimulsoft.Base.Drawing.StiVertAlignment.Top);

            footerBand.Components.Add(tableFooter);

            collection.Add(footerBand);
        }

        /// <summary>
        /// Converts table to a text string and puts it on the clipboard
        /// </summary>
        public void CopyTextToClipboard(char delimiter)
        {
            IProgramTextReport textReport = SB.Controller.ActiveTextReport;
            if (textReport != null)
            {
                // Get the text
                string text;
                // Only the selected table is copied when there is one; otherwise the whole report
                // is.
                if (textReport.SelectedTable != null)
                    text = textReport.SelectedTable.AsDelimitedText(textReport, delimiter);
                else
                    text = textReport.AsDelimitedText(delimiter);

                // Textual data
                try
                {
                    // Clipboard.SetText can throw when another process holds the clipboard; such
                    // failures are ignored.
                    System.Windows.Clipboard.SetText(text);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Attempts to get image from the system clipboard and make a report out of it.
        /// </summary>
        public static void PasteClipboard()
        {
            // Nothing happens unless the clipboard holds an image and a report is active.
            if (System.Windows.Clipboard.ContainsImage() && SB.Controller.ActiveTextReport != null)
            {
                // Add the image
                GraphicTable gt = new ClipboardGraphics("Clipboard Image", System.Windows.Clipboard.GetImage());
                gt.GroupingID = -2; // No ID
                SB.Controller.ActiveReportAddTable(gt);
            }
        }

        public void SynchronizePrinterSettings()
        {
            if (mReport == null || mReport.Pages[0] == null)
                return;

            // Without a paper size the page keeps its current size and margins.
            if (Printers.PaperSize == null)
                return;

            mReport.Pages[0].Margins.Left = Printers.Margins.Left;
            mReport.Pages[0].Margins.Right = Printers.Margins.Right;
            mReport.Pages[0].Margins.Top = Printers.Margins.Top;
            mReport.Pages[0].Margins.Bottom = Printers.Margins.Bottom;
            PaperSize paperSize = Printers.PaperSize;
            Margins margins = Printers.Margins;

            // Adjust for printer (WPF adjusts for portrait/landscape twice if we include printer margins)
            if (Printers.Landscape)
            {
                mReport.Pages[0].Orientation = StiPageOrientation.Landscape;
                // In landscape the paper's width and height are swapped. Letter at 850x1100 with
                // 50 margins all round gives 1000 wide by 750 high; portrait gives 750 by 1000.
                // PaperSize is in hundredths of an inch, the same as the report unit.
                mReport.Pages[0].Height = paperSize.Width - margins.Top - margins.Bottom;
                mReport.Pages[0].Width = paperSize.Height - margins.Left - margins.Right;
            }
            else
            {
                mReport.Pages[0].Orientation = StiPageOrientation.Portrait;
                mReport.Pages[0].Height = paperSize.Height - margins.Top - margins.Bottom;
                mReport.Pages[0].Width = paperSize.Width - margins.Left - margins.Right;
            }
        }

        // This CAN be set from a dialog for some reason, (it allows the dropdown in WYSIWYG mode to work right), but not from the ctor...
        private void page_BeforePrint(object sender, EventArgs e)
        {
            // Adjust all the tables to eliminate white space
            if (!(sender is StiPage && ((StiPage)sender).Report.IsFirstPass))
                AdjustTables();
        }
        /// <summary>
        /// AfterPrint handlers read the size of whatever component last raised GetTag, so that has
        /// to be the component that has just printed.
        /// </summary>
        private void panel_GetTag(object sender, Stimulsoft.Report.Events.StiValueEventArgs e)
        {
            renderPanel = sender;
        }

        private void panel_AfterPrint(object sender, EventArgs e)
        {
            StiPanel panel = (StiPanel)sender;

            if (panel != null && panel.Report.IsFirstPass)
            {
                int iPanelIndex;
                // The index is the suffix after "Panel", e.g. "Panel3" gives 3. Only first-pass
                // sizes are kept.
                if (int.TryParse(panel.Name.Substring("Panel".Length), out iPanelIndex))
                {
                    // For some reason the size of the panel isn't defined to include its header, even
                    // though the header is clearly rendered to it. The Actual sizes in the panel must be generated
                    // according to its parent? Try every subcommand???
                    Stimulsoft.Base.Drawing.SizeD size = ((StiPanel)renderPanel).GetActualSize();

                    if (mPanelHeights.Keys.Contains(iPanelIndex))
                        mPanelHeights[iPanelIndex] = size.Height;
                }
            }
        }
        // Cool - you can use two different pass handlers for the Header and the panel it is in, and get two height values,
        // so you actually know the height both with and without the header. This idea does NOT appear to work in getting Header heights:
        /// <seealso cref="panel_GetTag"/>
        private void headerBand_GetTag(object sender, Stimulsoft.Report.Events.StiValueEventArgs e)
        {
            renderPanel = sender;
        }
        private void headerBand_AfterPrint(object sender, EventArgs e)
        {
            StiColumnHeaderBand header = (StiColumnHeaderBand)sender;

            if (header != null && header.Report.IsFirstPass)
            {
                int iBandIndex;
                // The index is the suffix after "HeaderBand", e.g. "HeaderBand2" gives 2.
                if (int.TryParse(header.Name.Substring("HeaderBand".Length), out iBandIndex))
                {
                    Stimulsoft.Base.Drawing.SizeD size = ((StiContainer)renderPanel).GetActualSize();

                    if (mTableHeaderHeights.Keys.Contains(iBandIndex))
                        mTableHeaderHeights[iBandIndex] = size.Height;
                }
            }
        }

        private void ReportView_GetTag(object sender, Stimulsoft.Report.Events.StiValueEventArgs e)
        {
            renderPanel = sender;
        }

        private void ReportView_AfterPrint(object sender, EventArgs e)
        {
            if (sender is StiPageHeaderBand)
            {
                StiPageHeaderBand header = (StiPageHeaderBand)sender;

                // Only the first rendered page header is measured. Later pages keep that height
                // until the next GenerateReport resets it.
                if (header != null && header.Report.IsFirstPass && renderedHeaderHeight == 0)
                {
                    Stimulsoft.Base.Drawing.SizeD size = ((StiContainer)renderPanel).GetActualSize();
                    renderedHeaderHeight = size.Height;
                }
            }
            else if (sender is StiPageFooterBand)
            {
                StiPageFooterBand footer = (StiPageFooterBand)sender;

                if (footer != null && footer.Report.IsFirstPass && renderedFooterHeight == 0)
                {
                    Stimulsoft.Base.Drawing.SizeD size = ((StiContainer)renderPanel).GetActualSize();
                    renderedFooterHeight = size.Height;
                }
            }
        }

        /// <summary>
        /// Handler that copies all tables to clipboard
        /// </summary>
        private static void CopyAllTablesHandler(object sender, RoutedEventArgs e)
        {
            if (e.Source is MenuItem)
            {
                MenuItem m1 = e.Source as MenuItem;
                if (m1 != null)
                {
                    try
                    {
                        // Headers containing "comma" in any case give comma-separated text; all
                        // others give tab-separated text.
                        char delimiter = m1.Header.ToString().ToUpper().Contains("COMMA") ? ',' : '\t';
                        System.Windows.Clipboard.SetText(SB.Controller.ActiveTextReport.AsDelimitedText(delimiter));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Unable to put the table on the clipboard: " + ex.Message, Controller<ShapeProject, Change>.ProductName, MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Adds context menu items to the report context menu
        /// </summary>
        private static MenuItem MakeMenu(string header, RoutedEventHandler handler, object context = null)
        {
            MenuItem m = new MenuItem() { Header = header, IsEnabled = true };
            m.Click += handler;
            m.DataContext = context;
            return m;
        }

        /// <summary>
        /// Event adds items to ReportView context menu
        /// </summary>
        private void mReportViewer_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var visual = GetContextMenuOwner(e.OriginalSource as DependencyObject);
            if (visual != null && mReportTables != null && mReportTables.Count > 0)
            {
                // If we previously edited menus we must remove them otherwise ghosting occurs
                bool removed = true;
                while (removed)
                {
                    removed = false;
                    // Each removal restarts the scan, because changing Items inside foreach
                    // throws. Any item whose header contains "Remove " or "Copy " is dropped
                    // before the copy item is added again.
                    foreach (var control in ((FrameworkElement)visual).ContextMenu.Items)
                    {
                        if (control is MenuItem)
                        {
                            MenuItem option = control as MenuItem;
                            var head = option.Header.ToString();
                            if (head.Contains("Remove ") || head.Contains("Copy "))
                            {
                                ((FrameworkElement)visual).ContextMenu.Items.Remove(option);
                                removed = true;
                                break;
                            }
                        }
                    }
                }

                var items = ((FrameworkElement)visual).ContextMenu.Items;
                if (items != null)
                {
                    // The header has no "comma", so CopyAllTablesHandler copies tab-delimited
                    // text.
                    items.Add(MakeMenu("Copy Report to Clipboard", CopyAllTablesHandler));
                }
            }

        }

        // Not really sure what this is about, but gets the first object in the heirarchy of a type with a context menu.
        private static DependencyObject GetContextMenuOwner(DependencyObject obj)
        {
            // Walks up the visual tree to the first element that has a context menu. Returns null
            // if none does.
            while (obj != null && !HasContextMenu(obj))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj;
        }

        // Determines if an object has a context menu.
        private static bool HasContextMenu(DependencyObject obj)
        {
            bool ret = false;
            if (obj is FrameworkElement)
            {
                ret = (obj as FrameworkElement).ContextMenu != null;
            }
            else if (obj is FrameworkContentElement)
            {
                ret = (obj as FrameworkContentElement).ContextMenu != null;
            }
            return ret;
        }

        private void mReportViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {            
            // A click with nothing under the mouse clears the active report table.
            if ( mCurrentComponent == null )
            {
                SB.Controller.SetActiveReportTable(null);
                return;
            }

            // We should be getting some table reference here, but apparently not.
            // This cit needs to be the only time the "OnChange" event handler gets called: with a prop change,
            // and with "OnTableSelectionChanged."
            // But apparently it doesn't happen.
            // Well, this STILL needs to be handled correctly. If I HAVE gotten rid of all the poor logic that
            // replicates the tables and stuff for StimulSoft, then I ought to do something more sensible with
            // this chunk. I think it's called above in ShapeBuilder.SelectedTableChange, and I'm not positive
            // this logic is entirely necessary...except perhaps setting the table ("SelectFromReport"), which doesn't happen.
            string name = mCurrentComponent.ToString();

            // mCurrentComponent is going to be "TableTitle 0", or "Graphic # A-Z"
            if (name.Contains("TableTitle"))
            {
                // "TableTitle 0" becomes " 0". int.TryParse accepts the leading space and returns
                // 0.
                name = name.Replace("TableTitle", "");
                int index;
                if (int.TryParse(name, out index))
                {
                    SB.Controller.SetActiveReportTable(mTableNames[index]);
                }
            }
            // or "HeaderText # # # A-Z" or "DataText # # # A-Z"
            else
            {
                int iIndex;

                // Graphic
                if (name.Contains("Graphic") && int.TryParse(name.Substring(7), out iIndex))
                {
                    SB.Controller.SetActiveReportTable(mTableNames[iIndex]);
                }
                // Table
                else if (name.Contains("HeaderText") || name.Contains("DataText"))
                {
                    int tableIndex, columnIndex;
                    if (ParseObjectName(name, out tableIndex, out columnIndex))
                    {
                        SB.Controller.SetActiveReportTable(mTableNames[tableIndex]);
                    }
                }
            }            
        }

        // Determine if cursor is in the report client area...
        // The VB example at this link grossly oversimplifies, but it suggests using the hit test to determine if it is over the right object
        //  http://www.devasp.net/net/articles/display/531.html
        private bool InClientArea(object sender, MouseEventArgs e)
        {
            var r = sender as Stimulsoft.Report.Viewer.StiWpfViewerControl;
            if (r != null)
            {
                // Toss out if its in the title area...
                Point pos = e.GetPosition(r.MainToolBar);
                // Points over the main toolbar are not report clicks.
                if (pos.Y <= r.MainToolBar.ActualHeight)
                {
                    return false;
                }

                // Toss out if it's in the toolbar area
                if (r.FindToolBarVisibility == Visibility.Visible)
                    pos = e.GetPosition(r.FindToolBar);
                else
                    pos = e.GetPosition(r.PageControlToolBar);
                // Adding the scrollbar height makes a point over the horizontal scrollbar count as
                // toolbar area.
                if (r.HorScrollBarVisibility == ScrollBarVisibility.Visible)
                {
                    pos.Y += SystemParameters.HorizontalScrollBarHeight;
                }
                // A y of zero or more means the point is at or below the top of the bottom
                // toolbar.
                if (pos.Y >= 0)
                {
                    return false;
                }

                // Toss out if it on the left side
                pos = e.GetPosition(r.View);
                if (pos.X < 0)
                {
                    return false;
                }

                // Necessary durign Multiple Page Design mode
                foreach (var tool in mReportViewer.MainToolBar.Items)
                {
                    if (tool is System.Windows.Controls.Primitives.ToggleButton)
                    {
                        ToggleButton t = (ToggleButton)tool;
                        if (t.Name.ToLower().Contains("multiplepages"))
                        {
                            if (t.IsChecked.HasValue && t.IsChecked.Value)
                                return false;
                        }
                    }
                }

                // Only allow report clicks through that have page lines or are in the whitespace of the report area between pages
                var hit = VisualTreeHelper.HitTest(r, e.GetPosition(r));
                // Note: IsVisible is a black lie.
                if (hit != null && hit.VisualHit != null && (hit.VisualHit is Stimulsoft.Report.Viewer.StiPageVisual || hit.VisualHit is DrawingVisual))
                {
                    return true;
                }
                return false;
            }
            // Senders other than the viewer control are treated as being in the client area.
            return true;
        }

        /// <summary>
        /// Retrieves table and column indexes from a component name
        /// </summary>
        private static bool ParseObjectName(string text, out int iTable, out int iColumn)
        {
            string sub;
            iTable = 0;
            iColumn = 0;
            // "SubHeaderText" has to be stripped before "HeaderText", or "Sub" would be left in
            // front of the numbers.
            sub = text.Replace("SubHeaderText", "");
            sub = sub.Replace("HeaderText", "");
            sub = sub.Replace("DataText", "");

            // Example: "DataText 2 5" becomes " 2 5" after the replacements. The last space is at
            // 2, so " 2" gives table 2, and the remainder " 5" gives column 5. The leading space
            // is what makes iSpace > 0 true.
            int add = 0;
            int iSpace = sub.LastIndexOf(' ');
            if (iSpace > 0 && int.TryParse(sub.Substring(0, iSpace), out add))
            {
                iTable = add;
                sub = sub.Remove(0, iSpace);
                add = 0;
                if (int.TryParse(sub, out add))
                {
                    iColumn = add;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handler for *changing* the currently selected table. It doesn't actually select it.
        /// </summary>
        private void mReportViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // While the right button is held, the component under the mouse is left unchanged, so
            // the context menu acts on what was there when the button was pressed.
            if (e.RightButton == MouseButtonState.Pressed)
                return;

            mCurrentComponent = null;
            Point pos = e.GetPosition(mReportViewer);
            Stimulsoft.Report.Viewer.StiPageVisual page = mReportViewer.InputHitTest(pos) as Stimulsoft.Report.Viewer.StiPageVisual;

            if (page != null)
            {
                pos = e.GetPosition(page);
                int i = mReportViewer.View.Children.IndexOf(page);

                // Code to account for blank areas between pages in the report generated by OnBeforePrint etc
                if (i > mReport.RenderedPages.Count - 1)
                    i = mReport.RenderedPages.Count - 1;

                if (i >= 0 && i < mReport.RenderedPages.Count)
                {
                    StiPage currentPage = mReport.RenderedPages[i];
                    // Converts from displayed pixels to report units. A page 850 wide shown at 425
                    // px gives a factor of 2, so (100, 50) maps to (200, 100) minus the left and
                    // top margins.
                    double factor = currentPage.PageWidth / page.ActualWidth;
                    Point newPos = new Point(pos.X * factor - currentPage.Margins.Left, pos.Y * factor - currentPage.Margins.Top);
                    mCurrentComponent = currentPage.GetComponentInPoint(newPos.X, newPos.Y);
                }
            }
        }

        private void mReportViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!InClientArea(sender, e))
            {
                return;
            }
            // Marking the press handled stops the viewer's own click handling. Table selection
            // happens on button up.
            e.Handled = true;
        }

        private void mReportViewer_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(MouseButtonEventHandler)))
            {
                IReportTable table = e.Data.GetData(typeof(IReportTable)) as IReportTable;
                if (table != null)
                {
                    SB.Controller.ActiveReportRemoveTable(table);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Prints a report to printer
        /// </summary>
        public void Print()
        {
            if (mReport != null)
            {
                // After printing, the printer settings are updated from Printers.
                mReport.Print(true);
            }

            // The damn StimulSoft does not respect the printer's margins, and prints right out of the printable area.
            // So we fix it after the fact as best we can.
            Printers.UpdatePrinterSettings();
        }

        private void mReportViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        static void InitializeViewerSettings()
        {
            // Set Stimulsoft Preferences
            StiOptions.Viewer.Windows.ShowBookmarksPanel = false;
            StiOptions.Viewer.Windows.ShowVertScrollBar = true;
            StiOptions.Viewer.Windows.ScrollToEditableComponent = true; // "A value which indicates whether to scroll report viewer to editable component (if exists) after opening a page."
            StiOptions.Viewer.ShowHyperlinkToolTip = false;
            StiOptions.Viewer.ShowSuperToolTip = false;
            StiOptions.Appearance.ShowTooltipsHelp = false;
            StiOptions.Viewer.Windows.ShowPageDesignButton = false;
            StiOptions.Viewer.Windows.ShowPageNewButton = false;
            StiOptions.Viewer.Windows.ShowPageDeleteButton = false;
            StiOptions.Viewer.Windows.ShowPageNewButton = false;
            StiOptions.Viewer.DisableShortcutInViewer = true;
            StiOptions.Viewer.Windows.ShowEditorTool = false;
            StiOptions.Viewer.Windows.ShowSaveDocumentFileButton = false;
            StiOptions.Viewer.Windows.ShowSendEMailButton = false;
            StiOptions.Viewer.Windows.ShowParametersButton = false;
            StiOptions.Viewer.Windows.ShowThumbsButton = false;
            StiOptions.Viewer.Windows.ShowThumbsPanel = false;
            StiOptions.Viewer.Windows.ShowFindTool = false;

            StiOptions.Viewer.Windows.Exports.ShowOdt = false;
            StiOptions.Viewer.Windows.Exports.ShowData = false;
            StiOptions.Viewer.Windows.Exports.ShowOds = false;

            StiOptions.Engine.HideExceptions = true;

            // Set the export resolution for all formats
            StiSettings.Load();
            StiSettings.Set("StiWord2007ExportSetupControl", "UsePageHeadersAndFooters", false);
            StiSettings.Set("StiImageGroupExportSetupControl", "ImageResolution", 5);
            StiSettings.Set("StiWord2007ExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiPdfExportSetupControl", "ImageResolution", 4);
            StiSettings.Set("StiExcelGroupExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiCsvExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiDbfExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiHtmlGroupExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiHtml5ExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiOdsExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiOdtExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("StiRtfExportSetupControl", "ImageResolution", 6);
            StiSettings.Set("xpsExportSetupControl", "ImageResolution", 6);
            StiSettings.Save();
        }

        /// <summary>
        /// Returns the customer logo image
        /// </summary>
        static Image CustomerLogoImage
        {
            get
            {
                // The path from the preference wins. Otherwise ReportLogo.png is tried, then
                // ReportLogo.jpg, in the customer folder. The result is null if none exists.
                string file = BaseTextReport.CustomImageFilePath.Text;
                if (string.IsNullOrEmpty(file))
                {
                    file = DataFolders.GetCustomerFilePath("ReportLogo.png");
                    if (!File.Exists(file))
                        file = DataFolders.GetCustomerFilePath("ReportLogo.jpg");
                }
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    return Image.FromFile(file);
                return null;
            }
        }

        static Bitmap GetCustomerLogo( int height, int width)
        {
            Image image = CustomerLogoImage;
            if (image != null)
            {
                //get scale to fit
                double aspect = (double)image.Width / (double)image.Height;
                int newW, newH;
                // Fits inside the box while keeping the aspect ratio. A 400x100 logo in a 500x120
                // box gives 480x120. In a 300x120 box it gives 300x75.
                if ((double)width / (double)height > aspect)
                {
                    newW = (int)(aspect * height);
                    newH = height;
                }
                else
                {
                    newW = width;
                    newH = (int)((double)width / aspect);
                }

                return new Bitmap(image, newW, newH);
            }

            return null;
        }
        
        StiPageFooterBand CreatePageFooter(StiPage page)
        {
            StiText SBNameText = new StiText();
            SBNameText.DisplayRectangle = new Stimulsoft.Base.Drawing.RectangleD(0, 10, page.Width / 2, 15);
            SBNameText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
            SBNameText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
            SBNameText.Text = Product.Information.ProductBuild;
            SBNameText.Name = "FooterSBName";
            SBNameText.Font = footerFont;

            StiText IXRARIXWebText = new StiText();
            IXRARIXWebText.DisplayRectangle = new Stimulsoft.Base.Drawing.RectangleD(0, 25, page.Width / 2, 15);
            IXRARIXWebText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Left;
            IXRARIXWebText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
            IXRARIXWebText.Text = "www.vendor.example";
            IXRARIXWebText.Name = "FooterIXRARIXWebName";
            IXRARIXWebText.Font = footerFont;

            StiText textPageNumberText = new StiText();
            textPageNumberText.DisplayRectangle = new Stimulsoft.Base.Drawing.RectangleD(page.Width / 2, 10, page.Width / 2, 30);
            textPageNumberText.Text = "{PageNofM}";
            textPageNumberText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            textPageNumberText.VertAlignment = Stimulsoft.Base.Drawing.StiVertAlignment.Bottom;
            textPageNumberText.Name = "FooterText";

            StiPageFooterBand FooterBand1 = new StiPageFooterBand(
                new Stimulsoft.Base.Drawing.RectangleD(0, page.Height - 40, page.Width, 40));
            // This name must match the lookup in GenerateReport.
            FooterBand1.Name = "PageFooterBand";
            FooterBand1.Components.Add(SBNameText);
            FooterBand1.Components.Add(IXRARIXWebText);
            FooterBand1.Components.Add(textPageNumberText);

            return FooterBand1;
        }

        StiPageHeaderBand CreatePageHeader(StiPage page)
        {
            // With a header height preference of 1.2 this gives 120. Rows are then 24 tall and
            // start 19.2 apart (0, 19.2, 38.4, 57.6), so they overlap by 4.8 and the last ends at
            // 81.6.
            double textHeight = headerHeight * 100; // height will be the whole band, 40 px per
            StiPageHeaderBand HeaderBand1 = new StiPageHeaderBand();
            HeaderBand1.Height = textHeight;
            HeaderBand1.Width = page.Width;
            // This name must match the lookup in GenerateReport.
            HeaderBand1.Name = "PageHeaderBand";
            int index = 0;
            double textIncrement = textHeight / 5; // 8 px
            double continueIncrement = textIncrement / 1.25;
            double pageWidth = page.PageWidth - page.Margins.Right - page.Margins.Left; // Width of the printable report area

            // The logo fits in a box as high as the header and two thirds of the printable width,
            // e.g. 500 wide for 750.
            var logo = GetCustomerLogo((int)textHeight, (int)(pageWidth / 1.5));
            if ( logo != null ) // logo in left corner
            {
                StiImage image = new StiImage(new Stimulsoft.Base.Drawing.RectangleD(0, 0, logo.Width, textHeight));
                image.Image = logo;
                image.Name = "HeaderLogo";
                HeaderBand1.Components.Add(image);
            }
            
            StiText CompanyHeaderText = new StiText(
                new Stimulsoft.Base.Drawing.RectangleD(0,
                    index * continueIncrement,
                    pageWidth,
                    textIncrement));
            CompanyHeaderText.Text = LicenseeInformation.Company;
            // Header text is right-aligned across the full width, which leaves the left corner for
            // the logo.
            CompanyHeaderText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            CompanyHeaderText.Name = "CompanyHeader";
            CompanyHeaderText.Font = headerFont;
            HeaderBand1.Components.Add(CompanyHeaderText);
            index++;

            StiText EngineerHeaderText = new StiText(
                new Stimulsoft.Base.Drawing.RectangleD(
                    0,
                    index * continueIncrement,
                    pageWidth,
                    textIncrement));
            EngineerHeaderText.Text = LicenseeInformation.Engineer;
            EngineerHeaderText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            EngineerHeaderText.Name = "EngineerHeader";
            EngineerHeaderText.Font = headerFont;
            HeaderBand1.Components.Add(EngineerHeaderText);
            index++;

            StiText TitleHeaderText = new StiText(
                new Stimulsoft.Base.Drawing.RectangleD(
                    0,
                    index * continueIncrement,
                    pageWidth,
                    textIncrement));
            TitleHeaderText.Text = IXRARIX.Core.Utility.StringHelpers.ShortenPathname(SB.Controller.FullFileNameAndPath, 75);
            TitleHeaderText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            TitleHeaderText.Name = "TitleHeader";
            TitleHeaderText.Font = headerFont;
            HeaderBand1.Components.Add(TitleHeaderText);
            index++;

            StiText DateHeaderText = new StiText(
                new Stimulsoft.Base.Drawing.RectangleD(
                    0,
                    index * continueIncrement,
                    pageWidth,
                    textIncrement));
            // "f" is the full date with short time in the current culture.
            DateHeaderText.Text = System.DateTime.Now.ToString("f");
            DateHeaderText.HorAlignment = Stimulsoft.Base.Drawing.StiTextHorAlignment.Right;
            DateHeaderText.Name = "DateHeader";
            DateHeaderText.Font = headerFont;
            HeaderBand1.Components.Add(DateHeaderText);

            return HeaderBand1;
        }

        /// <summary>
        /// Called after report generation. Sets the location of each panel to compress the tables.
        /// </summary>
        void AdjustTables()
        {
            IProgramTextReport report = SB.Controller.ActiveTextReport;
            if (report == null)
                return;

            // If there aren't side by side tables, there is nothing to do.
            if (!report.HasSideBySideTables)
                return;

            // For each panel, this method returns the left/top coordinates the sub forms should be rendered in.
            // Its iterative, and in particular relies heavily on the code below to assign the dimensions to the subcomponents.
            // All of the dimensions below are calculated based of the RENDERED heights of the tables.
            IReadOnlyList<TableLocation> repositioned = TableArranger.Arrange(ArrangeInput(), mPrintablePageHeight, PageWidth());
            foreach (var x in repositioned)
            {
                StiComponent sub = GetSti(x.Table);

                sub.Top = x.Top;
                sub.Left = x.Left;
            }
        }

        /// <summary>
        /// Creates the input to the arrange function.
        /// </summary>
        IReadOnlyList<TableLocation> ArrangeInput()
        {
            return mReportTables.Where(table => mPanelIDs.ContainsKey(table)).Select(table =>
            {
                // Only tables with an entry in mPanelIDs are arranged. Each of those also has an
                // entry in both height dictionaries.
                int panelID = mPanelIDs[table];
                // 15 is added as horizontal room between tables, and 7 below the header height.
                var width = GetSti(table).Width + 15;
                return new TableLocation(table, mPanelHeights[panelID], width, mTableHeaderHeights[panelID] + 7, 0, 0);
            }).ToList();
        }

        /// <summary>
        /// Looks up the Stimulsoft report panel corresponding to a given IReportTable
        /// </summary>
        private StiComponent GetSti(IReportTable table)
        {
            // Depends on the "Panel" + ID naming from AddTable.
            return mReport.CompiledReport.GetComponentByName(string.Format("Panel{0}", mPanelIDs[table]));
        }

        /// <summary>
        /// Returns the printable page width.
        /// </summary>
        double PageWidth()
        {
            var page = mReport.Pages[0];
            return page.PageWidth - page.Margins.Left - page.Margins.Right;
        }
        private void mReportViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        #endregion
        #region REGION: PDF create without showing the preview
        /// <summary>
        /// Creates a PDF from the report
        /// </summary>
        /// <param name="path">Filepath for auto-generated PDF</param>
        /// <returns>Error message</returns>
        public string SaveAsPDF(string path)
        {
            try
            {
                // The report is regenerated before export, so the PDF reflects the current project
                // even if the preview was never shown. Returns null on success, or the error
                // message.
                this.GenerateReport();
                StiPdfExportSettings settings = new StiPdfExportSettings();
                // Images are exported at 300 dpi.
                settings.ImageResolution = 300F;
                this.mReport.ExportDocument(StiExportFormat.Pdf, path, settings);
            }
            catch (Exception ex)
            {
                return "Export failed: " + ex.Message;
            }
            return null;
        }
        #endregion
    }
}
