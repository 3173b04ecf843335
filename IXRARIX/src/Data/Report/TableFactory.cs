using System;
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;

namespace IXRARIX.Data.Report
{
    /// <summary>
    /// The kinds of table the program offers, one default table of each, in the order registered.
    /// Reports include copies of these, never these themselves.
    /// </summary>
    public sealed class TableFactory
    {
        /// <summary>
        /// The tables are made on first use, so a start without reports (validation) makes no graphic table.
        /// </summary>
        private TableFactory(IEnumerable<Type> tableTypes)
        {
            var types = tableTypes.ToList();
            mTables = new Lazy<IReadOnlyList<ReportTable>>(() => types.Select(Create).ToList());
        }

        private readonly Lazy<IReadOnlyList<ReportTable>> mTables;

        public static TableFactory Instance { get; private set; } = new TableFactory(Type.EmptyTypes);

        public IReadOnlyList<ReportTable> Tables => mTables.Value;

        public static void InitializeTableFactory(Type[] tableTypes)
        {
            Debugging.AssertObject(tableTypes, "tableTypes sent to InitializeTableFactory");
            Instance = new TableFactory(tableTypes);
        }

        /// <summary>
        /// The default table of the given kind, or null if the kind is not registered.
        /// </summary>
        public ReportTable Find(string typeName) => Tables.FirstOrDefault(t => t.GetType().FullName == typeName);

        private static ReportTable Create(Type type)
        {
            Debugging.AssertCondition(typeof(ReportTable).IsAssignableFrom(type), type.Name + " is not a report table");
            return (ReportTable)Activator.CreateInstance(type, true);
        }
    }
}
