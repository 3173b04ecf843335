/*
 * Assembles a summary report from factory tables chosen by title in four fixed groups, then adds
 * an optional graphic. The protected constructor adds the grouped tables and the public one chains
 * to it, so the graphic comes after all of them. A table is included only if its title is listed,
 * it would generate rows for this report and HasKeyInfo holds for the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Report;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using CoreInterfaces = IXRARIX.Core.Interfaces;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class BasicReport : TextReport
    {
        /// <summary>
        /// Each entry pairs a grouping ID with its titles; the ID replaces whatever GroupingID a
        /// table set in its own constructor.
        /// </summary>
        private static readonly List<Tuple<int, List<string>>> mTableGroups = new List<Tuple<int, List<string>>> {
                    Tuple.Create( 1, new List<String> { "Overall Properties", "Geometric Properties", "Principal Properties" } ),
                    Tuple.Create( 1, new List<String> { "Plastic Properties", "Polar Properties", "Torsion Properties" } ),
                    Tuple.Create( 2, new List<String> { "Applied Loads", "FEA Mesh Properties" } ),
                    Tuple.Create( 2, new List<String> { "Maximum Results", "Minimum Results", "Shear Flow" } ),
                };
        
        public BasicReport( IReadOnlyProject project, ResultDisplay? result )
        : this( project )
        {
            // A stress plot is used only when a result is chosen and a flattened model exists;
            // otherwise the model plot is used.
            var image = result.HasValue && project.FlattenedModel != null
                ? BaseStressPlotTable.Plotter( result.Value )
                : new ModelPlotTable().Source;

            if(image != null) 
            {
                GraphicTable gt = new GraphicTable( "Sketch View", image, TableWidthType.Full ) { GroupingID = 1, WidthType = TableWidthType.TwoThirds };
                var ratio = image.Width / image.Height;
                // This replaces the TwoThirds set in the initializer: 800 by 400 gives a ratio of
                // 2 and Full width, while 400 by 400 gives 1 and Half.
                gt.WidthType = (ratio > 1.33) ? TableWidthType.Full : TableWidthType.Half;
                AddTable( gt );
            }

        }

        protected BasicReport( IReadOnlyProject project )
        : base( project )
        {
            mTableGroups.ForEach( pair => AddTableGroup( pair.Item1, pair.Item2 ) );
        }

        private void AddTableGroup( int groupId, IReadOnlyList<string> titles )
        {
            var tables = this.GetTables( titles );
            foreach(var t in tables) { t.GroupingID = groupId; AddTable( t ).PageBreakBefore = false; }
        }

        private IEnumerable<BaseReportTable> GetTables( IEnumerable<string> desired )
        {
            // Matches come out in the factory's order, not in the order of the title list.
            return TableFactory.Instance.Tables.OfType<BaseReportTable>()
                .Where( t => desired.Contains( t.Title ) && t.WouldGenerateRows( this ) && t.HasKeyInfo(this.Project) )
            ;// other tables may also be matched.
        }
    }
}
