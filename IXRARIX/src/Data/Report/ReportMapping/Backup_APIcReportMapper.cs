using System;
using System.Collections.Generic;
using IXRARIX.Data.Report.ReportMapping;

namespace IXRARIX.Data.Report.ReportMapping
{
    /// <summary>
    /// Packing surface on which images are placed as rectangles to build one combined sprite.
    /// </summary>
    public interface ICanvas
    {
        /// <summary>
        /// Custom object to represent size of canvas in unlimited dimensions
        /// </summary>
        int UnlimitedSize { get; }

        /// <summary>
        /// Set the canvas size to specific dimensions.
        /// </summary>
        /// <param name="canvasWidth"></param>
        /// <param name="canvasHeight"></param>
        void SetCanvasDimensions(int canvasWidth, int canvasHeight);
        /// <summary>
        /// Attempt to add rectangle to canvas.  If doesn't fit, canvas size
        /// remains unchanged.
        /// </summary>
        /// <param name="rectangleWidth"></param>
        /// <param name="rectangleHeight"></param>
        /// <param name="rectangleXOffset"></param>
        /// <param name="rectangleYOffset"></param>
        /// <param name="lowestFreeHeightDeficit"></param>
        /// <returns></returns>
        bool AddRectangle(int rectangleWidth, int rectangleHeight, out int rectangleXOffset, out int rectangleYOffset, out int lowestFreeHeightDeficit);
        /// <summary>
        /// Copies counters into the stats object passed in, which the caller supplies and owns.
        /// </summary>
        void GetStatistics(ICanvasStats canvasStats);
    }
    /// <summary>
    /// Counters gathered while packing, used to compare runs of the mapper.
    /// </summary>
    public interface ICanvasStats
    {
        /// <summary>
        /// Total number of attempts to add rectangles (both failures and successes)
        /// </summary>
        int RectangleAddAttempts { get; set; }
        /// <summary>
        /// Number of free-space cells created while packing.
        /// </summary>
        int NbrCellsGenerated { get; set; }
        /// <summary>
        /// Sometimes an alteration of canvas height will help pack squarish things into more constrained horizontal space.
        /// </summary>
        int LowestFreeHeightDeficit { get; set; }
    }

    /// <summary>
    /// Size of one image to be packed.
    /// </summary>
    public interface IImageInfo
    {
        /// <summary>
        /// Pixel width of the image.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Pixel height of the image.
        /// </summary>
        int Height { get; }
    }

    /// <summary>
    /// An image together with its placed top-left position in the sprite.
    /// </summary>
    public interface IMappedImageInfo
    {
        /// <summary>
        /// Left offset within the sprite.
        /// </summary>
        int X { get; }

        /// <summary>
        /// Top offset within the sprite.
        /// </summary>
        int Y { get; }
        /// <summary>
        /// Source image, which gives the size of the placed rectangle.
        /// </summary>
        IImageInfo ImageInfo { get; }
    }

    /// <summary>
    /// A mapper that also reports statistics and packs to a given canvas width.
    /// </summary>
    public interface IMapperReturningStats<S> : IMapper<S> where S : class, ISprite, new()
    {
        /// <summary>
        /// Packs the images within the given width and adds counters to mapperStats.
        /// </summary>
        S Mapping(IEnumerable<IImageInfo> images, IMapperStats mapperStats, int width);
    }

    /// <summary>
    /// Totals over the candidate sprites tried by a mapper.
    /// </summary>
    public interface IMapperStats
    {
        /// <summary>
        /// Candidate sprites in which the images did not fit.
        /// </summary>
        int CandidateSpriteFails { get; set; }
        /// <summary>
        /// All candidate sprites tried. The successful ones equal this minus CandidateSpriteFails.
        /// </summary>
        int CandidateSpritesGenerated { get; set; }
        /// <summary>
        /// Total of all canvas RectangleAddAttempts.
        /// </summary>
        int CanvasRectangleAddAttempts { get; set; }
        /// <summary>
        /// Total of all canvas NbrCellsGenerated.
        /// </summary>
        int CanvasNbrCellsGenerated { get; set; }
    }

