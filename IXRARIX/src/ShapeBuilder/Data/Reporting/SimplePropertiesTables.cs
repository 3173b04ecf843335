/*
 * Five concrete simple-property tables, each binding one group name to BaseSimpleTable so that it
 * shows the report subcategory whose heading contains that name. Each overrides CloneDefault to
 * return a new instance, which runs the base constructor again and so restores the default columns
 * and layout.
 */
using IXRARIX.Data.Report;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
    public class GeometricPropertiesTable : BaseSimpleTable
    {
        public const string TitleString = @"Geometric Properties";


        public GeometricPropertiesTable()
            : base(@"Geometric", TitleString)
        {
        }

        public override ReportTable CloneDefault()
        {
            return new GeometricPropertiesTable();
        }
    }

    public class OverallPropertiesTable : BaseSimpleTable
    {
        public const string TitleString = @"Overall Properties";


        /// <summary>
        /// Same pattern as above; the title constant is also collected by SimpleResultTables.
        /// </summary>
        public OverallPropertiesTable()
            : base(@"Overall", TitleString)
        {
        }

        public override ReportTable CloneDefault()
        {
            return new OverallPropertiesTable();
        }
    }

    public class PlasticPropertiesTable : BaseSimpleTable
    {
        public const string TitleString = @"Plastic Properties";

        public PlasticPropertiesTable()
            : base(@"Plastic", TitleString)
        {
        }

        public override ReportTable CloneDefault()
        {
            return new PlasticPropertiesTable();
        }
    }

    public class PolarPropertiesTable : BaseSimpleTable
    {
        public const string TitleString = @"Polar Properties";


        public PolarPropertiesTable()
            : base(@"Polar", TitleString)
        {
        }

        public override ReportTable CloneDefault()
        {
            return new PolarPropertiesTable();
        }
    }

    public class PrincipalPropertiesTable : BaseSimpleTable
    {
        public const string TitleString = @"Principal Properties";

        public PrincipalPropertiesTable()
            : base(@"Principal", TitleString)
        {
        }

        public override ReportTable CloneDefault()
        {
            return new PrincipalPropertiesTable();
        }
    }
}
