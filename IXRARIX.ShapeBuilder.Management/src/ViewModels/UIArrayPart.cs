/*
 * Adds array and side-point settings to a section part in the property grid. No setter changes
 * WrappedArrayPart. Each clears ArrayTemplate first and, only when the value differs, stores a
 * modified clone (or a generated array) there. After a set, Template is therefore null for no
 * change or holds the proposed part. The lowercase n, m, r and s forward to CountX, CountY,
 * SpacingX and SpacingY, and Visible shows one set or the other depending on UsePolarArray. A
 * locked part is read-only except for IsLocked.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Model;
using System;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
	[DisplayName("Section Part")]
	public class UIArrayPart : UISectionPart
	{
		/// <summary>
		/// The "as" cast gives null if WrappedShape is not an ArrayPart.
		/// </summary>
		[Browsable(false)]
		public ArrayPart WrappedArrayPart { get { return WrappedShape as ArrayPart; } }
		[Browsable(false)]
		private ArrayPart ArrayTemplate { get { return Template as ArrayPart; } set { Template = value; } }

		public UIArrayPart(ArrayPart shape) : base(shape)
		{
		}

		#region Array
		/// <summary>
		/// True when either count exceeds 1; for example, Count1 = 3 and Count2 = 1 gives true.
		/// Switching on asks StructuralSection.GenerateShapeArray for the proposed part. Switching
		/// off clones the part and resets both counts to 1.
		/// </summary>
		[Description("Should there be an array of parts based on this shape")]
		[DisplayName("Is Array?")]
		[Category("Array")]
		public bool IsArray
		{
			get
			{
				return WrappedArrayPart.Count1 > 1 || WrappedArrayPart.Count2 > 1;
			}
			set
			{
				// Clearing first means a proposal left by an earlier edit is not reused when the
				// new value equals the current one.
				ArrayTemplate = null;
				if (IsArray != value)
				{
					if (value)
					{
						ArrayTemplate = StructuralSection.GenerateShapeArray(WrappedArrayPart);
					}
					else
					{
						ArrayTemplate = WrappedArrayPart.ArrayPartClone();
						ArrayTemplate.Count1 = 1;
						ArrayTemplate.Count2 = 1;
					}
				}
			}
		}

		[Description("Should the array use a polar coordinate system?")]
		[DisplayName("Use Polar Array?")]
		[Category("Array")]
		public bool UsePolarArray
		{
			get
			{
				return WrappedArrayPart.UsePolarArray;
			}
			set
			{
				ArrayTemplate = null;
				if (value != UsePolarArray)
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.UsePolarArray = value;
				}
			}
		}

		[Description("Number of shapes to generate in the X direction")]
		[DisplayName("Count in X")]
		[Category("Array")]
		[IntValueRange(int.MaxValue, 1)]
		public int CountX
		{
			get
			{
				return WrappedArrayPart.Count1;
			}
			set
			{
				ArrayTemplate = null;
				if (CountX != value)
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.Count1 = value;
				}
			}
		}

		/// <summary>
		/// Reads and writes Count1 through CountX. It declares a range bound of 2 where CountX
		/// declares 1, although both reach the same field.
		/// </summary>
		[Description("Number of shapes to generate in each ring")]
		[Category("Array")]
		[IntValueRange(int.MaxValue, 2)]
		public int n
		{
			get
			{
				return CountX;
			}
			set
			{
				CountX = value;
			}
		}

		/// <summary>
		/// Same value as CountY (Count2), shown under the polar name.
		/// </summary>
		[Description("Number of polar rings")]
		[Category("Array")]
		[IntValueRange(int.MaxValue, 1)]
		public int m
		{
			get
			{
				return CountY;
			}
			set
			{
				CountY = value;
			}
		}

		/// <summary>
		/// Same value as SpacingX (Spacing1), shown under the polar name.
		/// </summary>
		[Description("Radius of the first polar ring")]
		[Units(ETUnit.Length, ETUnitRange.NonZeroPositive)]
		[Category("Array")]
		public double r
		{
			get
			{
				return SpacingX;
			}
			set
			{
				SpacingX = value;
			}
		}

		/// <summary>
		/// Same value as SpacingY (Spacing2), shown under the polar name.
		/// </summary>
		[Description("Spacing of polar rings after the first one")]
		[Units(ETUnit.Length, ETUnitRange.NonZeroPositive)]
		[Category("Array")]
		public double s
		{
			get
			{
				return SpacingY;
			}
			set
			{
				SpacingY = value;
			}
		}

		[Description("Number of shapes to generate in the Y direction")]
		[DisplayName("Count in Y")]
		[Category("Array")]
		[IntValueRange(int.MaxValue, 1)]
		public int CountY
		{
			get
			{
				return WrappedArrayPart.Count2;
			}
			set
			{
				ArrayTemplate = null;
				if (CountY != value)
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.Count2 = value;
				}
			}
		}

		/// <summary>
		/// Compared with DoubleUtility.Equals, so a value equal by that test leaves Template null.
		/// </summary>
		[Description("Spacing of shapes to generate in the X direction")]
		[Units(ETUnit.Length, ETUnitRange.NonZeroPositive)]
		[DisplayName("Spacing in X")]
		[Category("Array")]
		public double SpacingX
		{
			get
			{
				return WrappedArrayPart.Spacing1;
			}
			set
			{
				ArrayTemplate = null;
				if (!DoubleUtility.Equals(SpacingX, value))
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.Spacing1 = value;
				}
			}
		}

		[Description("Spacing of shapes to generate in the Y direction")]
		[Units(ETUnit.Length, ETUnitRange.NonZeroPositive)]
		[DisplayName("Spacing in Y")]
		[Category("Array")]
		public double SpacingY
		{
			get
			{
				return WrappedArrayPart.Spacing2;
			}
			set
			{
				ArrayTemplate = null;
				if (!DoubleUtility.Equals(SpacingY, value))
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.Spacing2 = value;
				}
			}
		}

		#endregion

		#region Side points

		[Category("Side Points")]
		[DisplayName("Generate Side Points")]
		[BooleanText("Yes", "No")]
		public bool GenerateSidePoints
		{
			get
			{
				return WrappedArrayPart.GenerateSidePoints;
			}
			set
			{
				ArrayTemplate = null;
				if (GenerateSidePoints != value)
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.GenerateSidePoints = value;
				}
			}
		}
		/// <summary>
		/// Compared with plain !=. Only visible while GenerateSidePoints is true.
		/// </summary>
		[Category("Side Points")]
		[DisplayName("Min. Side Length")]
		[Units(ETUnit.Length, ETUnitRange.NonZeroPositive)]
		[Description("The smallest side that will have a point placed at its mid-point.")]
		public double SidePointMinLength
		{
			get
			{
				return WrappedArrayPart.SidePointMinLength;
			}
			set
			{
				ArrayTemplate = null;
				if (SidePointMinLength != value)
				{
					ArrayTemplate = WrappedArrayPart.ArrayPartClone();
					ArrayTemplate.SidePointMinLength = value;
				}
			}
		}
		#endregion

		/// <summary>
		/// The base rules are checked first, so anything the base hides stays hidden. For a
		/// non-polar array with CountX = 1 and CountY = 3, SpacingX is hidden and SpacingY is
		/// shown. For a polar array with m = 1, s is hidden while n, m and r stay visible.
		/// UsePolarArray appears only for arrays, and SidePointMinLength only when side points are
		/// generated.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName)
		{
			if (!base.Visible(propertyName, categoryName))
			{
				return false;
			}
			string[] singleProps = new string[] { "CountX", "CountY", "SpacingX", "SpacingY" };
			string[] polarProps = new string[] { "n", "m", "s", "r" };
			if (singleProps.Contains(propertyName))
			{
				if (!UsePolarArray && "SpacingX" == propertyName && 1 == n)
				{
					// no need to show the spacing as there is only one part in x
					return false;
				}
				if (!UsePolarArray && "SpacingY" == propertyName && 1 == m)
				{
					// no need to show the spacing as there is only one part in y
					return false;
				}
				return IsArray && !UsePolarArray;
			}
			else if (polarProps.Contains(propertyName))
			{
				if (UsePolarArray && "s" == propertyName && 1 == m)
				{
					// no need to show the spacing of polar rings as there is only one ring
					return false;
				}
				return IsArray && UsePolarArray;
			}
			else if (propertyName == "UsePolarArray")
			{
				return IsArray;
			}
			else if (propertyName == "SidePointMinLength")
			{
				return GenerateSidePoints;
			}

			return true;
		}

		/// <summary>
		/// IsLocked itself stays editable; otherwise a locked part could never be unlocked from the
		/// grid.
		/// </summary>
		public override bool IsPropertyReadOnly(string propertyName)
		{
			if (propertyName != "IsLocked" && this.IsLocked)
			{
				return true;
			}
			return base.IsPropertyReadOnly(propertyName);
		}
	}
}
