/*
 * Builds a standard report for a project. The protected constructor walks a fixed list of title
 * groups and adds each registered BaseReportTable whose title matches, that would generate rows
 * and that has key information for the project, tagging it with the group's number. The public
 * constructor runs that step first and then appends one image table. The image is a stress plot
 * for the requested result when a flattened model exists, and a model plot otherwise, and its
 * width is chosen from the image's aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class BasicReport : TextReport
    {
        #region Static Stuff

        /// <summary>
        /// Each entry pairs a grouping ID with titles matched exactly against factory table titles.
        /// Two entries use ID 1 and two use ID 2, so their tables share a grouping.
        /// </summary>
        private static readonly List<Tuple<int, List<string>>> mTableGroups
            = new List<Tuple<int, List<string>>>
            {
                Tuple.Create(1, new List<string>
                {
                    "Overall Properties", "Geometric Properties",
                    "Principal Properties"
                }),

                Tuple.Create(1, new List<string>
                {
                    "Plastic Properties", "Polar Properties",
                    TorsionPropertiesTable.TitleString
                }),

                Tuple.Create(2, new List<string>
                {
                    "Applied Loads", FEAMeshPropertiesTable.TitleString
                }),

                Tuple.Create(2, new List<string>
                {
                    MaximumResultsTable.TitleString, MinimumResultsTable.TitleString,
                    "Shear Flow"
                })
            };

        #endregion // Static Stuff


        public BasicReport(IReadOnlyProject project, ResultDisplay? result)
            : this(project)
        {
            // If result is null or there is no flattened model, the stress plotter is not invoked
            // and the model plot's Source is used instead.
            var renderedImage = result.HasValue && project.FlattenedModel != null
                ? BaseStressPlotTable.Plotter.Invoke(result.Value)
                : new ModelPlotTable().Source;

            if (renderedImage != null)
            {
                    var tableA = new GraphicTable("Sketch View", renderedImage, TableWidthType.Full)
                    {
                        GroupingID = 1,
                        WidthType = TableWidthType.TwoThirds
                    };
                    // A ratio above 1.33 gives full width and anything else gives half. For
                    // example, 800 by 400 gives 2 and Full, while 400 by 400 gives 1 and Half.
                    var aspectRatio = renderedImage.Width / renderedImage.Height;
                    tableA.WidthType = aspectRatio > 1.33 ? TableWidthType.Full : TableWidthType.Half;
                    AddTable(tableA);
            }
        }

        protected BasicReport(IReadOnlyProject project)
            : base(project)
        {
            mTableGroups.ForEach(pair => AddTableGroup(pair.Item1, pair.Item2));
        }

        private void AddTableGroup(int groupId, IReadOnlyList<string> titles)
        {
            foreach (var table in GetTables(titles))
            {
                table.GroupingID = groupId;
                // Clears PageBreakBefore on the table that AddTable returns, so tables in a group
                // run on without new pages.
                AddTable(table).PageBreakBefore = false;
            }
        }

        /// <summary>
        /// Results follow the factory's table order, not the order of the desired titles. A table
        /// must match a title, report that it would generate rows for this report and pass
        /// HasKeyInfo.
        /// </summary>
        private IEnumerable<BaseReportTable> GetTables(IEnumerable<string> desired)
        {
            return
                from table in TableFactory.Instance.Tables.OfType<BaseReportTable>()
                where
                desired.Contains(table.Title)
                && table.WouldGenerateRows(this)
                && table.HasKeyInfo(Project)
                select table;
        }
    }
}
