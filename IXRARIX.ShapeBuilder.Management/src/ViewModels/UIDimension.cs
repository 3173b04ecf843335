/*
 * Read-only property-grid views of a Dimension and of a single DimensionTarget. Points are
 * formatted as lengths. UIDimension shows "?" for an endpoint without a valid location.
 * UIDimensionTarget shows "Not Available" when the target or its location is null, or when reading
 * the location throws.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using System.ComponentModel;
using Cartesian = IXRARIX.Core.Interfaces.Cartesian;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
	[DisplayName("Dimension")]
	public class UIDimension : UIObject
	{
		[Browsable(false)]
		public Dimension Wrapped { get; }
		[Browsable(false)]
		public Dimension Template { get; private set; }
		public void ClearTemplate()
		{
			Template = null;
		}

		public UIDimension(Dimension dimension) : base()
		{
			Wrapped = dimension;
		}

		/// <summary>
		/// The setter is empty; the shown value is whatever Text the Dimension reports.
		/// </summary>
		[Category("Dimension")]
		[ReadOnly(true)]
		public string Length
		{
			get
			{
				return Wrapped.Text;
			}
			set
			{

			}
		}

		[Category("Dimension")]
		[ReadOnly(true)]
		[Description("Drag the label in the graphic window to reposition the dimension")]
		public string Start
		{
			get
			{
				if (Wrapped.Start.HasValidCurrentLocation)
				{
					return ShowPoint(Wrapped.Start.CurrentLocation);
				}
				return "?";
			}
			set
			{

			}
		}

		[Category("Dimension")]
		[ReadOnly(true)]
		[Description("Drag the label in the graphic window to reposition the dimension")]
		public string End
		{
			get
			{
				if (Wrapped.End.HasValidCurrentLocation)
				{
					return ShowPoint(Wrapped.End.CurrentLocation);
				}
				return "?";
			}
			set
			{

			}
		}

		/// <summary>
		/// Formats with Unit.report, passing 0 and NumericOnly, and joins the results as "x, y".
		/// </summary>
		private string ShowPoint(IPoint3D pt)
		{
			var x = Unit.report(ETUnit.Length, pt.X, 0, ETUnitFormat.NumericOnly);
			var y = Unit.report(ETUnit.Length, pt.Y, 0, ETUnitFormat.NumericOnly);
			return x + ", " + y;
		}
	}

	[DisplayName("Point")]
	public class UIDimensionTarget : UIObject
    {
		[Browsable(false)]
		public DimensionTarget Wrapped { get; }

		public UIDimensionTarget(DimensionTarget target) : base()
		{
			Wrapped = target;
		}

		[Category("Location")]
		public string X
		{
			get
			{
				return Show(Cartesian.X);
			}
		}

		[Category("Location")]
		public string Y
		{
			get
			{
				return Show(Cartesian.Y);
			}
		}

		/// <summary>
		/// Each call reads the location again, so X and Y can each independently fall back to "Not
		/// Available".
		/// </summary>
		public string Show(Cartesian dir)
		{
			var point = GetPoint();
			var coordinate = point?.XYZ(dir);
			return Show(coordinate);
		}

		/// <summary>
		/// Any exception from reading CurrentLocation becomes null, so the grid shows "Not
		/// Available" instead of failing.
		/// </summary>
		private IPoint3D GetPoint()
		{
			try
			{
				return Wrapped?.CurrentLocation;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Uses Unit.DisplayDecimalPlaces for precision. A null coordinate yields the fixed
		/// fallback text.
		/// </summary>
		private static string Show(double? coordinate)
		{
			if (coordinate != null)
			{
				return Unit.show(ETUnit.Length, coordinate.Value, decimals: Unit.DisplayDecimalPlaces);
			}

			return "Not Available";
		}

		public override bool IsPropertyReadOnly(string propertyName)
		{
			return true;
		}
	}
}
