/*
 * Presents the cold-formed steel design parameters as an editable property set, reading every
 * value from the base class's mOriginal builder and writing edits into a separate mTemplate
 * builder. Each setter first sets mTemplate to null. Only when the new value differs from what
 * mOriginal holds does it build a fresh template from mOriginal and apply that one change. After
 * any set, mTemplate is therefore either null or mOriginal plus the latest single edit, while
 * getters keep reporting mOriginal. The overrides at the end supply the base class with enum
 * lookup maps, dropdown strings, per-property visibility, category renaming, initial expansion and
 * category order.
 */
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Scanning.UI;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;

namespace IXRARIX.Design.Members.CFS
{
    [DisplayName("CFS Design")]
    public class UIColdFormParameters : UIDesignParameters<CFSParameters.Builder>
    {
        /// <summary>
        /// Built on first use and shared by all instances, mapping each specification's
        /// ColdFormCodes.Name text to its enum value for the Specification editor.
        /// </summary>
        private static readonly Lazy<IReadOnlyDictionary<string, Enum>> mSpecificationMap = MakeLazyMap(ColdFormCodes.Specifications, ColdFormCodes.Name);
        /// <summary>
        /// Same scheme as the specification map, but the braced-flange options are keyed by their
        /// GetNiceName text.
        /// </summary>
        private static readonly Lazy<IReadOnlyDictionary<string, Enum>> mBracedFlangeMap = MakeLazyMap(ColdFormCodes.BracedFlangeOptions, i => i.GetNiceName());
        /// <summary>
        /// These two strings must match the literals in GlobalBuckling exactly, because the setter
        /// only recognises "Elastic Theory" and treats every other string as the spec-equation
        /// choice.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<string>> mBucklingValues = new Lazy<IReadOnlyList<string>>(() => new List<string> { "Spec Equations", "Elastic Theory" });

        /// <summary>
        /// GetOrderedCategories returns this sequence unchanged, so it sets the order in which
        /// categories are listed.
        /// </summary>
        private static readonly ImmutableList<string> mCategoryOrder = ImmutableList<string>.Empty
            .Add("Cold-Formed")
            .Add("Bracing")
            .Add("Torsional Bracing")
            .Add("Deflections - Strong (dy)")
            .Add("Deflections - Weak (dz)")
            .Add("Axial")
            .Add("Size Constraints")
            .Add("Overrides");

        /// <summary>
        /// Each setter calls this before writing a field, so every edit starts from a builder
        /// constructed from mOriginal rather than from an earlier pending template.
        /// </summary>
        protected override void UpdateTemplate() => mTemplate = new CFSParameters.Builder(mOriginal);

        /// <summary>
        /// LLReductions is passed to the base constructor unchanged; this class makes no other use
        /// of it.
        /// </summary>
        public UIColdFormParameters(CFSParameters.Builder parameters, IEnumerable<double> LLReductions)
            : base(parameters, LLReductions) { }


        [Category("Cold-Formed")]
        [Description("The specification used for code checks and design.")]
        [DisplayName("Specification")]
        public ColdFormCodes.Specification Specification
        {
            get => mOriginal.Specification;
            set
            {
                // Clearing first means that setting a property back to its original value also
                // discards any pending edit, including an edit made earlier to a different
                // property.
                mTemplate = null;
                // The comparison is against mOriginal, not mTemplate, so the result depends only
                // on the stored parameters.
                if (mOriginal.Specification != value)
                {
                    UpdateTemplate();
                    mTemplate.Specification = value;
                }
            }
        }

        [Category("Cold-Formed")]
        [Description("Checking this box will allow higher stress values\r\ndue to strain hardening effects in cold-worked steel.")]
        [DisplayName("Strength Increase?")]
        [BooleanText("Yes", "No")]
        public bool StrengthIncrease
        {
            get => mOriginal.AllowColdWorkIncrease;
            set
            {
                mTemplate = null;
                if (mOriginal.AllowColdWorkIncrease != value)
                {
                    UpdateTemplate();
                    mTemplate.AllowColdWorkIncrease = value;
                }
            }
        }

