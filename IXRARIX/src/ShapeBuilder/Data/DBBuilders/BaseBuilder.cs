/*
 * Provides the shared base for builders that turn shape-analysis results into database shape
 * records, plus the factory that picks and fills the right builder. ConstructBuilder checks its
 * inputs and takes J, Cw, shear center X and Ro from the optional advanced results. It also finds
 * the model's lowest corner and, for a blob, converts every boundary into a closed ring of arcs.
 * Subclasses create the record in ConstructRealShape and list their missing inputs through
 * UnknownProperties, using the static conversion and plastic-modulus helpers defined here.
 * Category uses those lists to sort each property into required, optional or analysis-derived
 * groups for display.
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
        /// In AngleBuilder, failures are reported through error rather than thrown, and the
        /// returned shape can then be null.
        /// </summary>
        public abstract DB_Base ConstructRealShape(string shapeName, string category, string database,
            out string error);

        public BaseBuilder(string defaultMaterial)
        {
            DefaultMaterial = defaultMaterial;
        }

        [Browsable(false)]
        public virtual IEnumerable<string> OptionalProperties
        {
            // Both shear areas are optional for any builder that does not override this. Category
            // places them under Optional Properties unless they also appear in UnknownProperties.
            get
            {
                return new[] { "ShearArea1", "ShearArea2" };
            }
        }

        [Browsable(false)]
        public abstract IEnumerable<string> UnknownProperties { get; }

        protected static double JToDouble(double? j)
        {
            return ToDouble(j, "J");
        }

        protected static double CwToDouble(double? cw)
        {
            return ToDouble(cw, "Cw");
        }

        /// <summary>
        /// Turns a missing nullable value into an IXRARIXException named after the property, such
        /// as "J must be set before exporting". A present value, including 0, is returned
        /// unchanged.
        /// </summary>
        protected static double ToDouble(double? d, string name)
        {
            if (!d.HasValue)
            {
                throw new IXRARIXException(name + " must be set before exporting");
            }
            return d.Value;
        }

        protected void CheckZs()
        {
            // Fails when the section-properties view of this builder has a Zx or Zy of zero or
            // less, so a modulus left at -1 by GetZ counts as unset here.
            if ((this as ICrossSectionProperties).Map(p => p != null && (p.Zx <= 0 || p.Zy <= 0)))
            {
                throw new IXRARIXException("Plastic section modulii must be set before exporting");
            }

        }

        /// <summary>
        /// Ors into missing rather than overwriting it, so one flag can be shared across several
        /// calls. A null z becomes -1, a value that CheckZs treats as not set.
        /// </summary>
        protected static double GetZ(double? z, ref bool missing)
        {
            missing = missing || (!z.HasValue);
            return z ?? -1;
        }

        /// <summary>
        /// Adds Zx and Zy together, because the single flag only records that at least one of them
        /// was missing.
        /// </summary>
        protected static void UnknownZ(List<string> properties, bool neededZ)
        {
            if (neededZ)
            {
                properties.Add("Zx");
                properties.Add("Zy");
            }
        }

        public static BaseBuilder ConstructBuilder(Type shapeType, string defaultMat,
           IEnumerable<IMeshArea> flatModel, SimpleProperties simpleResults,
            AdvancedShapeProperties advResults)
        {
            Debugging.AssertObject(shapeType, "shapeType sent to SetShapeType");
            Debugging.AssertString(defaultMat, "defaultMat sent to SetShapeType");
            Debugging.AssertObject(flatModel, "flatModel sent to SetShapeType");
            Debugging.AssertCondition(flatModel.Count() > 0, "empty flat model sent to SetShapeType");
            Debugging.AssertObject(simpleResults, "simpleResults sent to SetShapeType");

            // Without advanced results these stay null, so builders that take them, such as
            // AngleBuilder, list J and Cw as unknown.
            double? j = null;
            double? cw = null;
            double? shearCenterX = null;
            double? ro = null;

            if (advResults != null)
            {
                j = advResults.J;
                cw = advResults.Cw;
                shearCenterX = advResults.ShearCenterX;
                ro = advResults.Ro;
            }

            // Computed for every shape type but passed only to the angle, channel, double-angle
            // and tee builders.
            var minPoint = FindMinPoint(flatModel);
            BaseBuilder builder = null;
            // Matches the exact requested Type; a subclass of a listed builder type falls through
            // to the final branch.
            if (shapeType == typeof(BlobBuilder))
            {
                List<Arc2D[]> outlines;
                List<Arc2D[]> holes;
                SetArcGeometry(flatModel, out outlines, out holes);
                builder = new BlobBuilder(simpleResults, defaultMat, j, outlines, holes);
            }
            else if (shapeType == typeof(AngleBuilder))
            {
                builder = new AngleBuilder(simpleResults, defaultMat, j, cw, minPoint);
            }
            else if (shapeType == typeof(ChannelBuilder))
            {
                builder = new ChannelBuilder(simpleResults, defaultMat, j, cw, shearCenterX, minPoint);
            }
            else if (shapeType == typeof(CircleBuilder))
            {
                builder = new CircleBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(DoubleAngleBuilder))
            {
                builder = new DoubleAngleBuilder(simpleResults, defaultMat, j, cw, ro, minPoint);
            }
            else if (shapeType == typeof(GlulamBuilder))
            {
                builder = new GlulamBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(IShapeBuilder))
            {
                builder = new IShapeBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(PipeBuilder))
            {
                builder = new PipeBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(PostBuilder))
            {
                builder = new PostBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(RebarBuilder))
            {
                builder = new RebarBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(RectangleBuilder))
            {
                builder = new RectangleBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(RectangularTubeBuilder))
            {
                builder = new RectangularTubeBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(RodBuilder))
            {
                builder = new RodBuilder(simpleResults, defaultMat);
            }
            else if (shapeType == typeof(SawnLumberBuilder))
            {
                builder = new SawnLumberBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(SCLBuilder))
            {
                builder = new SCLBuilder(simpleResults, defaultMat, j, cw);
            }
            else if (shapeType == typeof(TeeBuilder))
            {
                builder = new TeeBuilder(simpleResults, defaultMat, j, cw, minPoint);
            }
            else if (shapeType == typeof(ZeeBuilder))
            {
                builder = new ZeeBuilder(simpleResults, defaultMat, j, cw);
            }
            else
            {
                // builder stays null in this branch, so the caller receives null if the assertion
                // lets execution continue.
                Debugging.AssertCondition(false, "did you add a new shape DB type?");
            }

            return builder;
        }

        private static void SetArcGeometry(IEnumerable<IMeshArea> flatModel, out List<Arc2D[]> outlines,
            out List<Arc2D[]> holes)
        {
            Debugging.AssertObject(flatModel, "flatModel sent to SetArcGeometry");
            outlines = new List<Arc2D[]>();
            holes = new List<Arc2D[]>();
            // Each area adds one outline, while holes from all areas go into a single flat list.
            // For example, two areas, the first with two holes, give two outlines and two holes.
            foreach (var area in flatModel)
            {
                var arcs = GetArcs(area.Boundary.CornerPoints);
                outlines.Add(arcs);
                foreach (var hole in area.Holes)
                {
                    var holeArcs = GetArcs(hole.CornerPoints);
                    holes.Add(holeArcs);
                }
            }
        }

        private static Arc2D[] GetArcs(IEnumerable<IPoint3D> boundaryPoints)
        {
            Debugging.AssertObject(boundaryPoints, "boundaryPoints sent to GetArcs");
            Debugging.AssertCondition(boundaryPoints.Count() > 0, "empty list of boundary points sent to GetArcs");
            var lst = boundaryPoints.ToList();
            var count = lst.Count;
            var arcs = new Arc2D[count];
            // n corner points give n arcs, and the last arc closes the ring: points A, B, C give
            // A-B, B-C and C-A. A single point gives one arc from that point to itself.
            for (int i = 0; i < count; i++)
            {
                var p1 = lst[i];
                //wrap around for the last one
                var p2 = lst[0];
                if (i < count - 1)
                {
                    p2 = lst[i + 1];
                }
                arcs[i] = new Arc2D(p1, p2);
            }
            return arcs;
        }

        private static IPoint3D FindMinPoint(IEnumerable<IMeshArea> flatModel)
        {
            Debugging.AssertObject(flatModel, "flatModel sent to FindMinPoint");
            Debugging.AssertCondition(flatModel.Count() > 0, "empty model sent to FindMinPoint");
            // Only outer boundary corners are counted; corners of holes are ignored.
            var points = flatModel.SelectMany(area => area.Boundary.CornerPoints).ToList();
            // The X and Y minima are taken separately, so corners (1,5) and (3,2) give (1,2,0),
            // which need not be a corner of the shape.
            var x = points.Select(p => p.X).Min();
            var y = points.Select(p => p.Y).Min();
            return new Point3D(x, y, 0);
        }

        //this does the magic to group all the properties into required optional and everything else
        public override string Category(string propertyName)
        {
            // UnknownProperties is checked first, so a name in both lists counts as required. In
            // AngleBuilder a null J puts J under "Required Properties", while ShearArea1 goes
            // under "Optional Properties".
            var category = "Properties From ShapeBuilder Analysis";
            if (UnknownProperties.Contains(propertyName))
            {
                category = "Required Properties";
            }
            else if (OptionalProperties.Contains(propertyName))
            {
                category = "Optional Properties";
            }
            return category;
        }

        /// <summary>
        /// Filled by the constructor from the factory's defaultMat, and passed by AngleBuilder into
        /// each DB_Angle it creates.
        /// </summary>
        [Browsable(false)]
        public string DefaultMaterial { get; set; }
    }
}
