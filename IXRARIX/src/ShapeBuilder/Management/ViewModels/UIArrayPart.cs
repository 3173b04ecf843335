/*
 * Exposes an array part's array and side-point settings in a property grid without editing the
 * part directly. Each setter first clears ArrayTemplate and, only if the value really changes,
 * stores a modified clone of the wrapped part there, so at most one pending edit is held and a
 * no-op assignment leaves none. The polar names n, m, r and s are aliases over the Cartesian
 * counts and spacings. Visible decides which set to show from IsArray and UsePolarArray.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using System;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
    [DisplayName("Section Part")]
    public class UIArrayPart : UISectionPart
    {
        #region Public Properties
        [Browsable(false)]
        public ArrayPart WrappedArrayPart { get { return this.WrappedShape as ArrayPart; } }

        /// <summary>
        /// This is a typed view over the inherited Template; writing it replaces whatever the
        /// previous setter stored.
        /// </summary>
        [Browsable(false)]
        ArrayPart ArrayTemplate { get { return Template as ArrayPart; } set { Template = value; } }

        [Description("Should there be an array of parts based on this shape")]
        [DisplayName("Is Array?")]
        [Category("Array")]
        public bool IsArray
        {
            // A part counts as an array when either count exceeds one; for example, counts of 1
            // and 1 mean a single shape.
            get { return WrappedArrayPart.Count1 > 1 || WrappedArrayPart.Count2 > 1; }
            set
            {
                ArrayTemplate = null;
                if (IsArray != value)
                {
                    // Turning the array on delegates to StructuralSection.GenerateShapeArray to
                    // build the template, instead of changing one field of a clone.
                    if (value)
                        ArrayTemplate = StructuralSection.GenerateShapeArray(WrappedArrayPart);
                    else
                    {
                        // Turning the array off keeps the other array settings in the clone but
                        // forces both counts to 1, which makes IsArray false for the template.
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
            get { return WrappedArrayPart.UsePolarArray; }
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
        [Reflection.IntValueRange(int.MaxValue, 1)]
        [Category("Array")]
        public int CountX
        {
            get { return WrappedArrayPart.Count1; }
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

        [Description("Number of shapes to generate in each ring")]
        [Category("Array")]
        [Reflection.IntValueRange(int.MaxValue, 2)]
        public int n
        {
            // n, m, r and s share storage with CountX, CountY, SpacingX and SpacingY, so switching
            // UsePolarArray keeps the numbers and only relabels them, and their setters go through
            // the same template logic.
            get { return CountX; }
            set { CountX = value; }
        }

        [Description("Number of polar rings")]
        [Category("Array")]
        [Reflection.IntValueRange(int.MaxValue, 1)]
        public int m
        {
            get { return CountY; }
            set { CountY = value; }
        }

        [Description("Radius of the first polar ring")]
        [Category("Array")]
        [Reflection.Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        public double r
        {
            get { return SpacingX; }
            set { SpacingX = value; }
        }

        [Description("Spacing of polar rings after the first one")]
        [Category("Array")]
        [Reflection.Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        public double s
        {
            get { return SpacingY; }
            set { SpacingY = value; }
        }

        [Description("Number of shapes to generate in the Y direction")]
        [DisplayName("Count in Y")]
        [Reflection.IntValueRange(int.MaxValue, 1)]
        [Category("Array")]
        public int CountY
        {
            get { return WrappedArrayPart.Count2; }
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

        [Description("Spacing of shapes to generate in the X direction")]
        [DisplayName("Spacing in X")]
        [Reflection.Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Category("Array")]
        public double SpacingX
        {
            get { return WrappedArrayPart.Spacing1; }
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
        [DisplayName("Spacing in Y")]
        [Reflection.Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Category("Array")]
        public double SpacingY
        {
            get { return WrappedArrayPart.Spacing2; }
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

        [Reflection.BooleanText("Yes", "No")]
        [DisplayName("Generate Side Points")]
        [Category("Side Points")]
        public bool GenerateSidePoints
        {
            get { return WrappedArrayPart.GenerateSidePoints; }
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

        [Description("The smallest side that will have a point placed at its mid-point.")]
        [DisplayName("Min. Side Length")]
        [Reflection.Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Category("Side Points")]
        public double SidePointMinLength
        {
            get { return WrappedArrayPart.SidePointMinLength; }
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

        #region Public Methods
        public UIArrayPart(ArrayPart shape) : base(shape)
        {}

        public override bool Visible(string propertyName, string categoryName)
        {
            // Anything the base class hides stays hidden; the checks below can only hide more.
            if (!base.Visible(propertyName, categoryName)) return false;

            string[] pick1 = new string[] { "CountX", "CountY", "SpacingX", "SpacingY" };
            string[] pick2 = new string[] { "n", "m", "s", "r" };

            if (pick1.Contains(propertyName))
            {
                // In a Cartesian array, spacing is meaningless when there is only one shape in
                // that direction, so SpacingX is hidden when the X count is 1 and SpacingY when
                // the Y count is 1. For example, CountX 3 and CountY 1 shows CountX, CountY and
                // SpacingX.
                if (!UsePolarArray && "SpacingX" == propertyName)
                    if (1 == n) return false;
                if (!UsePolarArray && "SpacingY" == propertyName)
                    if (1 == m) return false;
                // Apart from the spacing cases above, the Cartesian rows are shown only for a
                // non-polar array.
                return IsArray && !UsePolarArray;
            }

            if (pick2.Contains(propertyName))
            {
                // With a single ring there is no later ring to space, so s is hidden when m is 1,
                // while r stays visible.
                if (UsePolarArray && "s" == propertyName)
                    if (1 == m) return false;
                return IsArray && UsePolarArray;
            }

            // The polar toggle only matters once the part is an array.
            if (propertyName == "UsePolarArray")
                return IsArray;

            if (propertyName == "SidePointMinLength")
                return GenerateSidePoints;

            return true;
        }

        public override bool IsPropertyReadOnly(string propertyName)
        {
            // While the part is locked, every property except IsLocked is read-only, so the lock
            // itself can still be cleared.
            if (!"IsLocked".Equals(propertyName))
                if (IsLocked) return true;
            return base.IsPropertyReadOnly(propertyName);
        }
        #endregion
    }
}