    /// <summary>
    /// Packs a set of images into one sprite. S needs a parameterless constructor so the mapper can
    /// create it.
    /// </summary>
    public interface IMapper<S> where S : class, ISprite, new()
    {
        /// <summary>
        /// Returns the packed sprite that holds every image.
        /// </summary>
        S Mapping(IEnumerable<IImageInfo> images);
    }
    /// <summary>
    /// Result of packing: overall size together with where each image was placed.
    /// </summary>
    public interface ISprite
    {
        /// <summary>
        /// Total width that covers every mapped image.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Total height that covers every mapped image.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Width times height, for example 100 by 40 gives 4000, used to pick the smallest
        /// candidate.
        /// </summary>
        int Area { get; }
        /// <summary>
        /// Mutable list. Use AddMappedImage so any stored size stays in step.
        /// </summary>
        List<IMappedImageInfo> MappedImages { get; }
        /// <summary>
        /// Records a placed image. Width and Height must then cover it.
        /// </summary>
        void AddMappedImage(IMappedImageInfo mappedImage);
    }
}

namespace IXRARIX.Data.Report
{
    /// <summary>
    /// One table in a text report. It is generated from the model and shown, exported or nested.
    /// </summary>
    public interface IReportTable
    {
        /// <summary>
        /// User defined title that appears at the top of the table.
        /// This can be set by the user.
        /// </summary>
        string Title { get; }
        /// <summary>
        /// The title that appears in other lists of tables, or when the table
        /// is in a new report.
        /// </summary>
        string DefaultTitle { get; }
        /// <summary>
        /// User defined footnote that appears at the bottom of the table.
        /// This can be set by the user.
        /// </summary>
        string Footnote { get; }
        /// <summary>
        /// Returns a fresh copy with default settings, which differs from this instance once the
        /// user has customised it.
        /// </summary>
        ReportTable CloneDefault();
        /// <summary>
        /// A description of the table that appears in the choice panel of
        /// the report dialog and on the summary or the report
        /// </summary>
        string Description { get; }
        /// <summary>
        /// The derived type of report table.  The type of BaseData that this
        /// table represents.
        /// </summary>
        Type DataType { get; }
        /// <summary>
        /// Test if the row type of this table is T
        /// </summary>
        /// <param name="T"></param>
        /// <param name="allowIsDerivedFrom"></param>
        /// <returns></returns>
        bool TableContains(Type T, bool allowIsDerivedFrom);
        /// <summary>
        /// The group in which this type of table is grouped The dialog uses
        /// this member with the IsPrimary member in order to display the
        /// choice tab tree
        /// </summary>
        TableGroup Group { get; }
        /// <summary>
        /// Part of the determination of whether the table is available
        /// </summary>
        bool IsPrimary { get; }
        /// <summary>
        /// Restrict the table to not be generated in the case of a product report.
        /// </summary>
        bool IsAvailableForProductLevel { get; }
        /// <summary>
        /// Determines whether the table will have input vales  echoed in
        /// results tables
        /// </summary>
        bool EchoInput { get; }
        /// <summary>
        /// Determines what properties will be suppressed from columns It is
        /// not yet decided how we will use this.I.e., when generating a
        /// table,
        /// </summary>
        Conciseness ConcisenessLevel { get; }
        /// <summary>
        /// Determines whether the table will show results at mid planes,
        /// top planes, bottom planes, or at all stress points. If .AllPlanes
        /// is used then a group of four rows will be generated for each
        /// member.  Depending upon the ResultScope, this table may be shown
        /// or not.
        /// </summary>
        PlaneFilter PlatePlaneFilter { get; }
        /// <summary>
        /// Whether the choice of table needs a plane filter.  This filter
        /// generally only applies to stress results tables.
        /// </summary>
        bool NeedsPlaneFilter { get; }
        /// <summary>
        /// Whether the table should cause a page break before itself if
        /// placed within a multi-table report section.
        /// </summary>
        bool PageBreakBefore { get; }
        /// <summary>
        /// Remove the rows of the table since they are no longer needed.
        /// </summary>
        void ClearRows();
        /// <summary>
        /// Generate the rows of the table.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        bool Generate(ITextReport report);
        /// <summary>
        /// Whether the data aligns with the top of the header cell.  Most
        /// are, but not all.
        /// </summary>
        bool DataAlignTop { get; }
        /// <summary>
        /// Whether to display any column headers on the table or not
        /// </summary>
        bool ShowColumnHeaders { get; }
        /// <summary>
        /// White vs black column headers in FAD style reports
        /// </summary>
        bool WhiteColumnHeaders { get; }
        /// <summary>
        /// An ordered list of the columns that are allowed for this type of
        /// table. It is static
        /// </summary>
        IReadOnlyList<ITableColumn> AvailableColumns { get; }
        /// <summary>
        /// Used by the choice dialog to initialize the included column list
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        bool IsColumnIncluded(ITableColumn column);
        /// <summary>
        /// Used by the choice dialog to initialize the included column list
        /// </summary>
        /// <param name="availbleIndex"></param>
        /// <returns></returns>
        bool IsColumnIncluded(int availbleIndex);
        /// <summary>
        /// Generates a list of columns that are allowed to be shown. This is
        /// a subset of the standard columns. It is used by the choice dialog
        /// to facilitate the Include and Exclude buttons. Multiple, non
        /// contiguous selection is supported
        /// </summary>
        IReadOnlyList<ITableColumn> IncludedColumns { get; }
        /// <summary>
        /// Provides a list of all columns which may be sorted
        /// </summary>
        int SortColumn { get; }
        /// <summary>
        /// Whether the sort order for the report is ascending or descending
        /// </summary>
        ColumnSortOrder SortOrder { get; }
        /// <summary>
        /// Toggles the sort order from ascending to descending.
        /// </summary>
        void ToggleSortOrder();
        /// <summary>
        /// The result scope of certain tables may be too large if all values
        /// are printed.  This determines if the filter for extremes is
        /// available
        /// </summary>
        bool CouldShowExtremesOnly { get; }
        /// <summary>
        /// Flag to denote whether to show all results, varying individual
        /// member combos or conditions, or to only show envelopes
        /// </summary>
        ExtremeFilter ExtremeFilter { get; }
        /// <summary>
        /// Many table may generate four results per member.  This number
        /// will depend upon the plane selection.  This flag is used to
        /// double check that accordingly.
        /// </summary>
        int MemberResultLocations { get; }

