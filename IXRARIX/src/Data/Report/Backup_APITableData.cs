namespace IXRARIX.Data.Report
{
    /// <summary>
    /// Combinations of maxima and minima
    /// </summary>
    public enum Included
    {
        /// <summary>
        /// Maximum described by largest number for forces and moments and least number to discriminate near zeros.  And all other results will be computed at that same location
        /// </summary>
        MaxAndMin = 0,
        /// <summary>
        /// Each combination will provide a stress that is directional so that the maximum for that combination is at the stress direction that produced that result.
        /// </summary>
        Max = 1,
        /// <summary>
        /// Each combination will provide a stress that is directional so that the minimum for that combination is at the stress direction that produced that result.
        /// </summary>
        Min = 2,
        /// <summary>
        /// Will produce a maximum in either the direction of or the opposite direction from (along any given axis) the vectorial sum of loads.
        /// </summary>
        MaxAndMinIfSignChanges = 3,
        /// <summary>
        /// Maximum, minimum, and in any results for design calculations where the bending is uncertain, the maximum along each axis of the combinations, and the minimum along each axis of the combination.  Non-directional values are reported as positives.
        /// </summary>
        Extreme = 4
    }
    #region Enumerations

    #region Scale-free enumerations

    /// <summary>
    /// Specifies the subset of results using maxima and minima.
    /// </summary>
    public enum ExtremeType
    {
        /// <summary>
        /// Take the minimums only
        /// </summary>
        Low,
        /// <summary>
        /// Take the maximums only
        /// </summary>
        High,
        /// <summary>
        /// Take both
        /// </summary>
        None
    }

    /// <summary>
    /// Column header type. Affects drawing of the header, and the way columns are auto calculated
    /// </summary>
    public enum Justification
    {
        /// <summary>
        /// The header text is center justified, and so is the text in cells below
        /// </summary>
        Center = 1,
        /// <summary>
        /// The header text is left justified and so is the text in the cells below
        /// </summary>
        Left = 0,
        /// <summary>
        /// The header text is right justified, and so is the text in cells below
        /// </summary>
        Right = 2
    }

    /// <summary>
    /// Where a report is stored, which also decides whether it is an editable style or a built-in
    /// one.
    /// </summary>
    public enum ReportStatus
    {
        /// <summary>
        /// unsaved
        /// </summary>
        Unsaved,
        /// <summary>
        /// found in project/reports
        /// </summary>
        ProjectReport,
        /// <summary>
        /// found in data/reports/style
        /// </summary>
        CustomerStyle,
        /// <summary>
        /// found in data/templates/reports
        /// </summary>
        IXRARIXStyle,
        /// <summary>
        /// system reports
        /// </summary>
        SystemReport
    }
    #endregion
    #region Data Types

    /// <summary>
    /// Generic table column types.  There are three right now.
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// Number with units. Double Data type
        /// </summary>
        Physical,
        /// <summary>
        /// Whole Numbers without units.  Int Data Type.
        /// </summary>
        Integer,
        /// <summary>
        /// Text. String Data Type
        /// </summary>
        Text
    }
    #endregion
    #region ColumnType and Formatter selection
    /// <summary>
    /// How many columns a table shows, from the fewest to the most.
    /// </summary>
    public enum Conciseness
    {
        /// <summary>
        /// Fewest columns.
        /// </summary>
        Summary,
        /// <summary>
        /// Standard set of columns.
        /// </summary>
        Typical,
        /// <summary>
        /// All columns.
        /// </summary>
        Verbose
    }
    #endregion
    #endregion
    #region IEReportTableFramework

    /// <summary>
    /// Used to describe the style of report. Some report style have two small tables side by side.  These tables might be profiles, might be loads... etc. This value governs how the width is affected and what tables might be displayed side by side.
    /// </summary>
    public enum TableWidthType
    {
        /// <summary>
        /// Takes the whole page width.
        /// </summary>
        Full,
        /// <summary>
        /// Half width, so that two tables can share a line.
        /// </summary>
        Half,
        /// <summary>
        /// A third of the width.
        /// </summary>
        Third,
        /// <summary>
        /// Two thirds of the width, paired with a Third table.
        /// </summary>
        TwoThirds
    }
    /// <summary>
    /// Enumerates whether a table is sorted in ascending or descending order based on the sort column.
    /// </summary>
    public enum ColumnSortOrder
    {
        /// <summary>
        /// from low to high
        /// </summary>
        Ascending,
        /// <summary>
        /// from high to low
        /// </summary>
        Descending 
    }

    /// <summary>
    /// Report tables are grouped into a few main groups for organization
    /// </summary>
    public enum TableGroup
    {
        /// <summary>
        /// Tables in this group have information about the model.
        /// </summary>
        Model,
        /// <summary>
        /// This group is data about the loads on the structure.
        /// </summary>
        Loads,
        /// <summary>
        /// This group is mostly about the project information and summaries.
        /// </summary>
        Project,
        /// <summary>
        /// This group displays the results of the analysis in text form
        /// </summary>
        Results,
        /// <summary>
        /// This group displays the results of design codes in text form
        /// </summary>
        Design,
        /// <summary>
        /// This group displays bitmaps of the results
        /// </summary>
        Graphic
    }

    /// <summary>
    /// Specifies how to treat objects with unspecified names which could thus match any filter
    /// </summary>
    public enum UnnamedObjectFilter
    {
        /// <summary>
        /// all unnamed objects are shown
        /// </summary>
        ShowAll,
        /// <summary>
        /// Only unnamed objects that are marked as selected show up in the table
        /// </summary>
        ShowSelected
    }

    /// <summary>
    /// Specifies how to filter tables that show results by what object it refers to.
    /// </summary>
    public enum ModelObjectFilter
    {
        /// <summary>
        /// All
        /// </summary>
        ShowAll,
        /// <summary>
        /// Only objects marked as selected appear in the table
        /// </summary>
        ShowSelected,
        /// <summary>
        /// Only items with matching names are shown
        /// </summary>
        ShowNameMatch
    }
    #endregion
    /// <summary>
    /// Denotes at which plane a plate stress is generated
    /// </summary>
    public enum PlaneFilter
    {
        /// <summary>
        /// Only mid plane calculations are performed
        /// </summary>
        MidPlane,
        /// <summary>
        /// Only mid and top plane calculations paerformed
        /// </summary>
        TopFace,
        /// <summary>
        /// Only mid and bottom plane values are returned
        /// </summary>
        BottomFace,
        /// <summary>
        /// calculate stresses at all four plane locations
        /// </summary>
        AllPlanes
    }
    /// <summary>
    /// Provides the association with the report tables. This is used to order the tables in the choice tree and in the file dialogs. The GUI uses this to create a section.
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// Residential, Commercial, etc
        /// </summary>
        ProjectType,
        /// <summary>
        /// For example, AEP, Strata, etc
        /// </summary>
        CustomerType,
        /// <summary>
        /// Demo, documentation.
        /// </summary>
        IXRARIXType
    }

    /// <summary>
    /// Whether a setting applies to the whole table or to each object.
    /// </summary>
    public enum Scope
    {
        /// <summary>
        /// Applies across all rows of the table.
        /// </summary>
        TableWide,
        /// <summary>
        /// Applies separately for each model object.
        /// </summary>
        ByObject
    }
}
