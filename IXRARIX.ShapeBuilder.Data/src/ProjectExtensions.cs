/*
 * Extension methods over a read-only project and its analysis results that answer selection and
 * mesh queries, pick out section points, and build nested ReportCategory trees for the simple,
 * advanced (torsion), mesh-stress and shear-flow results. The ResultDisplay helpers translate
 * between the display enum and the FEA AdvResult enum. The report builders and the availability
 * checks rely on that translation, so each ResultDisplay with mesh data must have exactly one
 * AdvResult. ValidateProps needs both the simple and advanced properties to exist, then compares
 * six shared quantities between them.
 */
using IXRARIX.ShapeBuilder.Data.Reporting;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Engineering.MeshResults;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reporting;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

namespace IXRARIX.ShapeBuilder.Data
{
    public static class ProjectExtensions
    {
        /// <summary>
        /// Any stops at the first selected part, so this is cheaper than testing SelectedShapes()
        /// &gt; 0.
        /// </summary>
        public static bool HaveSelectedShapes(this IReadOnlyProject proj)
        {
            return proj.Model.ShapeParts.Any( p => p.IsSelected );
        }

        public static int SelectedShapes(this IReadOnlyProject proj)
        {
            return proj.Model.ShapeParts.Count( p => p.IsSelected );
        }

        public static bool HaveSelectedDimensions(this IReadOnlyProject proj)
        {
            return proj.Dimensions.Any( d => d.IsSelected );
        }

        public static int SelectedDimensions(this IReadOnlyProject proj)
        {
            return proj.Dimensions.Count( d => d.IsSelected );
        }

        public static bool HaveSelectedAnnotations(this IReadOnlyProject proj)
        {
            return proj.Annotations.Any( a => a.IsSelected );
        }

        public static int SelectedAnnotations(this IReadOnlyProject proj)
        {
            return proj.Annotations.Count( d => d.IsSelected );
        }

        public static int SelectedDimensionTargets(this IReadOnlyProject proj)
        {
            return proj.AllProjectDimensionTargets.Count( t => t.IsSelected );
        }

        /// <summary>
        /// True only for exactly two selected targets; three or more gives false.
        /// </summary>
        public static bool HaveTwoSelectedDimensionTargets(this IReadOnlyProject proj)
        {
            return proj.SelectedDimensionTargets() == 2;
        }

        public static bool HaveThreeSelectedDimensionTargets(this IReadOnlyProject proj)
        {
            return proj.SelectedDimensionTargets() == 3;
        }

        /// <summary>
        /// Returns null until the simple section properties exist; the point is built from the X
        /// and Y centroid only.
        /// </summary>
        public static IPoint3D? Centroid(this IReadOnlyProject proj)
        {
            var props = proj.SimpleSectionProperties;
            if( props != null ) return new Point3D(props.CentroidX, props.CentroidY);
            return null;
        }

        /// <summary>
        /// Both PNA coordinates must be present, because either can be null even when the simple
        /// properties exist.
        /// </summary>
        public static IPoint3D? PNA(this IReadOnlyProject proj)
        {
            var props = proj.SimpleSectionProperties;
            if( props != null && props.Xpna.HasValue && props.Ypna.HasValue )
                return new Point3D(props.Xpna.Value, props.Ypna.Value);
            return null;
        }

        /// <summary>
        /// Uses the advanced (torsion) properties, so it stays null until that analysis has run,
        /// even if the simple properties exist.
        /// </summary>
        public static IPoint3D? ShearCenter(this IReadOnlyProject proj)
        {
            var props = proj.AdvSectionProperties;
            if( props != null ) return new Point3D(props.ShearCenterX, props.ShearCenterY);
            return null;
        }

        public static bool HasMesh(this IReadOnlyProject proj)
        {
            return proj.Mesh != null;
        }
        
        /// <summary>
        /// Reports 0 rather than failing when there is no mesh, which lets MeshReport run before
        /// meshing.
        /// </summary>
        public static int NodeCount(this IReadOnlyProject proj)
        {
            return proj.Mesh?.NodeCount ?? 0;
        }
        