        /// <summary>
        /// Determines whether this table would produce members for the
        /// current conditions set
        /// For example, a project wide load table will report false if this chosen load case is not in the
        /// list of cases to be shown In this way, the system doesn't show empty tables.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        bool WouldGenerateRows(ITextReport report);
        /// <summary>
        /// Determines whether there are any rows generated.  If not, then the
        /// system won't display this table.
        /// </summary>
        bool HaveGeneratedRows { get; }
        /// <summary>
        /// Indicates how many rows would be generated were we to read them.
        /// This property is used by the choice dialog so that we can determine
        /// whether a table might have too many rows that would preclude it
        /// from being displayed into a word document It does not make sense
        /// to generate the rows GetRows actually generates the data cells, so
        /// when we do read them for real, we waste time.
        /// </summary>
        int GeneratedRowCount { get; }
        /// <summary>
        /// A derived table class will need to override the Generate member.
        /// Then it adds an override for Rows as well.  This allows the system
        /// to access the generated table values. It is not clear at present
        /// whether there is a reason to expect that the rows of cells are
        /// derived in a different manner from the default.
        /// </summary>
        IReadOnlyList<TableRow> GeneratedRows { get; }
        /// <summary>
        /// Access the generated table cell at a given row and
        /// column.GetGeneratedRows()[row, col];
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        TableCell GeneratedCell(int row, int col);
        /// <summary>
        /// Allows the system to get record counts for this table in order to
        /// preempt unintended consequences of a user trying to generate a
        /// table that might cause a system slow down.
        /// </summary>
        /// <param name="forReportViewer"></param>
        /// <param name="maximumRowCount"></param>
        /// <returns></returns>
        System.Data.DataTable AsDataTable(bool forReportViewer, int maximumRowCount);
        /// <summary>
        /// We are currently using Dynamic Report Maker for CSV reports.  It
        /// works on tables and cells. This is part of that workaround
        /// </summary>
        /// <param name="report"></param>
        /// <param name="delim"></param>
        /// <returns></returns>
        string AsDelimitedText(ITextReport report, char delim);
        /// <summary>
        /// Indicates whether a particular object would act as a row in the table
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool RowsContain(IBaseData obj);
        /// <summary>
        /// A subtable does not create a section title 
        /// </summary>
        bool IsSubTable { get; }
        /// <summary>
        /// Sometimes when tables are placed side by side, they need to shrink horizontally.
        /// </summary>
        bool IsCompressedHorizontally { get; }
        /// <summary>
        /// Length of horizontal allowance.
        /// </summary>
        TableWidthType WidthType { get; }
        /// <summary>
        /// When multiple tables appear on the same line, this value is greater than zero.
        /// </summary>
        int GroupingID { get; }
        /// <summary>
        /// Whether there is a table embedded in this cell
        /// </summary>
        bool HasSubTables { get; }
        /// <summary>
        /// In the event the IsSubtable is true, this will give ust the parent table
        /// If the IsSubtable is false, this should give us an empty IEnumerable
        /// </summary>
        IReportTable ParentTable { get; }
        /// <summary>
        /// Retrieves the sub reports of a table.
        /// </summary>
        IEnumerable<IReportTable> SubTables { get; }
    }
    /// <summary>
    /// The type of interface that is used to describe a column of a table.
    /// </summary>
    public interface ITableColumn
    {
        /// <summary>
        /// The main header string
        /// </summary>
        string Header { get; }
        /// <summary>
        /// The text that appears in a tool tip for this column
        /// </summary>
        string TipText { get; }
        /// <summary>
        /// sub header that helps to explain table
        /// </summary>
        string SubHeader { get; }
        /// <summary>
        /// Helps to determine which formatter to use.
        /// </summary>
        ColumnType ColumnType { get; }
        /// <summary>
        /// Physical units type helps us identify which formatter and limits
        /// to use
        /// </summary>
        Core.Units.ETUnit UnitType { get; }
        /// <summary>
        /// Indicates whether this column is included by default.  Not every
        /// column is included by default.
        /// </summary>
        bool IsDefaultColumn { get; }
        /// <summary>
        /// If false, this column will never provide a max and min value in a subtable.
        /// </summary>
        bool AllowsExtremes { get; }