        [Category("Cold-Formed")]
        [Description("For members having one flange fastened to deck, sheathing, roof system, or other continually\r\nconnected system, select the flange that is attached/braced by the connected system.\r\n\r\nNOTE: This parameter is used in conjunction with the 'R' and 'K-Phi' parameter's below, as well\r\nas in the calculation of the Distortional Buckling Capacity of the member.  It is independent of\r\nthe member's lateral/strong axis bracing locations and has no effect on the member's unbraced length.\r\nA value of 'None' is acceptable when the flexural or torsional unbraced length is zero for the \r\nbraced flange.\r\n\r\nGEOMETRIC COORDINATE SYSTEM: The braced flange set by this parameter referrs to the shape's\r\ngeometric coordinate system, which does not align with the member's local coordinate system.\r\nFor additional information on this topic, plesae reference the Help file.")]
        [DisplayName("Braced Flange")]
        public ColdFormCodes.BracedFlange BracedFlange
        {
            get => mOriginal.BracedFlange;
            set
            {
                mTemplate = null;
                // The comparison goes through the getter, which reads mOriginal, so it behaves the
                // same as the direct comparisons in the other setters.
                if (BracedFlange != value)
                {
                    UpdateTemplate();
                    mTemplate.BracedFlange = value;
                }
            }
        }

        [Category("Cold-Formed")]
        [Description("The moment reduction factor as defined by the AISI or ASCE Specification.\r\n\r\nThis value is incorporated into the flexure unity check when the shape's\r\ntension flange is restrained (e.g. attached to deck or sheathing), with the\r\ncompression flange laterally unbraced.\r\n\r\nNOTE: The section's braced flange is determined by the Design Group's\r\n'Braced Flange' parameter and is independent of the member's lateral/strong \r\naxis bracing parameters.")]
        [DisplayName("R")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.SPECIFIED_RANGE, 0.0, 1.0)]
        public double R
        {
            get => mOriginal.R;
            set
            {
                mTemplate = null;
                // Doubles are compared with DoubleUtility.Equals rather than !=, so a value this
                // helper treats as equal to the stored R leaves mTemplate null.
                if (!DoubleUtility.Equals(R, value))
                {
                    UpdateTemplate();
                    mTemplate.R = value;
                }
            }
        }