        public static int ElementCount(this IReadOnlyProject proj)
        {
            return proj.Mesh?.ElementCount ?? 0;
        }
        
        /// <summary>
        /// Builds a "Simple Analysis" tree from the browsable double and double? properties of
        /// SimpleProperties, then appends one subcategory per part from ReportParts.
        /// </summary>
        public static ReportCategory Report(this SimpleProperties result)
        {
            var ret = new ReportCategory("Simple Analysis");

            IEnumerable<PropertyInfo> properties = ReflectionUtility.BrowsableProperties(typeof(SimpleProperties));
            // A new subcategory starts whenever the heading differs from the previous property's
            // heading, so a heading that returns after a different one produces a second
            // subcategory.
            ReportCategory? curCategory = null;
            foreach( PropertyInfo v in properties )
            {
                if( v.PropertyType == typeof(double) || v.PropertyType == typeof(double?) )
                {
                    if( IsVisible(result, v) )
                    {
                        string cat = ReflectionUtility.PropertyCategory(v);
                        if( curCategory == null || curCategory.Heading != cat )
                        {
                            curCategory = new ReportCategory(cat);
                            ret.AddSubCategory(curCategory);
                        }
                        string name = ReflectionUtility.PropertyDisplayName(v);
                        ETUnit dim = ReflectionUtility.GetETUnit(v);
                        // The cast works for both property types because a boxed double unboxes to
                        // double?.
                        double? value = (double?)v.GetValue(result, null);
                        string desc = ReflectionUtility.PropertyDescription(v);
                        // The two flags mark values that were modularized by multiple moduli or
                        // multiple yield strengths; see the two helpers below.
                        curCategory.AddResult(new SectionResult(name, value, dim, desc, IsElasticModularized(result, v.Name), IsPlasticModularized(result, v.Name)));
                    }
                }
            }

            var parts = result.ReportParts();
            foreach( ReportCategory pcat in parts.SubCategories )
                ret.AddSubCategory(pcat);

            return ret;
        }
        