        /// <summary>
        /// Returns a textualize value for a given double value
        /// (used to produce a row of cells from an object)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string PhysicalText(double value);
        /// <summary>
        /// Share of the table width taken by this column, for example 0.25 for a quarter.
        /// </summary>
        double TableFractionWidth { get; }
        /// <summary>
        /// Whether this column left, center, or right justifies itself.
        /// </summary>
        Justification Justification { get; }
    }

    /// <summary>
    /// The main interface of the Report class
    /// </summary>
    public interface ITextReport
    {
        /// <summary>
        /// Public Name of the report.  This is used to retrieve the report from disk, and display it in the GUI.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Public status of the report.
        /// </summary>
        ReportStatus Status { get; }
        /// <summary>
        /// The report is a special version of a previously created one that the customer wants to use as a template for all of his work.
        /// </summary>
        bool IsCustomerStyle { get; }
        /// <summary>
        /// How objects of type T are filtered in result tables. With ShowNameMatch,
        /// NameFilterString supplies the pattern.
        /// </summary>
        ModelObjectFilter Filter<T>();
        /// <summary>
        /// The string used for filtering table results by name
        /// </summary>
        /// <typeparam name="T">the type for this filter</typeparam>
        /// <returns></returns>
        string NameFilterString<T>();
        /// <summary>
        /// The current filtering for unnamed objects
        /// Filtering is type based and has nothing to do with the table type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        UnnamedObjectFilter UnnamedFilter<T>();
        /// <summary>
        /// Access to the filtering, type based
        /// of service cases.
        /// </summary>
        IReadOnlyList<string> ServiceCaseNameFilter { get; }
        /// <summary>
        /// Names of result cases to show, which limits rows in the result tables.
        /// </summary>
        IReadOnlyList<string> ResultCaseNameFilter { get; }

        /// <summary>
        /// Tracks the complete list of currently available tables.  Some tables might not be available, such as truss stress if there are no trusses present.
        /// </summary>
        IReadOnlyList<IReportTable> AvailableTables { get; }
        /// <summary>
        /// Tracks the list of all tables that are currently included in the report.
        /// </summary>
        IReadOnlyList<IReportTable> IncludedTables { get; }
        /// <summary>
        /// True when settings have changed since the tables were last generated.
        /// </summary>
        bool NeedsGeneration { get; }

        /// <summary>
        /// Table that is currently selected in the report dialog, and may be null.
        /// </summary>
        IReportTable SelectedTable { get; }

        /// <summary>
        /// Test whether the filterable type represents a server case
        /// </summary>
        /// <param name="t">The type to check</param>
        /// <returns></returns>
        bool ContainsFilterableType(Type t);
        /// <summary>
        /// Allows the report engine to determine whether double wide tables need to be compressed in the case of a product output.
        /// </summary>
        bool HasSideBySideTables { get; }

        /// <summary>
        /// Convert all data into text for a CSV file
        /// </summary>
        /// <param name="delim"></param>
        /// <returns></returns>
        string AsDelimitedText(char delim);
        /// <summary>
        /// Does this table have any rows referring to the object passed
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool Show<T>(T obj) where T : BaseData;
    }
}
