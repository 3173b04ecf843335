/*
 * Draws the model's shear-flow reference lines as a Model3D group: one vertical line for each X
 * location and one horizontal line for each Y location. Each line reaches past the model extents,
 * carries a label such as "X1" or "Y2" beyond both ends, and has a line joining the two label
 * points. Refresh rebuilds everything from the start each time. It leaves the content empty when
 * no project is open or the filter hides shear-flow lines.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.ShapeBuilder.Data.Model;
using SB = IXRARIX.ShapeBuilder.Management.SB;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace IXRARIX.ShapeBuilder.Graphics
{
	public class ShearFlowVisuals : ModelVisual3D
	{
		public ShearFlowVisuals()
		{
		}

		public void Refresh()
		{
			// Cleared first, so an early return leaves nothing drawn.
			this.Content = null;
			if (!SB.Controller.IsProjectOpen)
			{
				return;
			}
			if (!SBFilter.Filter.ShowShearFlowLines)
			{
				return;
			}
			var bounds = SB.Controller.Project.Model.Extents();
			var sizes = bounds.Sizes();
			var shearflowLocations = SB.Controller.Project.Model.ShearFlowLocations;
			var fontHeight = DimensionVisual.CalculateFontHeight(this);
			var group = new Model3DGroup();
			for (var i = 0; i < shearflowLocations.XLocations.Count; i++)
			{
				var x = shearflowLocations.XLocations[i];
				var (Y1, Y2) = createLineLengths(Cartesian.Y);
				createLine("X", i, x, Y1, x, Y2);
			}

			for (var i = 0; i < shearflowLocations.YLocations.Count; i++)
			{
				var y = shearflowLocations.YLocations[i];
				var (X1, X2) = createLineLengths(Cartesian.X);
				createLine("Y", i, X1, y, X2, y);
			}

			Content = group;


			//update line lengths based on model extents
			(double Item1, double Item2) createLineLengths(Cartesian dir)
			{
				var expander = sizes.XYZ(dir) * 0.25;
				var Y1 = bounds.MinimumPoint.XYZ(dir) - expander;
				var Y2 = bounds.MaximumPoint.XYZ(dir) + expander;
				return (Y1, Y2);
			}

			// Lines and text sit at z = 0.001, slightly above the z = 0 plane. The label number is
			// the location's index plus one.
			void createLine(string prefix, int i, double x1, double y1, double x2, double y2)
			{
				var line = Ab3d.Models.Line3DFactory.CreateLine3D(new Point3D(x1, y1, .001), new Point3D(x2, y2, .001), 1.0, Colors.Black, Ab3d.Common.Models.LineCap.Flat, Ab3d.Common.Models.LineCap.Flat,
				   this);
				group.Children.Add(line);

				var simpleLine = new Line3D(new IXRARIX.Core.Geometry.Point3D(x1, y1), new IXRARIX.Core.Geometry.Point3D(x2, y2));
				// Ratios of -offset and 1 + offset put each label one font height beyond the start
				// and end of the line. A 15-unit line with font height 1.5 gives ratios -0.1 and
				// 1.1.
				var textOffsetRatio = fontHeight / simpleLine.Length;
				var startPoint = simpleLine.PointAtRatio(-textOffsetRatio);
				var text = $"{prefix}{i + 1}";
				var startText = createText(text, startPoint.X, startPoint.Y);
				group.Children.Add(startText);

				var endPoint = simpleLine.PointAtRatio(1 + textOffsetRatio);
				var endText = createText(text, endPoint.X, endPoint.Y);
				group.Children.Add(endText);

				var arrowLine = new GeometryModel3D(IXRARIX.UI.Graphics.BaseVisual3D.Line(
								   new Point3D(startPoint.X, startPoint.Y, .001),
								   new Point3D(endPoint.X, endPoint.Y, .001),
								   fontHeight / 2, 4, false, false), null);
				group.Children.Add(arrowLine);
			}

			Model3D createText(string text,double x,double y)
			{
				return Ab3d.Models.Text3DFactory.CreateCenteredText3D(
				new Point3D(x, y, .001),
				new Vector3D(1, 0, 0),
				new Vector3D(0, 1, 0), text,
				Colors.Black,
				fontHeight, 1.25, this);
			}
		}
	}
}
