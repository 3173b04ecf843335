/*
 * Gathers the report table types into one public static array: first the sketch, mesh and load
 * tables, then the section property tables, then the shear, torsion and result summaries, and
 * finally the stress plots.
 */
using System;

namespace IXRARIX.ShapeBuilder.Data.Reporting
{
	public class ReportTypeDefinitions
	{

		public static Type[] TableTypes = new[]
		{
			typeof(ModelPlotTable),
			typeof(FEAMeshPropertiesTable),
			typeof(LoadsTable),
			typeof(GeometricPropertiesTable),
			typeof(OverallPropertiesTable),
			typeof(PlasticPropertiesTable),
			typeof(PolarPropertiesTable),
			typeof(PrincipalPropertiesTable),
			typeof(PartPropertiesTable),
			typeof(ShearFlowTable),
			typeof(TorsionPropertiesTable),
			typeof(MinimumResultsTable),
			typeof(MaximumResultsTable),
			typeof(NormalStressByMaterialTable),
			typeof(WarpingFunctionPlot),
			typeof(StVenantTauXZPlot),
			typeof(StVenantTauYZPlot),
			typeof(FlexuralNormalStressPlot),
			typeof(FlexuralShearStressXZPlot),
			typeof(FlexuralShearStressYZPlot),
			typeof(TotalCombinedShearStressXZPlot),
			typeof(TotalCombinedShearStressYZPlot),
			typeof(ResultantShearStressPlot)
		};
	}
}
