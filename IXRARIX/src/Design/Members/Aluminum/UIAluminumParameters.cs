/*
 * Presents aluminum design parameters as an editable property grid object, reading every displayed
 * value from the original builder mOriginal and recording an edit in a separate builder mTemplate.
 * Each property setter first clears mTemplate, and only if the new value differs from mOriginal
 * does it call UpdateTemplate to copy mOriginal and set that one field. Material overrides are
 * edited through a separate helper object, and the Template getter folds them into a template when
 * they differ from the original. The UIObject overrides supply enum display names, hide dependent
 * properties, and fix how categories are named, ordered and expanded.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Utility.Reflection.Converters;
using IXRARIX.Data;

namespace IXRARIX.Design.Members.Aluminum
{
    /// <summary>
    /// Display name shown for this object in the property grid.
    /// </summary>
    [DisplayName("Aluminum Design")]
    public class UIAluminumParameters : UIDesignParameters<AluminumParameters.Builder>
    {

		/// <summary>
		/// Specification display names, built from AluminumCodes.Name on first use; EnumConverter
		/// returns it for the Specification property.
		/// </summary>
		static readonly Lazy<System.Collections.Generic.IReadOnlyDictionary<string, Enum>> mSpecificationMap = UIObject.MakeLazyMap(AluminumCodes.Specifications, s => AluminumCodes.Name(s));

		/// <summary>
		/// Display text for each heat-affected zone type, returned by EnumConverter for the
		/// HeatAffected property.
		/// </summary>
		static readonly System.Collections.Generic.Dictionary<string, Enum> mHeatAffectedMap = new System.Collections.Generic.Dictionary<string, Enum>() {
			["Not Heat-Affected"] = Members.HeatAffectedZone.ZoneType.None,
			["Heat-Affected, Full Length"] = Members.HeatAffectedZone.ZoneType.FullLength,
			["Heat-Affected, Partial Length"] = Members.HeatAffectedZone.ZoneType.Fractions,
		};

		/// <summary>
		/// Fixed order of the seven property grid categories, returned unchanged by
		/// GetOrderedCategories.
		/// </summary>
		static readonly ImmutableList<string> mCategoryOrder = ImmutableList<string>.Empty
			.Add("Aluminum")
			.Add("Bracing")
			.Add("Deflections - Strong (dy)")
			.Add("Deflections - Weak (dz)")
			.Add("Size Constraints")
			.Add("Axial")
			.Add("Overrides");

		/// <summary>
		/// The overrides helper is built from mOriginal's material overrides, so mOriginal must
		/// already be set by the base constructor when this line runs.
		/// </summary>
		public UIAluminumParameters(AluminumParameters.Builder parameters, System.Collections.Generic.IEnumerable<double> LLReductions) : base(parameters, LLReductions) {
            MaterialOverrides = new UIAluminumMaterialOverrides(mOriginal.MaterialOverrides);
		}

        [Browsable(false)]
        public override ParametersBuilder Template {
            get {
                // A template is created here only when no property edit has produced one and the
                // material overrides helper holds values that differ from the original's.
                if (mTemplate == null && !MaterialOverrides.AMO.Equals(mOriginal.MaterialOverrides)) {
					UpdateTemplate();
                    mTemplate.MaterialOverrides = MaterialOverrides.AMO;
                }
                return base.Template;
            }
        }

        /// <summary>
        /// Starts a new template as a full copy of mOriginal, so fields that are not set afterwards
        /// keep their original values.
        /// </summary>
        protected override void UpdateTemplate() {
            mTemplate = new AluminumParameters.Builder(mOriginal);
        }

        /// <summary>
        /// After the base reset, the material overrides helper is pointed back at mOriginal's
        /// overrides so that edits made through it are dropped.
        /// </summary>
        public override void ClearTemplate(ParametersBuilder original) {
            base.ClearTemplate(original);
            MaterialOverrides.ResetTemplate(mOriginal.MaterialOverrides);
        }

        #region Code-Specific Members

        /// <summary>
        /// Backing field for MaterialOverrides.
        /// </summary>
        UIAluminumMaterialOverrides qqp;

        /// <summary>
        /// Gets the Specification
        /// </summary>
        [
        Category("Aluminum"),
        DisplayName("Specification"),
        Description("The specification used for code checks and design.")
        ]
        public AluminumCodes.Specification Specification {
            get {
                return mOriginal.CodeType;
            }
            set {
                // Clearing first means setting a value equal to the original leaves no template.
                // For example, if the original is false, setting true makes a template, and
                // setting false again leaves mTemplate null.
                mTemplate = null;
                // The getter reads mOriginal, so this compares against the original value, not
                // against an earlier edit.
                if (Specification != value) {
					UpdateTemplate();
                    mTemplate.CodeType = value;
                }
            }
        }

        /// <summary>
        /// Gets the IsBridgeTypeStructure
        /// </summary>
        [
        BooleanText("Yes", "No"),
        Category("Aluminum"),
        DisplayName("Bridge-Type Structure"),
        Description("Should bridge-type ϕ and/or Ω be used?")
        ]
        public bool IsBridgeTypeStructure {
            get {
                return mOriginal.IsBridgeTypeStructure;
            }
            set {
                mTemplate = null;
                if (IsBridgeTypeStructure != value) {
					UpdateTemplate();
                    mTemplate.IsBridgeTypeStructure = value;
                }
            }
        }

        /// <summary>
        /// Gets the HeatAffected
        /// </summary>
        [
        BooleanText("Yes", "No"),
        Category("Aluminum"),
        DisplayName("Heat Affected?"),
        Description("Specify whether this member's design should use heat-affected 'w' values.\r\n" +
            "Heat-affected members are usually welded.")
        ]
        public HeatAffectedZone.ZoneType  HeatAffected
        {
            get {
                return mOriginal.HeatAffectedZone.Type;
            }
            set {
                mTemplate = null;
                if (HeatAffected != value) {
					UpdateTemplate();
                    // WithRegion is applied to the original zone, so any fractions it already
                    // holds are passed to the new zone type.
                    mTemplate.HeatAffectedZone = mOriginal.HeatAffectedZone.WithRegion(value);
                }
            }
        }

		/// <summary>
		/// Gets the heat-affected zone's start fraction of length.
		/// </summary>
		[Units(Core.Units.ETUnit.UNITLESS_UNIT, Core.Units.ETUnitRange.SPECIFIED_RANGE, 0, 1)]
		[Category("Aluminum")]
		[DisplayName("  Start Fraction")]
		[Description("The fraction of the total member length that is heat-affected, from the members's start.")]
		public double StartFraction {
			get {
				return mOriginal.HeatAffectedZone.StartFraction;
			}
			set {
				mTemplate = null;
				// Doubles are compared through DoubleUtility.Equals rather than with ==.
				if (!DoubleUtility.Equals(StartFraction, value)) {
					UpdateTemplate();
					// The true flag marks the start fraction, and the end setter passes false. The
					// Units attribute limits both fractions to the range 0 to 1.
					mTemplate.HeatAffectedZone = mOriginal.HeatAffectedZone.WithFraction(value, true);
				}
			}
		}

		/// <summary>
		/// Gets the heat-affected zone's end fraction of length.
		/// </summary>
		[Units(Core.Units.ETUnit.UNITLESS_UNIT, Core.Units.ETUnitRange.SPECIFIED_RANGE, 0, 1)]
		[Category("Aluminum")]
		[DisplayName("  End Fraction")]
		[Description("The fraction of the total member length that is heat-affected, from the members's end.")]
		public double EndFraction {
			get {
				return mOriginal.HeatAffectedZone.EndFraction;
			}
			set {
				mTemplate = null;
				if (!DoubleUtility.Equals(EndFraction, value)) {
					UpdateTemplate();
					mTemplate.HeatAffectedZone = mOriginal.HeatAffectedZone.WithFraction(value, false);
				}
			}
		}

        /// <summary>
        /// Gets a value indicating whether Overrides Cb
        /// </summary>
        [
        BooleanText("Yes", "No"),
        Category("Overrides"),
        DisplayName("Override Cb?"),
        Description("Disables the automatic determination of the bending coefficient (Cb).  In situations\r\n" +
        "where beams are split into multiple elements, Cb may be conservatively determined \r\n" +
        "in the software.  Checking this allows you to perform your own calculation.")
        ]
        public bool OverrideCb
        {
            get {
                return mOriginal.Cb != null;  // only non-null when explicitly set.
            }
            set
            {
                mTemplate = null;
                if (OverrideCb != value)
                {
					UpdateTemplate();
                    mTemplate.Cb = value ? 1 : default(double?);  // 1 is a workable default value.
                }
            }
        }

        /// <summary>
        /// Gets the Cb
        /// </summary>
        [Units(Core.Units.ETUnit.UNITLESS_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
        [
        Category("Overrides"),
        DisplayName("  Cb"),
        Description("The Bending Coefficient (Cb), which depends on the moment gradient along the member.")
        ]
        public double Cb
        {
            get {
                // A null Cb means it is not overridden, and 1 is shown in that case, matching the
                // value OverrideCb stores when it is switched on.
                return mOriginal.Cb ?? 1;
            }
            set
            {
                mTemplate = null;
                if (!DoubleUtility.Equals(Cb, value))
                {
					UpdateTemplate();
                    mTemplate.Cb = value;
                }
            }
        }

        /// <summary>
        /// The setter is private and is used only by the constructor. The grid edits the returned
        /// helper object in place, and the Template getter reads its AMO value.
        /// </summary>
        public UIAluminumMaterialOverrides MaterialOverrides
        {
            get
            {
                return qqp;
            }
            private set
            {
                qqp = value;
            }
        }

        #endregion  // Code-Specific Members

        #region UIObject Overrides

        /// <summary>
        /// Maps each property name to its display-text table, and any other name falls through to
        /// the base class.
        /// </summary>
        public override System.Collections.Generic.IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName) {
            if (propertyName == "Specification") {
                return mSpecificationMap.Value;
            }
			if(propertyName == "HeatAffected") {
				return mHeatAffectedMap;
			}
            return base.EnumConverter(propertyName);
        }

		/// <summary>
		/// Cb is shown only when an override value is stored. Both fractions are shown only for the
		/// partial-length zone type, and these checks read mOriginal, not pending template edits.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName) {
			if (propertyName == "Cb") {
				return mOriginal.Cb != null;
			}
			if(propertyName == "StartFraction") {
				return HeatAffected == HeatAffectedZone.ZoneType.Fractions;
			}
			if (propertyName == "EndFraction") {
				return HeatAffected == HeatAffectedZone.ZoneType.Fractions;
			}
			return base.Visible(propertyName, categoryName);
		}

		/// <summary>
		/// Category names that the base class reports as "Change This" are renamed to "Aluminum",
		/// and any other name is returned unchanged.
		/// </summary>
		public override string Category(string propertyName) {
			var c = base.Category(propertyName);
			return c switch {
				"Change This" => "Aluminum",
				_ => c,
			};
		}

		/// <summary>
		/// The Overrides category starts collapsed, and every other category defers to the base
		/// class.
		/// </summary>
		public override bool CategoryStartsExpanded(string categoryName) {
			if (categoryName == "Overrides") {
				return false;
			}
			return base.CategoryStartsExpanded(categoryName);
		}

		/// <summary>
		/// Returns the same shared immutable list on every call.
		/// </summary>
		public override ImmutableList<string> GetOrderedCategories() {
			return mCategoryOrder;
		}

		#endregion  // UIObject Overrides
	}
}