        /// <summary>
        /// Returns an empty "Part Properties" category when Parts is null; otherwise each part gets
        /// seven fixed results.
        /// </summary>
        public static ReportCategory ReportParts(this SimpleProperties result)
        {
            var ret = new ReportCategory("Part Properties");
            if( result.Parts != null )
            {
                foreach( PartProperties v in result.Parts )
                {
                    var cat = new ReportCategory(v.Name);
                    ret.AddSubCategory(cat);

                    // Area and the moments of inertia carry the elastic modularized flag when
                    // moduli differ; centroid offsets are geometric and are never flagged.
                    bool modularized = result.HadMultipleModuli;
                    cat.AddResult(new SectionResult("Area", v.Properties.Area, ETUnit.Area, "The area of the part", modularized, false));
                    cat.AddResult(new SectionResult("I1", v.Properties.I1, ETUnit.MomentInertia, "The moment of inertia of the part about its major principal axis", modularized, false));
                    cat.AddResult(new SectionResult("I2", v.Properties.I2, ETUnit.MomentInertia, "The moment of inertia of the part about its minor principal axis", modularized, false));
                    cat.AddResult(new SectionResult("Xc", v.Properties.CentroidX, ETUnit.Length, "The x-distance from the part's centroid to the global origin", false, false));
                    cat.AddResult(new SectionResult("Yc", v.Properties.CentroidY, ETUnit.Length, "The y-distance from the part's centroid to the global origin", false, false));
                    cat.AddResult(new SectionResult("IX", v.Properties.Ix, ETUnit.MomentInertia, "The moment of inertia of the part about its centroid in the global X direction", modularized, false));
                    cat.AddResult(new SectionResult("IY", v.Properties.Iy, ETUnit.MomentInertia, "The moment of inertia of the part about its centroid in the global Y direction", modularized, false));
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Plastic flagging needs differing Fy values, a full set of plastic results, and the
        /// PlasticAttribute on the named property.
        /// </summary>
        static bool IsPlasticModularized(SimpleProperties result, string propName)
        {
            if( !result.HadMultipleFy || !CalculatedPlasticProps(result) ) return false;
            var info = typeof(SimpleProperties).GetProperty(propName);
            return info != null && info.FindAttribute<PlasticAttribute>(true, true) != null;
        }
        
        /// <summary>
        /// Elastic flagging needs differing moduli and the ElasticAttribute on the named property.
        /// </summary>
        static bool IsElasticModularized(SimpleProperties result, string propName)
        {
            if( !result.HadMultipleModuli ) return false;
            var info = typeof(SimpleProperties).GetProperty(propName);
            return info != null && info.FindAttribute<ElasticAttribute>(true, true) != null;
        }

        /// <summary>
        /// EBase is only shown when moduli differ and FyBase only when Fy differs and plastic
        /// results exist; every other property is always shown.
        /// </summary>
        static bool IsVisible(SimpleProperties result, PropertyInfo prop)
        {
            bool ret = true;
            switch( prop.Name )
            {
                case nameof(SimpleProperties.EBase):    ret = result.HadMultipleModuli; break;
                case nameof(SimpleProperties.FyBase):   ret = result.HadMultipleFy && CalculatedPlasticProps(result); break;
                default:                                break;
            }
            return ret;
        }

        /// <summary>
        /// Plastic results count as calculated only when all four of Zx, Zy, Xpna and Ypna are
        /// non-null.
        /// </summary>
        static bool CalculatedPlasticProps(SimpleProperties result)
        {
            return result.Zx != null && result.Zy != null && result.Xpna != null && result.Ypna != null;
        }

        public static ReportCategory MeshReport(this IReadOnlyProject proj)
        {
            var ret = new ReportCategory("FEA Mesh");
            ret.AddResult(new IntReportResult("Nodes", proj.NodeCount(), "Number of nodes in the mesh"));
            ret.AddResult(new IntReportResult("Elements", proj.ElementCount(), "Number of plate elements in the mesh"));
            // This is the requested maximum element area that drives refinement, not a value
            // measured from the built mesh.
            ret.AddResult(new DoubleReportResult("Largest Element", proj.MaxElementArea, ETUnit.Area, "Requested area of largest plate element in the mesh, determines mesh refinement"));
            return ret;
        }
        
        /// <summary>
        /// For each AdvResult in Extensions.Types, the minimum and maximum go into two parallel
        /// subcategories under the same name, unit and description.
        /// </summary>
        public static ReportCategory Report(this ShapeMeshResults results)
        {
            ReportCategory ret = new ReportCategory("Advanced Stress Results");
            ReportCategory minDisp = new ReportCategory("Minimum Results");
            ret.AddSubCategory(minDisp);
            ReportCategory maxDisp = new ReportCategory("Maximum Results");
            ret.AddSubCategory(maxDisp);
            foreach( AdvResult type in Extensions.Types )
            {
                double min = results[type].Min;
                double max = results[type].Max;
                // ToDisplay throws unless exactly one ResultDisplay maps to this AdvResult.
                ResultDisplay res = type.ToDisplay();
                string name = res.Name();
                ETUnit dim = res.Dimension();
                string desc = res.Description();
                minDisp.AddResult(new DoubleReportResult(name, min, dim, desc));
                maxDisp.AddResult(new DoubleReportResult(name, max, dim, desc));
            }
            return ret;
        }
        
        public static ReportCategory Report(this AdvancedShapeProperties props)
        {
            // AdvancedShapeProperties has a bunch of private properties that we don't
            // want to report.
            var ret = new ReportCategory("Torsion Properties");
            var properties = ReflectionUtility.BrowsableProperties(typeof(AdvancedShapeProperties));
            foreach( var v in properties )
            {
                // Only plain double properties pass, and UniqueAdvProp drops the ones that
                // ValidateProps already compares against the simple analysis.
                if( v.PropertyType == typeof(double) && UniqueAdvProp(v) )
                    ret.AddResult(new DoubleReportResult(v, props, true));
            }
            return ret;
        }
        
        /// <summary>
        /// Excludes the six quantities that CheckProperties reports side by side.
        /// </summary>
        public static bool UniqueAdvProp(PropertyInfo prop)
        {
            return prop.Name != nameof(AdvancedShapeProperties.Area)
                && prop.Name != nameof(AdvancedShapeProperties.Ix)
                && prop.Name != nameof(AdvancedShapeProperties.Iy)
                && prop.Name != nameof(AdvancedShapeProperties.Ixy)
                && prop.Name != nameof(AdvancedShapeProperties.CentroidX)
                && prop.Name != nameof(AdvancedShapeProperties.CentroidY);
        }
        
        /// <summary>
        /// Always labelled as normal stress with the flexural normal stress description, whichever
        /// MeshResult is passed.
        /// </summary>
        public static ReportCategory Report(this MeshResult results)
        {
            ReportCategory ret = new ReportCategory("Normal Stresses");
            ret.AddResult(new DoubleReportResult("Min", results.Min, ETUnit.Stress, ResultDisplay.FlexuralNormalStress.Description()));
            ret.AddResult(new DoubleReportResult("Max", results.Max, ETUnit.Stress, ResultDisplay.FlexuralNormalStress.Description()));
            return ret;
        }
        
        /// <summary>
        /// Returns an empty "Shear Flow" category if the project, its simple properties or its
        /// shear flow is null.
        /// </summary>
        public static ReportCategory ReportShearFlow(this IReadOnlyProject project)
        {
            var ret = new ReportCategory("Shear Flow");
            if( project != null && project.SimpleSectionProperties != null && project.ShearFlow != null )
            {
                foreach( var part in project.ShearFlow )
                {
                    var cat = new ReportCategory(part.Name);
                    ret.AddSubCategory(cat);

                    // Qx and Qy are areas and take the elastic modularized flag; the shear flows
                    // are plain doubles without it.
                    bool modularized = project.SimpleSectionProperties.HadMultipleModuli;
                    cat.AddResult(new SectionResult("Qx", part.Qx, ETUnit.SectionModules, "First moment of area about the centroidal x axis", modularized, false));
                    cat.AddResult(new SectionResult("Qy", part.Qy, ETUnit.SectionModules, "First moment of area about the centroidal y axis", modularized, false));
                    cat.AddResult(new DoubleReportResult("f(Vx)", part.Fvx, ETUnit.LinearLoad, "shear flow from the shear force in the X-direction: f(Vx) = VxQy/Iy"));
                    cat.AddResult(new DoubleReportResult("f(Vy)", part.Fvy, ETUnit.LinearLoad, "shear flow from the shear force in the Y-direction: f(Vy) = VyQx/Ix"));
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Built once, on the first access to Results; both ToDisplay and AvailableResults search
        /// this list.
        /// </summary>
        static readonly Lazy<IReadOnlyList<ResultDisplay>> mResults = EnumHelpers.BuildLazyCollection<ResultDisplay>();
        public static IReadOnlyList<ResultDisplay> Results { get { return mResults.Value; } }

        /// <summary>
        /// Three values have fixed labels; the others use the AdvResult name when one is mapped,
        /// otherwise a camel-case split of the enum name.
        /// </summary>
        public static string Name(this ResultDisplay result)
        {
            switch( result )
            {
                case ResultDisplay.FlatModel:              return "Flattened Model";
                case ResultDisplay.MeshOnly:               return "Mesh";
                case ResultDisplay.FlexuralNormalStress:   return "Normal Stress, σz";
                default:
                {
                    string? name = result.TryToAdv()?.Name();               // the FEA analysis stores some results in the mesh
                    name ??= StringHelpers.SplitCamelCase(result.ToString());
                    return name;
                }
            }
        }

        /// <summary>
        /// Falls back to Name() when no AdvResult description is available.
        /// </summary>
        public static string Description(this ResultDisplay result)
        {
            switch( result )
            {
                case ResultDisplay.FlatModel:               return "Show the flattened model used during the simple and advanced analysis";
                case ResultDisplay.MeshOnly:                return "Show the finite element mesh.";
                case ResultDisplay.FlexuralNormalStress:    return "Combined flexural and axial normal stresses.";
                default:
                {
                    var description = result.TryToAdv()?.Description();              // the FEA analysis stores some results in the mesh
                    description ??= result.Name();
                    return description;
                }
            }
        }

        /// <summary>
        /// The default branch calls ToAdv, so any value without an AdvResult mapping throws here.
        /// </summary>
        public static ETUnit Dimension(this ResultDisplay result)
        {
            switch( result )
            {
                case ResultDisplay.FlatModel:
                case ResultDisplay.MeshOnly:
                    return ETUnit.None;
                case ResultDisplay.FlexuralNormalStress:
                    return ETUnit.Stress;
                default:
                    return result.ToAdv().Dimension();
            }
        }

        /// <summary>
        /// Exactly eight display values map to an AdvResult; FlatModel, MeshOnly,
        /// FlexuralNormalStress and any other value give null.
        /// </summary>
        public static AdvResult? TryToAdv(this ResultDisplay result)
        {
            switch( result )
            {
                case ResultDisplay.StVenantTauXZ:                   return AdvResult.StVenantTauXZ;
                case ResultDisplay.StVenantTauYZ:                   return AdvResult.StVenantTauYZ;
                case ResultDisplay.WarpingFunction:                 return AdvResult.WarpingFunction;
                case ResultDisplay.FlexuralShearStressXZ:           return AdvResult.FlexuralShearStressXZ;
                case ResultDisplay.FlexuralShearStressYZ:           return AdvResult.FlexuralShearStressYZ;
                case ResultDisplay.TotalCombinedShearStressXZ:      return AdvResult.TotalCombinedShearStressXZ;
                case ResultDisplay.TotalCombinedShearStressYZ:      return AdvResult.TotalCombinedShearStressYZ;
                case ResultDisplay.ResultantShearStress:            return AdvResult.ResultantShearStress;
                default:                                            return null;
            }
        }

        /// <summary>
        /// Throws for unmapped values; call this only when a mapping is required, and use TryToAdv
        /// otherwise.
        /// </summary>
        public static AdvResult ToAdv(this ResultDisplay result)
        {
            var adv = result.TryToAdv() ?? throw new IXRARIXException("Add a new result type?");
            return adv;
        }

        public static ResultDisplay ToDisplay(this AdvResult result)
        {
            return Results.Single(r => r.TryToAdv() == result);
        }

        /// <summary>
        /// Returns null for a null project and for FlatModel or MeshOnly. Normal stress comes from
        /// NormalStresses rather than the mesh results, and the remaining values index MeshResults
        /// through ToAdv.
        /// </summary>
        public static MeshResult? MeshResults(this IReadOnlyProject proj, ResultDisplay result)
        {
            if( proj == null || !result.IsStressResult() ) return null;
            if( result == ResultDisplay.FlexuralNormalStress ) return proj.NormalStresses;
            if( proj.MeshResults == null ) return null;
            return proj.MeshResults[result.ToAdv()];
        }

        public static bool IsStressResult(this ResultDisplay result)
        {
            return result != ResultDisplay.FlatModel && result != ResultDisplay.MeshOnly;
        }

        public static bool IsAvailable(this IReadOnlyProject project, ResultDisplay result)
        {
            // Note that we don't bother checking if the results are still valid. Instead we just
            // check to see if we have some useful values. If we don't we show the menu item as
            // disabled. The net result is that we will gray out the menu item about 2 seconds
            // after we change something, but by the time the user actually goes to use the menu
            // another analysis should have been performed.
            bool Available(MeshResult? r)
            {
                return r != null && r.Results.Any(x => x.Any(DoubleUtility.NotZero));
            }

            if( project == null ) return false;
            switch( result )
            {
                case ResultDisplay.FlatModel:                       return project.FlattenedModel != null;
                case ResultDisplay.MeshOnly:                        return project.HasMesh();
                // Warping only needs the result to exist, so it is reported available even when
                // all its values are zero.
                case ResultDisplay.WarpingFunction:                 return MeshResults(project, ResultDisplay.WarpingFunction) != null;
                case ResultDisplay.FlexuralNormalStress:            return Available(project.MeshResults(ResultDisplay.FlexuralNormalStress));
                case ResultDisplay.StVenantTauXZ:                   return Available(project.MeshResults(ResultDisplay.StVenantTauXZ));
                case ResultDisplay.StVenantTauYZ:                   return Available(project.MeshResults(ResultDisplay.StVenantTauYZ));
                case ResultDisplay.FlexuralShearStressXZ:           return Available(project.MeshResults(ResultDisplay.FlexuralShearStressXZ));
                case ResultDisplay.FlexuralShearStressYZ:           return Available(project.MeshResults(ResultDisplay.FlexuralShearStressYZ));
                case ResultDisplay.TotalCombinedShearStressXZ:      return Available(project.MeshResults(ResultDisplay.TotalCombinedShearStressXZ));
                case ResultDisplay.TotalCombinedShearStressYZ:      return Available(project.MeshResults(ResultDisplay.TotalCombinedShearStressYZ));
                case ResultDisplay.ResultantShearStress:            return Available(project.MeshResults(ResultDisplay.ResultantShearStress));
                // Any value missing from this switch throws, and AvailableResults would then throw
                // too, because it tests every value in Results.
                default: throw new IXRARIXException("Add a new ResultDisplay?");
            }
        }

        public static IEnumerable<ResultDisplay> AvailableResults(this IReadOnlyProject project)
        {
            return Results.Where(r => project.IsAvailable(r));
        }

        /// <summary>
        /// The string messages become the Return value for the not-yet-calculated cases; the
        /// category is returned only when both analyses exist.
        /// </summary>
        public static Return<ReportCategory> ValidateProps(this IReadOnlyProject proj)
        {
            if( proj.SimpleSectionProperties == null )
                return "Simple properties have not been calculated yet.";
            if( proj.AdvSectionProperties == null )
                return "Advanced properties have not been calculated yet.";

            // CheckProperties does not test either argument for null, so the two checks above must
            // run first.
            return CheckProperties(proj.SimpleSectionProperties, proj.AdvSectionProperties);
        }

        static ReportCategory CheckProperties(SimpleProperties simpleProps, AdvancedShapeProperties adv)
        {
            var ret = new ReportCategory("Simple vs. Advanced Results");

            ret.AddSubCategory(ReportError("Area", adv.Area, simpleProps.Area, ETUnit.Area));
            ret.AddSubCategory(ReportError("Ix", adv.Ix, simpleProps.Ix, ETUnit.MomentInertia));
            ret.AddSubCategory(ReportError("Iy", adv.Iy, simpleProps.Iy, ETUnit.MomentInertia));
            ret.AddSubCategory(ReportError("Ixy", adv.Ixy, simpleProps.Ixy, ETUnit.MomentInertia));
            ret.AddSubCategory(ReportError("Centroid X", adv.CentroidX, simpleProps.CentroidX, ETUnit.Length));
            ret.AddSubCategory(ReportError("Centroid Y", adv.CentroidY, simpleProps.CentroidY, ETUnit.Length));

            return ret;
        }

        /// <summary>
        /// Each item gets three rows in a fixed order: advanced value, simple value, then the error
        /// as a percentage with one decimal.
        /// </summary>
        static ReportCategory ReportError(string item, double advancedValue, double simpleValue, ETUnit unit)
        {
            ReportCategory ret = new ReportCategory(item);

            ret.AddResult(new DoubleReportResult("Advanced", advancedValue, unit, "Value from Advanced/FEA analysis"));
            ret.AddResult(new DoubleReportResult("Simple", simpleValue, unit, "Value from SB-Simple analysis"));

            double error = RelativeError(advancedValue, simpleValue);
            string percent = error.ToString("P1");
            ret.AddResult(new ReportResult("Error", percent, "The percent error between simple and advanced results."));

            return ret;
        }

        /// <summary>
        /// The error is relative to v2, the simple value. For example, v1 = 10.5 and v2 = 10 give
        /// |0.5 / 10| = 0.05, shown as about 5.0%. Two zeros give 0; if only one value is zero, the
        /// result is 1.0, so dividing by zero never happens.
        /// </summary>
        static double RelativeError(double v1, double v2)
        {
            bool zero1 = v1.IsZero();
            bool zero2 = v2.IsZero();
            if( zero1 && zero2 ) return 0.0;
            if( !zero1 && !zero2 )
            {
                double val = (v1 - v2) / v2;
                val = Math.Abs(val);
                return val;
            }

            return 1.0;
        }
    }
}