        [Category("Cold-Formed")]
        [Description("K-Phi, the rotational stiffness provided by a restraining element (brace, panel, sheathing) \r\nto the flange/web juncture of a member (zero if the compression flange is unrestrained).\r\n\r\nWhile it is always conservative to ignore the rotational restraint, K-Phi, in many cases \r\nit may be beneficial to include this effect.  It is conservative to use 0 for this value.\r\n\r\nNOTE: This stiffness is incorporated in the distortional buckling calculations for the braced\r\nflange. The section's braced flange is determined by the Design Group's 'Braced Flange' \r\nparameter and is independent of the member's lateral/strong axis bracing parameters.")]
        [DisplayName("Flange Conn. K-Phi")]
        [Units(ETUnit.FORCE_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        public double KPhi
        {
            get => mOriginal.Kf;
            set
            {
                mTemplate = null;
                if (!DoubleUtility.Equals(KPhi, value))
                {
                    UpdateTemplate();
                    mTemplate.Kf = value;
                }
            }
        }

        [Category("Cold-Formed")]
        [Description("The method used for global buckling calculations.")]
        [DisplayName("Global Buckling")]
        [StringComboBox]
        public string GlobalBuckling
        {
            // The boolean ElasticBuckling is shown as one of the two dropdown strings: true gives
            // "Elastic Theory" and false gives "Spec Equations".
            get => mOriginal.ElasticBuckling ? "Elastic Theory" : "Spec Equations";
            set
            {
                mTemplate = null;
                if (GlobalBuckling != value)
                {
                    UpdateTemplate();
                    // Any string other than "Elastic Theory" stores false. For example, an
                    // unrecognised value set while the getter shows "Elastic Theory" switches the
                    // template to spec equations.
                    mTemplate.ElasticBuckling = value == "Elastic Theory";
                }
            }
        }

        [Category("Overrides")]
        [Description("Disables the automatic determination of Cb.  In situations where beams \r\nare split into multiple elements, Cb may be conservatively determined in \r\nthe software.  Checking this allows you to perform your own calculation.")]
        [DisplayName("Override Cb?")]
        [BooleanText("Yes", "No")]
        public bool OverrideCb
        {
            // The override counts as on if either nullable coefficient is set, even when the other
            // one is null.
            get => mOriginal.Cbz != null || mOriginal.Cby != null;
            set
            {
                mTemplate = null;
                if (OverrideCb != value)
                {
                    UpdateTemplate();
                    // Turning the override on sets both Cbz and Cby to 1.0. Turning it off sets
                    // both to null, which also hides both fields through Visible.
                    mTemplate.Cbz = value ? 1.0 : default(double?);
                    mTemplate.Cby = value ? 1.0 : default(double?);
                }
            }
        }

        [Category("Overrides")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [DisplayName("Cbz")]
        [Description("Bending coefficient for bending about the strong axis.")]
        public double Cbz
        {
            // A null override reads as 1.0. Setting Cbz to 1.0 while the override is off therefore
            // matches the getter and leaves mTemplate null instead of creating an override.
            get => mOriginal.Cbz ?? 1.0;
            set
            {
                mTemplate = null;
                // The comparison uses the getter's defaulted value, not the nullable field, so
                // null and 1.0 are treated as equal here.
                if (!DoubleUtility.Equals(Cbz, value))
                {
                    UpdateTemplate();
                    mTemplate.Cbz = value;
                }
            }
        }

        [Category("Overrides")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [DisplayName("Cby")]
        [Description("Bending coefficient for bending about the weak axis.")]
        public double Cby
        {
            // As with Cbz, a null weak-axis coefficient reads as 1.0.
            get => mOriginal.Cby ?? 1.0;
            set
            {
                mTemplate = null;
                if (!DoubleUtility.Equals(Cby, value))
                {
                    UpdateTemplate();
                    mTemplate.Cby = value;
                }
            }
        }

        [Category("Overrides")]
        [Description("Check this option to override the automatically calculated Cm values.  In \r\ncases where a member element in the model only represents one segment of the real member, \r\nit may be advisable to override Cm and enter a manually calculated value based on the \r\nresults in the real member.")]
        [DisplayName("Override Cm?")]
        [BooleanText("Yes", "No")]
        public bool OverrideCm
        {
            // Works like OverrideCb: the override is on if either Cmz or Cmy is non-null.
            get => mOriginal.Cmz != null || mOriginal.Cmy != null;
            set
            {
                mTemplate = null;
                if (OverrideCm != value)
                {
                    UpdateTemplate();
                    // Turning the override on seeds both moment coefficients at 1.0, and turning
                    // it off clears both to null.
                    mTemplate.Cmz = value ? 1.0 : default(double?);
                    mTemplate.Cmy = value ? 1.0 : default(double?);
                }
            }
        }

        [Category("Overrides")]
        [Description("Moment coefficient for the strong axis, as defined in the AISI code.")]
        [DisplayName("Cmz")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        public double Cmz
        {
            // A null value reads as 1.0, so entering 1.0 while the Cm override is off records no
            // change.
            get => mOriginal.Cmz ?? 1.0;
            set
            {
                mTemplate = null;
                if (!DoubleUtility.Equals(Cmz, value))
                {
                    UpdateTemplate();
                    mTemplate.Cmz = value;
                }
            }
        }

        [Category("Overrides")]
        [Description("Moment coefficient for the weak axis, as defined in the AISI code.")]
        [DisplayName("Cmy")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        public double Cmy
        {
            // A null value reads as 1.0, matching Cmz.
            get => mOriginal.Cmy ?? 1.0;
            set
            {
                mTemplate = null;
                if (!DoubleUtility.Equals(Cmy, value))
                {
                    UpdateTemplate();
                    mTemplate.Cmy = value;
                }
            }
        }

        [Category("Torsional Bracing")]
        [Description("Do the braces at the specified locations provide torsional restraint?\r\nThis is used to determine the Torsional Unbraced Length")]
        [DisplayName("Lateral Top (+y)")]
        [BooleanText("Torsion Restrained", "Torsion Unrestrained")]
        public bool TopBraceIsTorsion
        {
            // Reads whether the top lateral brace location is marked as a torsional restraint in
            // mOriginal's bracing data.
            get => mOriginal.Bracing.IsTorsionalRestraint(Model.BraceLocation.TopLateral);
            set
            {
                mTemplate = null;
                if (TopBraceIsTorsion != value)
                {
                    UpdateTemplate();
                    // The template's bracing is replaced with the value WithTorsionalRestraint
                    // returns from mOriginal.Bracing. Only this edit is kept, so a torsion flag
                    // changed earlier at another location is not carried over.
                    mTemplate.Bracing = mOriginal.Bracing.WithTorsionalRestraint(Model.BraceLocation.TopLateral, value);
                }
            }
        }

        [Category("Torsional Bracing")]
        [Description("Do the braces at the specified locations provide torsional restraint?\r\nThis is used to determine the Torsional Unbraced Length")]
        [DisplayName("Lateral Bottom (-y)")]
        [BooleanText("Torsion Restrained", "Torsion Unrestrained")]
        public bool BottomBraceIsTorsion
        {
            get => mOriginal.Bracing.IsTorsionalRestraint(Model.BraceLocation.BottomLateral);
            set
            {
                mTemplate = null;
                if (BottomBraceIsTorsion != value)
                {
                    UpdateTemplate();
                    // As with the top brace, this starts from mOriginal.Bracing, so earlier
                    // pending torsion edits elsewhere are not kept.
                    mTemplate.Bracing = mOriginal.Bracing.WithTorsionalRestraint(Model.BraceLocation.BottomLateral, value);
                }
            }
        }

        [Category("Torsional Bracing")]
        [Description("Do the braces at the specified locations provide torsional restraint?\r\nThis is used to determine the Torsional Unbraced Length")]
        [DisplayName("Strong (z)")]
        [BooleanText("Torsion Restrained", "Torsion Unrestrained")]
        public bool StrongBraceIsTorsion
        {
            get => mOriginal.Bracing.IsTorsionalRestraint(Model.BraceLocation.Strong);
            set
            {
                mTemplate = null;
                if (StrongBraceIsTorsion != value)
                {
                    UpdateTemplate();
                    // As with the lateral braces, only the strong-axis flag changes, applied to
                    // mOriginal's bracing.
                    mTemplate.Bracing = mOriginal.Bracing.WithTorsionalRestraint(Model.BraceLocation.Strong, value);
                }
            }
        }

        /// <summary>
        /// Supplies the text-to-enum map for the two enum properties whose display text comes from
        /// the lazy maps; all other property names are passed to the base class.
        /// </summary>
        public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
        {
            if (propertyName == "Specification") return mSpecificationMap.Value;
            if (propertyName == "BracedFlange") return mBracedFlangeMap.Value;
            return base.EnumConverter(propertyName);
        }

        public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
        {
            // Only GlobalBuckling gets the two-item list; other properties fall back to the base
            // class.
            if (propertyName == "GlobalBuckling") return mBucklingValues.Value;
            return base.StringDropDownOptions(propertyName);
        }

        /// <summary>
        /// Visibility is decided from mOriginal, not from the pending mTemplate, so a newly toggled
        /// override or braced flange changes which fields are shown only once mOriginal holds it.
        /// </summary>
        public override bool Visible(string propertyName, string categoryName)
        {
            // R and KPhi apply only to a braced flange, so both are hidden when BracedFlange is
            // None.
            if (propertyName == nameof(R)) return BracedFlange != ColdFormCodes.BracedFlange.None;
            if (propertyName == nameof(KPhi)) return BracedFlange != ColdFormCodes.BracedFlange.None;
            // Each coefficient field is shown only while its nullable value is set, which in
            // practice follows the matching Override checkbox.
            if (propertyName == nameof(Cbz)) return mOriginal.Cbz != null;
            if (propertyName == nameof(Cby)) return mOriginal.Cby != null;
            if (propertyName == nameof(Cmz)) return mOriginal.Cmz != null;
            if (propertyName == nameof(Cmy)) return mOriginal.Cmy != null;
            // This override always hides GlobalBuckling, whatever its dropdown options or current
            // value.
            if (propertyName == nameof(GlobalBuckling)) return false;
            return base.Visible(propertyName, categoryName);
        }

        public override string Category(string propertyName)
        {
            // The category comes from the base class, and only the "Change This" label is
            // replaced.
            var cat = base.Category(propertyName);
            // Properties the base class reports under "Change This" are moved into the
            // "Cold-Formed" category.
            if (cat == "Change This")
                return "Cold-Formed";
            return cat;
        }

        public override bool CategoryStartsExpanded(string categoryName)
        {
            // Any category containing "Bracing" is settled here before the switch. "Bracing"
            // starts expanded and "Torsional Bracing" starts collapsed.
            if (categoryName.Contains("Bracing"))
                return !categoryName.Contains("Torsional");

            // Categories that reach the switch get fixed choices: the main, deflection and
            // size-constraint groups open, and Axial and Overrides closed.
            switch (categoryName)
            {
                case "Cold-Formed":
                case "Deflections - Strong (dy)":
                case "Deflections - Weak (dz)":
                case "Size Constraints":
                    return true;
                case "Axial":
                case "Overrides":
                    return false;
                // Any category not listed, such as a base-class category outside mCategoryOrder,
                // uses the base class's default expansion.
                default:
                    return base.CategoryStartsExpanded(categoryName);
            }
        }

        /// <summary>
        /// The same static list instance is returned on every call.
        /// </summary>
        public override ImmutableList<string> GetOrderedCategories() => mCategoryOrder;
    }
}
