/*
 * Provides the shared base for builders that turn shape-analysis results into database shapes,
 * plus a factory that picks a concrete builder from the requested DB shape type. ConstructBuilder
 * reads optional advanced results and computes the model's minimum corner. For blob shapes it also
 * converts the flat mesh boundaries into straight-segment outlines and holes. The protected
 * helpers serve derived builders: GetZ while copying results, UnknownZ when listing missing
 * properties, and JToDouble, CwToDouble and CheckZs at export, where a missing value becomes an
 * IXRARIXException. Category sorts each property into a required, optional or analysis-derived
 * group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Mesher;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.FEA.ShapeAnalysis;

namespace IXRARIX.ShapeBuilder.Data.DBBuilders
{
    public abstract class BaseBuilder : UIObject
    {
        /// <summary>
        /// Asserts its inputs, then creates the builder matching shapeType and passes it only the
        /// values that shape takes; minPoint goes only to the angle, channel, double-angle and tee
        /// builders.
        /// </summary>
        public static BaseBuilder ConstructBuilder(Type shapeType, string defaultMat, IEnumerable<IMeshArea> flatModel, SimpleProperties simpleResults, 
                                                   AdvancedShapeProperties advResults)
        {
            // Assert variables
            Debugging.AssertObject(shapeType, "shapeType sent to SetShapeType");
            Debugging.AssertString(defaultMat, "defaultMat sent to SetShapeType");
            Debugging.AssertObject(flatModel, "flatModel sent to SetShapeType");
            Debugging.AssertCondition(flatModel.Count() > 0, "empty flat model sent to SetShapeType");
            Debugging.AssertObject(simpleResults, "simpleResults sent to SetShapeType");

            double? j = null;
            double? cw = null;
            double? cx = null;
            double? angle = null;
            // Without advanced results, J, Cw, shear centre X and Ro stay null and builders
            // receive nulls; AngleBuilder, for instance, then lists J and Cw as unknown.
            if (advResults != null)
            {
                j = advResults.J;
                cw = advResults.Cw;
                cx = advResults.ShearCenterX;
                angle = advResults.Ro;
            }
            // Computed for every type, even though only some builders take it. It uses outer
            // boundary corners only and ignores holes.
            IPoint3D minPoint = FindMinPoint(flatModel);

            // Set the DB_BaseCalculation specific builder
            BaseBuilder reval = null;
            // Types are matched by exact equality, so a subclass of a listed DB type falls through
            // to the final assertion.
            if (shapeType == typeof(DB_AnalysisBlob))
            {
                // Blob shapes carry their geometry as line-segment loops instead of a reference
                // point.
                SetArcGeometry(flatModel, out List<Arc2D[]> outlines, out List<Arc2D[]> holes);
                reval = new BlobBuilder(simpleResults, defaultMat, j, outlines, holes);
            }
            else if (shapeType == typeof(DB_Angle))
            {
                reval = new AngleBuilder(simpleResults, defaultMat, j, cw, minPoint);
            }
            else if (shapeType == typeof(DB_Channel))
            {
                reval = new ChannelBuilder(simpleResults, defaultMat, j, cw, cx, minPoint);
            }
            else if (shapeType == typeof(DB_Circle))
            {
                reval = new CircleBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(DB_DoubleAngle))
            {
                reval = new DoubleAngleBuilder(simpleResults, defaultMat, j, cw, angle, minPoint);
            }
            else if (shapeType == typeof(DB_Glulam))
            {
                reval = new GlulamBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(DB_IShape))
            {
                reval = new IShapeBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(DB_Pipe))
            {
                reval = new PipeBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(DB_Post))
            {
                reval = new PostBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(DB_Rebar))
            {
                reval = new RebarBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(DB_Rectangle))
            {
                reval = new RectangleBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(DB_RectangularTube))
            {
                reval = new RectangularTubeBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(DB_Rod))
            {
                reval = new RodBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(DB_SawnLumber))
            {
                reval = new SawnLumberBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(DB_SCL))
            {
                reval = new SCLBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(DB_Tee))
            {
                reval = new TeeBuilder(simpleResults, defaultMat, j, cw, minPoint);
            }
            else if (shapeType == typeof(DB_Zee))
            {
                reval = new ZeeBuilder(simpleResults, defaultMat, j, cw);
            }
            else
            {
                Debugging.AssertCondition(false, "did you add a new shape DB type?");
            }
            // Null when no branch matched.
            return reval;
        }

        /// <summary>
        /// Produces one closed loop per area boundary in outlines and one per hole in holes. Holes
        /// from all areas share a single list, with no record of which outline each belongs to.
        /// </summary>
        private static void SetArcGeometry(IEnumerable<IMeshArea> flatModel, out List<Arc2D[]> outlines, out List<Arc2D[]> holes)
        {
            // Assert variables
            Debugging.AssertObject(flatModel, "flatModel sent to SetArcGeometry");

            outlines = new List<Arc2D[]>();
            holes = new List<Arc2D[]>();

            // Create the arc geometry by copying the boundary points and creating arcs between them & defaulting to line segements
            foreach (IMeshArea area in flatModel)
            {
                Arc2D[] boundaryArc = GetArcs(area.Boundary.CornerPoints);
                outlines.Add(boundaryArc);

                foreach (IPolygon3D hole in area.Holes)
                {
                    Arc2D[] holeArc = GetArcs(hole.CornerPoints);
                    holes.Add(holeArc);
                }
            }
        }

        /// <summary>
        /// Pairs each point with the next and the last with the first, closing the loop. Points A,
        /// B, C give segments A-B, B-C, C-A; a single point gives one segment from the point to
        /// itself.
        /// </summary>
        private static Arc2D[] GetArcs(IEnumerable<IPoint3D> boundaryPoints)
        {
            // Assert variables
            Debugging.AssertObject(boundaryPoints, "boundaryPoints sent to GetArcs");
            Debugging.AssertCondition(boundaryPoints.Count() > 0, "empty list of boundary points sent to GetArcs");

            List<IPoint3D> boundaryPointsList = boundaryPoints.ToList();
            int pointCount = boundaryPointsList.Count;
            Arc2D[] reval = new Arc2D[pointCount];

            for (int i = 0; i < pointCount; ++i)
            {
                IPoint3D point1 = boundaryPointsList[i];
                IPoint3D point2 = boundaryPointsList[0];
                if (i < pointCount - 1)
                {
                    point2 = boundaryPointsList[i + 1];
                }

                // Not an arc, just make a line segment.
                reval[i] = new Arc2D(point1, point2);
            }

            return reval;
        }

        /// <summary>
        /// Takes the smallest X and smallest Y independently, so the result is the bounding-box
        /// corner and need not be a real vertex: corners (2, 5) and (4, 1) give (2, 1, 0).
        /// </summary>
        private static IPoint3D FindMinPoint(IEnumerable<IMeshArea> flatModel)
        {
            // Assert variables
            Debugging.AssertObject(flatModel, "flatModel sent to FindMinPoint");
            Debugging.AssertCondition(flatModel.Count() > 0, "empty model sent to FindMinPoint");
            
            List<IPoint3D> points = flatModel.SelectMany(area => area.Boundary.CornerPoints).ToList();

            double minX = points.Select(p => p.X).Min();
            double minY = points.Select(p => p.Y).Min();

            return new Point3D(minX, minY, 0.0);
        }

        public abstract DB_Base ConstructRealShape(string shapeName, string category, string database, out string error);

        /// <summary>
        /// Unknown properties are tested first, so a name in both lists is shown as required.
        /// Anything in neither list is treated as a result of the analysis.
        /// </summary>
        public override string Category(string propertyName)
        {
            string cat = "Properties From ShapeBuilder Analysis";
            if (UnknownProperties.Contains(propertyName))
            {
                cat = "Required Properties";
            }
            else if (OptionalProperties.Contains(propertyName))
            {
                cat = "Optional Properties";
            }
            return cat;
        }

        public BaseBuilder(string defaultMaterial)
        {
            DefaultMaterial = defaultMaterial;
        }

        // Only note the optional required
        [Browsable(false)]
        public virtual IEnumerable<string> OptionalProperties => new string[] { "ShearArea1", "ShearArea2" };

        // Both Required should note the required
        [Browsable(false)]
        public abstract IEnumerable<string> UnknownProperties { get; }

        [Browsable(false)]
        public string DefaultMaterial { get; set; }

        protected static double JToDouble(double? j)
        {
            return ToDouble(j, "J");
        }

        protected static double CwToDouble(double? cw)
        {
            return ToDouble(cw, "Cw");
        }

        /// <summary>
        /// Unwraps a value that export needs. A null becomes an IXRARIXException such as "J must be
        /// set before exporting", which the ConstructRealShape methods here catch into their error
        /// output.
        /// </summary>
        protected static double ToDouble(double? d, string name)
        {
            if (!d.HasValue)
            {
                throw new IXRARIXException(name + " must be set before exporting");
            }
            return d.Value;
        }

        /// <summary>
        /// Applies only to builders that implement ICrossSectionProperties. Zero, or the -1
        /// placeholder from GetZ, in either Zx or Zy blocks export.
        /// </summary>
        protected void CheckZs()
        {
            if ((this is ICrossSectionProperties p) && ((p.Zx <= 0.0) || (p.Zy <= 0.0)))
            {
                throw new IXRARIXException("Plastic section modulii must be set before exporting");
            }
        }

        /// <summary>
        /// Missing values become -1. The flag is OR-ed and never reset, so one shared flag records
        /// whether any of several calls saw a null.
        /// </summary>
        protected static double GetZ(double? z, ref bool missing)
        {
            missing |= !z.HasValue;
            return z ?? -1.0;
        }

        /// <summary>
        /// Adds Zx and Zy together because a single flag covers both.
        /// </summary>
        protected static void UnknownZ(List<string> properties, bool neededZ)
        {
            if (neededZ)
            {
                properties.Add("Zx");
                properties.Add("Zy");
            }
        }
    }
}
