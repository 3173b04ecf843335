/*
 * Extension methods over a read-only project and its analysis results that answer selection
 * queries, locate key section points and build nested ReportCategory trees for reports. The
 * selection helpers count IsSelected flags on shape parts, dimensions, annotations and dimension
 * targets. The report builders read SimpleProperties by reflection, along with per-part
 * properties, mesh counts, advanced torsion properties, stress extremes and shear flow. The
 * ResultDisplay helpers map display choices to AdvResult values, names and units, and decide which
 * results the project can show now, using one lazily built list of ResultDisplay values exposed as
 * Results. ValidateProps compares simple and advanced properties by relative error.
 */
#nullable enable
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using IXRARIX.Data.Annotations;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Data.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IXRARIX.ShapeBuilder.Data
{

public static class ProjectExtensions
{
	/// <summary>
	/// Only sets up the Lazy wrapper, so the ResultDisplay list is produced the first time Results
	/// is read, not when the class loads.
	/// </summary>
	static ProjectExtensions ()
	{
		mResults = EnumHelpers.BuildLazyCollection<ResultDisplay> ();
	}

	/// <summary>
	/// Any stops at the first selected part, whereas SelectedShapes scans every part to count them.
	/// </summary>
	public static bool HaveSelectedShapes (this IReadOnlyProject proj)
	{
		return proj.Model.ShapeParts.Any (p => p.IsSelected);
    }

	public static int SelectedShapes (this IReadOnlyProject proj)
	{
		return proj.Model.ShapeParts.Count (p => p.IsSelected);
	}

	public static bool HaveSelectedDimensions (this IReadOnlyProject proj)
	{
		return proj.Dimensions.Any (d => d.IsSelected);
	}

	public static int SelectedDimensions (this IReadOnlyProject proj)
	{
		return proj.Dimensions.Count (d => d.IsSelected);
	}

	public static bool HaveSelectedAnnotations (this IReadOnlyProject proj)
	{
		return proj.Annotations.Any (a => a.IsSelected);
	}

	public static int SelectedAnnotations (this IReadOnlyProject proj)
	{
		return proj.Annotations.Count (d => d.IsSelected);
	}

	/// <summary>
	/// Both checks below need an exact count, so with four targets selected HaveTwo and HaveThree
	/// both return false.
	/// </summary>
	public static int SelectedDimensionTargets (this IReadOnlyProject proj)
	{
		return proj.AllProjectDimensionTargets.Count (t => t.IsSelected);
	}

	public static bool HaveTwoSelectedDimensionTargets (this IReadOnlyProject proj)
	{
		return SelectedDimensionTargets (proj) == 2;
	}

	public static bool HaveThreeSelectedDimensionTargets (this IReadOnlyProject proj)
	{
		return SelectedDimensionTargets (proj) == 3;
	}

	/// <summary>
	/// Returns null until simple section properties exist, so callers must handle a missing point
	/// before drawing it.
	/// </summary>
	public static IPoint3D? Centroid (this IReadOnlyProject proj)
	{
		var results = proj.SimpleSectionProperties;
		if (results != null)
			return new Point3D (results.CentroidX, results.CentroidY);

		return null;
	}

	/// <summary>
	/// Both plastic neutral axis coordinates must have values; if either is missing, for example
	/// when plastic properties were not calculated, the result is null.
	/// </summary>
	public static IPoint3D? PNA (this IReadOnlyProject proj)
	{
		var results = proj.SimpleSectionProperties;
		if (results != null)
			if (results.Xpna.HasValue)
				if (results.Ypna.HasValue)
					return new Point3D (results.Xpna.Value, results.Ypna.Value);

		return null;
	}

	/// <summary>
	/// Takes its data from the advanced properties rather than the simple ones, so it stays null
	/// until the advanced analysis has run.
	/// </summary>
	public static IPoint3D? ShearCenter (this IReadOnlyProject proj)
	{
		var results = proj.AdvSectionProperties;
		if (results != null)
			return new Point3D (results.ShearCenterX, results.ShearCenterY);

		return null;
	}

	public static bool HasMesh (this IReadOnlyProject proj)
	{
		return proj.Mesh != null;
	}

	/// <summary>
	/// Gives 0 when there is no mesh, so reports can show counts before meshing.
	/// </summary>
	public static int NodeCount (this IReadOnlyProject proj)
	{
		return proj.Mesh?.NodeCount ?? 0;
	}

	public static int ElementCount (this IReadOnlyProject proj)
	{
		return proj.Mesh?.ElementCount ?? 0;
	}

	/// <summary>
	/// Walks the browsable properties in the order they are returned. A new subcategory starts only
	/// when the category name differs from the previous reported property, so two non-adjacent
	/// properties with the same category end up in two subcategories with the same heading.
	/// </summary>
	public static ReportCategory Report (this SimpleProperties result)
	{
		var cat1 = new ReportCategory ("Simple Analysis");

		var props = typeof (SimpleProperties).BrowsableProperties ();
		ReportCategory? cat2 = null;
		foreach (PropertyInfo prop in props) {
			// Only double and double? properties are reported; properties of any other type are
			// skipped.
			if (prop.PropertyType == typeof (double) || prop.PropertyType == typeof (double?)) {
				if (IsVisible (result, prop)) {
					var name3 = prop.PropertyCategory ();
					if (cat2 == null || cat2.Heading != name3) {
						cat2 = new ReportCategory (name3);
						cat1.AddSubCategory (cat2);
					}

					var name = ReflectionUtility.PropertyDisplayName (prop);
					var dim = ReflectionUtility.GetETUnit (prop);
					// The cast works for boxed double and double? values alike; a null nullable
					// gives a null value in the report.
					var value = (double?) prop.GetValue (result, null);
					var desc = ReflectionUtility.PropertyDescription (prop);
					cat2.AddResult (new SectionResult (name, value, dim, desc, IsElasticModularized (result, prop.Name), IsPlasticModularized (result, prop.Name)));
				}
			}
		}

		// Only the children of the part category are moved across; its own "Part Properties"
		// heading is dropped.
		foreach (var cat4 in result.ReportParts ().SubCategories)
			cat1.AddSubCategory (cat4);

		return cat1;
	}

	/// <summary>
	/// Adds one subcategory per part and returns an empty category when Parts is null. Area and
	/// inertias carry the multiple-moduli flag, centroid coordinates are never flagged, and the
	/// plastic flag is always false here.
	/// </summary>
	public static ReportCategory ReportParts (this SimpleProperties result)
	{
		var cat1 = new ReportCategory ("Part Properties");
		if (result.Parts != null) {
			foreach (var part in result.Parts) {
				var cat = new ReportCategory (part.Name);
				cat1.AddSubCategory(cat);

				bool moduli = result.HadMultipleModuli;
				cat.AddResult (new SectionResult ("Area", part.Properties.Area, ETUnit.AREA_SMALL_UNIT, "The area of the part", moduli, false));
				cat.AddResult(new SectionResult("I1", part.Properties.I1, ETUnit.INERTIA_UNIT, "The moment of inertia of the part about its major principal axis", moduli, false));
				cat.AddResult(new SectionResult("I2", part.Properties.I2, ETUnit.INERTIA_UNIT, "The moment of inertia of the part about its minor principal axis", moduli, false));
				cat.AddResult(new SectionResult("Xc", part.Properties.CentroidX, ETUnit.LENGTH_SMALL_UNIT, "The x-distance from the part's centroid to the global origin", false, false));
				cat.AddResult(new SectionResult("Yc", part.Properties.CentroidY, ETUnit.LENGTH_SMALL_UNIT, "The y-distance from the part's centroid to the global origin", false, false));
				cat.AddResult(new SectionResult("IX", part.Properties.Ix, ETUnit.INERTIA_UNIT, "The moment of inertia of the part about its centroid in the global X direction", moduli, false));
				cat.AddResult(new SectionResult("IY", part.Properties.Iy, ETUnit.INERTIA_UNIT, "The moment of inertia of the part about its centroid in the global Y direction", moduli, false));
			}
		}

		return cat1;
	}

	/// <summary>
	/// Returns true only if the section had several yield strengths, all plastic properties were
	/// calculated, and the named property carries PlasticAttribute.
	/// </summary>
	private static bool IsPlasticModularized (SimpleProperties result, string propName)
	{
		if (!result.HadMultipleFy)
			return false;				// the plastic results are multiplied by M (if there is only one Fy then M is 1.0 so they won't get modularized so we can simply return false)!
		if (!CalculatedPlasticProps (result))
			return false;

		// The property is looked up by name again, so an unknown name simply yields false.
		var info = typeof (SimpleProperties).GetProperty (propName);
		if (info == null)
			return false;

		return info.FindAttribute<PlasticAttribute> (true, true) != null;
	}

	/// <summary>
	/// Same lookup pattern as the plastic check, but gated only on multiple moduli and keyed on
	/// ElasticAttribute.
	/// </summary>
	private static bool IsElasticModularized (SimpleProperties result, string propName)
	{
		if (!result.HadMultipleModuli)
			return false;				// the elastic results are multiplied by M (if there is only one E then M is 1.0 so they won't get modularized so we can simply return false)!

		var info = typeof (SimpleProperties).GetProperty (propName);
		if (info == null)
			return false;

		return info.FindAttribute<ElasticAttribute> (true, true) != null;
	}

	/// <summary>
	/// EBase appears only with several moduli, and FyBase only with several yield strengths plus
	/// calculated plastic properties; every other property is shown.
	/// </summary>
	private static bool IsVisible (SimpleProperties result, PropertyInfo prop)
	{
		var visible = true;
		switch (prop.Name) {
			case "EBase":
				visible = result.HadMultipleModuli;
				break;

			case "FyBase":
				visible = result.HadMultipleFy && CalculatedPlasticProps (result);
				break;

			default:
				// ok to show
				break;
		}

		return visible;
	}

	/// <summary>
	/// All four plastic values (Zx, Zy, Xpna, Ypna) must be present; a single missing one means the
	/// plastic results count as not calculated.
	/// </summary>
	private static bool CalculatedPlasticProps (SimpleProperties result)
	{
		if (result.Zx.HasValue)
			if (result.Zy.HasValue)
				if (result.Xpna.HasValue)
					return result.Ypna.HasValue;

		return false;
	}

	/// <summary>
	/// Node and element counts read 0 without a mesh, while Largest Element reports the requested
	/// MaxElementArea, not a measured element size.
	/// </summary>
	public static ReportCategory MeshReport (this IReadOnlyProject proj)
	{
		var cat = new ReportCategory ("FEA Mesh");
		cat.AddResult(new IntReportResult("Nodes", proj.NodeCount(), "Number of nodes in the mesh"));
		cat.AddResult(new IntReportResult("Elements", proj.ElementCount(), "Number of plate elements in the mesh"));
		cat.AddResult(new DoubleReportResult("Largest Element", proj.MaxElementArea, ETUnit.AREA_SMALL_UNIT, "Requested area of largest plate element in the mesh, determines mesh refinement"));

		return cat;
	}

	/// <summary>
	/// Each key from Extensions.Types is indexed into the results and converted to a ResultDisplay
	/// for its name, unit and description. The minimum and maximum categories therefore list the
	/// same entries in the same order. ToDisplay uses Single, so it throws if a key has no matching
	/// ResultDisplay or has several.
	/// </summary>
	public static ReportCategory Report (this ShapeMeshResults results)
	{
		var cat = new ReportCategory ("Advanced Stress Results");
		var minCat = new ReportCategory ("Minimum Results");
		cat.AddSubCategory (minCat);
		var maxCat = new ReportCategory ("Maximum Results");
		cat.AddSubCategory (maxCat);

		foreach (var key in Extensions.Types) {
			var min = results [key].Min;
			var max = results [key].Max;
			var result = key.ToDisplay ();
			var name = result.Name ();
			var dim = result.Dimension ();
			var desc = result.Description ();
			minCat.AddResult (new DoubleReportResult (name, min, dim, desc));
			maxCat.AddResult (new DoubleReportResult (name, max, dim, desc));
		}

		return cat;
	}

	/// <summary>
	/// Keeps only non-nullable double properties and drops those that UniqueAdvProp rejects, so
	/// values the simple analysis already reports are not repeated.
	/// </summary>
	public static ReportCategory Report (this AdvancedShapeProperties props)
	{
		var cat = new ReportCategory ("Torsion Properties");

		var torsion = typeof (AdvancedShapeProperties).BrowsableProperties ();
		foreach (var prop in torsion) {
			if (prop.PropertyType == typeof(double) && UniqueAdvProp (prop)) {
				cat.AddResult (new DoubleReportResult(prop, props, true));
			}
		}

		return cat;
	}

	/// <summary>
	/// Rejects exactly the six properties that CheckProperties compares between the two analyses.
	/// </summary>
	public static bool UniqueAdvProp (PropertyInfo prop)
	{
		if (prop.Name == "Area") return false;
		if (prop.Name == "Ix") return false;
		if (prop.Name == "Iy") return false;
		if (prop.Name == "Ixy") return false;
		if (prop.Name == "CentroidX") return false;
		if (prop.Name == "CentroidY") return false;

		return true;
	}

	/// <summary>
	/// The Min and Max entries both use the FlexuralNormalStress description, whatever MeshResult
	/// is passed.
	/// </summary>
	public static ReportCategory Report (this MeshResult results)
	{
		var cat = new ReportCategory ("Normal Stresses");
		cat.AddResult (new DoubleReportResult ("Min", results.Min, ETUnit.STRESS_UNIT, ResultDisplay.FlexuralNormalStress.Description ()));
		cat.AddResult (new DoubleReportResult ("Max", results.Max, ETUnit.STRESS_UNIT, ResultDisplay.FlexuralNormalStress.Description ()));

		return cat;
	}

	/// <summary>
	/// Returns an empty "Shear Flow" category when the project, its simple properties or its shear
	/// flow is null. Qx and Qy take the multiple-moduli flag from the simple properties; the shear
	/// flows are added as plain results without that flag.
	/// </summary>
	public static ReportCategory ReportShearFlow (this IReadOnlyProject project)
	{
		ReportCategory cat = new ("Shear Flow");
		if (project != null && project.SimpleSectionProperties != null && project.ShearFlow != null) {
			foreach (ShearFlowPart part in project.ShearFlow) {
				ReportCategory cat2 = new (part.Name);
				cat.AddSubCategory (cat2);

				bool moduli= project.SimpleSectionProperties.HadMultipleModuli;
				cat2.AddResult (new SectionResult ("Qx", part.Qx, ETUnit.SECTION_MODULUS_UNIT, "First moment of area about the centroidal x axis", moduli, false));
				cat2.AddResult (new SectionResult ("Qy", part.Qy, ETUnit.SECTION_MODULUS_UNIT, "First moment of area about the centroidal y axis", moduli, false));

				cat2.AddResult (new DoubleReportResult ("f(Vx)", part.Fvx, ETUnit.LINEAR_FORCE_UNIT, "shear flow from the shear force in the X-direction: f(Vx) = VxQy/Iy"));
				cat2.AddResult (new DoubleReportResult ("f(Vy)", part.Fvy, ETUnit.LINEAR_FORCE_UNIT, "shear flow from the shear force in the Y-direction: f(Vy) = VyQx/Ix"));
			}
		}

		return cat;
	}

	public static IReadOnlyList<ResultDisplay> Results => mResults.Value;

	/// <summary>
	/// Three values have fixed names. The others use the mapped AdvResult name when there is one,
	/// or otherwise the enum name split at its camel-case boundaries.
	/// </summary>
	public static string Name (this ResultDisplay result)
	{
		switch (result) {
			case ResultDisplay.FlatModel: return "Flattened Model";
			case ResultDisplay.MeshOnly: return "Mesh";
			case ResultDisplay.FlexuralNormalStress: return "Normal Stress, σz";
			default:
				return result.TryToAdv()?.Name() ?? result.ToString ().SplitCamelCase ()!;
		}
	}

	/// <summary>
	/// Values without a fixed text or an AdvResult description fall back to their display name.
	/// </summary>
	public static string Description (this ResultDisplay result)
	{
		switch (result) {
			case ResultDisplay.FlatModel: return "Show the flattened model used during the simple and advanced analysis";
			case ResultDisplay.MeshOnly: return "Show the finite element mesh.";
			case ResultDisplay.FlexuralNormalStress: return "Combined flexural and axial normal stresses.";
			default:
				return result.TryToAdv ()?.Description() ?? result.Name ();
		}
	}

	/// <summary>
	/// The default branch goes through ToAdv, so it throws for any value that is neither one of the
	/// three listed cases nor mapped by TryToAdv.
	/// </summary>
	public static ETUnit Dimension (this ResultDisplay result)
	{
		switch (result) {
			case ResultDisplay.FlatModel: return ETUnit.UNITLESS_UNIT;
			case ResultDisplay.MeshOnly: return ETUnit.UNITLESS_UNIT;
			case ResultDisplay.FlexuralNormalStress: return ETUnit.STRESS_UNIT;
			default:
				return result.ToAdv().Dimension();
		}
	}

	/// <summary>
	/// Maps the eight shear and warping display values one-to-one onto AdvResult and returns null
	/// for every other value.
	/// </summary>
	public static AdvResult? TryToAdv (this ResultDisplay result)
	{
		switch (result) {
			case ResultDisplay.StVenantTauXZ: return AdvResult.StVenantTauXZ;
			case ResultDisplay.StVenantTauYZ: return AdvResult.StVenantTauYZ;
			case ResultDisplay.WarpingFunction: return AdvResult.WarpingFunction;
			case ResultDisplay.FlexuralShearStressXZ: return AdvResult.FlexuralShearStressXZ;
			case ResultDisplay.FlexuralShearStressYZ: return AdvResult.FlexuralShearStressYZ;
			case ResultDisplay.TotalCombinedShearStressXZ: return AdvResult.TotalCombinedShearStressXZ;
			case ResultDisplay.TotalCombinedShearStressYZ: return AdvResult.TotalCombinedShearStressYZ;
			case ResultDisplay.ResultantShearStress: return AdvResult.ResultantShearStress;
			default: return null;
		}
	}

	/// <summary>
	/// Strict form of TryToAdv: throws instead of returning null.
	/// </summary>
	public static AdvResult ToAdv (this ResultDisplay result)
	{
		var res = result.TryToAdv ();
		if (res == null)
			throw new IXRARIXException ("Add a new result type?");

		return res.Value;
	}

	/// <summary>
	/// Inverse of TryToAdv, found by a linear search over all ResultDisplay values.
	/// </summary>
	public static ResultDisplay ToDisplay (this AdvResult result)
	{
		return Results.Single (r => r.TryToAdv () == result);
	}

	/// <summary>
	/// Returns null for a null project and for FlatModel or MeshOnly. Normal stress comes from its
	/// own project property, and the other stress values are indexed by their AdvResult, so a
	/// stress value without a mapping throws in ToAdv.
	/// </summary>
	public static MeshResult? MeshResults (this IReadOnlyProject proj, ResultDisplay result)
	{
		if (proj == null || !result.IsStressResult ())
			return null;

		if (result == ResultDisplay.FlexuralNormalStress)
			return proj.NormalStresses;

		if (proj.MeshResults == null)
			return null;

		return proj.MeshResults [result.ToAdv ()];
	}

	/// <summary>
	/// Every value except MeshOnly and FlatModel counts as a stress result, WarpingFunction
	/// included.
	/// </summary>
	public static bool IsStressResult (this ResultDisplay result)
	{
		return result != ResultDisplay.MeshOnly && result != ResultDisplay.FlatModel;
	}

	/// <summary>
	/// WarpingFunction is available whenever its result object exists, even if all its values are
	/// zero. The stress results also need at least one non-zero value, and an unlisted
	/// ResultDisplay throws.
	/// </summary>
	public static bool IsAvailable (this IReadOnlyProject project, ResultDisplay result)
	{
		if (project == null)
			return false;

		switch (result) {
			case ResultDisplay.FlatModel: return project.FlattenedModel != null;
			case ResultDisplay.MeshOnly: return project.HasMesh ();
			case ResultDisplay.WarpingFunction: return project.MeshResults(ResultDisplay.WarpingFunction) != null;
			case ResultDisplay.FlexuralNormalStress:
			case ResultDisplay.StVenantTauXZ:
			case ResultDisplay.StVenantTauYZ:
			case ResultDisplay.FlexuralShearStressXZ:
			case ResultDisplay.FlexuralShearStressYZ:
			case ResultDisplay.TotalCombinedShearStressXZ:
			case ResultDisplay.TotalCombinedShearStressYZ:
			case ResultDisplay.ResultantShearStress:
				return IsMeshResult (project.MeshResults (result));
			default:
				throw new IXRARIXException ("Add a new ResultDisplay?");
		}
	}

	/// <summary>
	/// The filter is deferred, so availability is checked again each time the sequence is
	/// enumerated.
	/// </summary>
	public static IEnumerable<ResultDisplay> AvailableResults(this IReadOnlyProject project)
	{
		return Results.Where (r => project.IsAvailable (r));
	}

	/// <summary>
	/// Returns a message when either set of properties is missing, otherwise the comparison
	/// category; both the string and the category convert to Return.
	/// </summary>
	public static Return<ReportCategory> ValidateProps (this IReadOnlyProject proj)
	{
		if (proj.SimpleSectionProperties == null)
			return "Simple properties have not been calculated yet.";

		if (proj.AdvSectionProperties == null)
			return "Advanced properties have not been calculated yet.";

		return CheckProperties (proj.SimpleSectionProperties, proj.AdvSectionProperties);
	}

	/// <summary>Reports the differences in area, moments of inertia and centroid.</summary>
	private static ReportCategory CheckProperties (SimpleProperties simpleProps, AdvancedShapeProperties adv)
	{
		var cat = new ReportCategory ("Simple vs. Advanced Results");
		cat.AddSubCategory (ReportError ("Area", adv.Area, simpleProps.Area, ETUnit.AREA_SMALL_UNIT));
		cat.AddSubCategory (ReportError ("Ix", adv.Ix, simpleProps.Ix, ETUnit.INERTIA_UNIT));
		cat.AddSubCategory (ReportError ("Iy", adv.Iy, simpleProps.Iy, ETUnit.INERTIA_UNIT));
		cat.AddSubCategory (ReportError ("Ixy", adv.Ixy, simpleProps.Ixy, ETUnit.INERTIA_UNIT));
		cat.AddSubCategory (ReportError ("Centroid X", adv.CentroidX, simpleProps.CentroidX, ETUnit.LENGTH_SMALL_UNIT));
		cat.AddSubCategory (ReportError ("Centroid Y", adv.CentroidY, simpleProps.CentroidY, ETUnit.LENGTH_SMALL_UNIT));

		return cat;
	}

	/// <summary>Compares the advanced and simple section properties</summary>
	private static ReportCategory ReportError (string item, double advancedValue, double simpleValue, ETUnit unit)
	{
		var cat = new ReportCategory (item);
		cat.AddResult (new DoubleReportResult ("Advanced", advancedValue, unit, "Value from Advanced/FEA analysis"));
		cat.AddResult (new DoubleReportResult ("Simple", simpleValue, unit, "Value from SB-Simple analysis"));
		// P1 gives a percentage with one decimal, for example 0.05 becomes about "5.0 %" depending
		// on culture.
		double error = RelativeError (advancedValue, simpleValue);
		string text = error.ToString ("P1");
		cat.AddResult (new ReportResult ("Error", text, "The percent error between simple and advanced results."));

		return cat;
	}

	/// <summary>
	/// Error is measured relative to v2, the simple value. For example, 10.5 against 10 gives
	/// |0.5/10| = 0.05. When both values are zero the error is 0, and when exactly one is zero it
	/// is reported as 1.0, i.e. 100%.
	/// </summary>
	private static double RelativeError (double v1, double v2)
	{
		// Don't use ApproximatelyEquals here - that needs to test a mix of absolute and relative errors
		// but here we're specifically dealing with relative error.
		bool b1 = v1.IsZero ();
		bool b2 = v2.IsZero ();
		if (b1 && b2)
			return 0.0;

		if (!b1 && !b2) {
			double value = (v1 - v2) / v2;
			return Math.Abs (value);
		}

		return 1.0;
	}

	/// <summary>
	/// True when any value in any result row is non-zero; a null or all-zero result counts as
	/// absent.
	/// </summary>
	internal static bool IsMeshResult (MeshResult? r)
	{
		if (r == null)
			return false;

		return r.Results.Any (x => x.Any (DoubleUtility.NotZero));
	}

	/// <summary>
	/// Holds the full ResultDisplay list shared by Results, ToDisplay and AvailableResults.
	/// </summary>
	private static readonly Lazy<IReadOnlyList<ResultDisplay>> mResults;
}

}
