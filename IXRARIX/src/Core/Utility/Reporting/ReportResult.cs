using System.Globalization;
using System.Reflection;
using IXRARIX.Core.Units;

namespace IXRARIX.Core.Utility.Reporting
{
    /// <summary>
    /// One named result of an analysis, ready for a report: its value as text and what it means.
    /// </summary>
    public class ReportResult
    {
        public ReportResult(string name, string value, string description)
        {
            Debugging.AssertString(name, "name sent to ReportResult");
            Name = name;
            mValue = value;
            Description = description;
        }

        private readonly string mValue;

        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// The value as shown to the user.
        /// </summary>
        public virtual string Value => mValue;

        public override string ToString() => $"{Name} = {Value}";
    }

    /// <summary>
    /// A number in internal units with its quantity; Value shows it in the current units. A null
    /// value means the result could not be calculated.
    /// </summary>
    public class DoubleReportResult : ReportResult
    {
        public DoubleReportResult(string name, double? value, ETUnit dimension, string description)
            : base(name, null, description)
        {
            NumericValue = value;
            Dimension = dimension;
        }

        /// <summary>
        /// The double property of source, named, described and measured as its attributes say.
        /// </summary>
        /// <param name="useDisplayName">name the result by the property's display name rather than its code name</param>
        public DoubleReportResult(PropertyInfo property, object source, bool useDisplayName)
            : this(useDisplayName ? ReflectionUtility.PropertyDisplayName(property) : property.Name,
                  (double)property.GetValue(source, null),
                  ReflectionUtility.GetETUnit(property),
                  ReflectionUtility.PropertyDescription(property))
        {
        }

        public double? NumericValue { get; }

        public ETUnit Dimension { get; }

        public override string Value => NumericValue.HasValue ? Unit.show(Dimension, NumericValue.Value) : "N/A";
    }

    public class IntReportResult : ReportResult
    {
        public IntReportResult(string name, int value, string description)
            : base(name, value.ToString(CultureInfo.InvariantCulture), description)
        {
            NumericValue = value;
        }

        public int NumericValue { get; }
    }
}
