/*
 * Exposes the wood design settings of a WoodParameters.Builder as attributed properties for a
 * property grid. Every getter reads the original parameters, either directly, through their
 * configuration (mConfig) or through their factor data (cData). Every setter first clears
 * mTemplate. When the new value differs, it calls UpdateTemplate to copy the original into a fresh
 * builder and applies one change to that copy. C-factor edits go through a small chain of helpers
 * that rebuild CData with a single factor's info replaced. The overrides at the end give the grid
 * its enum name maps, the one string drop-down, row visibility tied to the current toggles,
 * category renaming, collapse state and ordering.
 */
using Data;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Core.Utility.Reflection;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;

namespace IXRARIX.Design.Members.Wood
{
	/// <summary>
	/// Reads never come from mTemplate and writes never touch mOriginal. A setter given the value
	/// already stored leaves mTemplate null. A setter given a new value leaves a builder copied
	/// from mOriginal that carries only that one edit.
	/// </summary>
	[DisplayName("Wood Design")]
	public class UIWoodParameters : UIDesignParameters<WoodParameters.Builder>
	{
		/// <summary>
		/// Factor data of the original parameters. Every C-factor getter and helper below reads
		/// from this and rebuilds from it, never from mTemplate.
		/// </summary>
		CData cData => mOriginal.CData;

		/// <summary>
		/// Configuration of the original. The bolt-hole, lamination and notch setters take a
		/// changed copy from its With methods and assign that whole configuration to the template.
		/// </summary>
		ConfigurationParameters mConfig => mOriginal.Configuration;

		/// <summary>
		/// Looks up one factor's info in cData. The value, use-option and equality helpers below
		/// all start from this lookup.
		/// </summary>
		CFactorInfo GetCFactorInfo(CFactor factor) => cData.Factors.Info(factor);

		/// <summary>
		/// An info without a value reads as 1.0. A factor that has never been given a number
		/// therefore shows 1.0 in its row and compares equal to 1.0 in AreEqual.
		/// </summary>
		double GetCFactorValue(CFactor factor) => GetCFactorInfo(factor).Value ?? 1.0;
		/// <summary>
		/// This use option is what each *Option getter returns and what its setter compares against
		/// before changing anything.
		/// </summary>
		CFactorOption GetCFactorUseOption(CFactor factor) => GetCFactorInfo(factor).UseOption;

		/// <summary>
		/// Asked of the factor collection rather than derived from the use option. The Override*
		/// toggles report this, and most value rows use it for their visibility.
		/// </summary>
		bool IsOverride(CFactor factor) => cData.Factors.IsFactorOverriden(factor);

		/// <summary>
		/// Uses DoubleUtility.Equals rather than ==. A value setter skips the update when the
		/// entered number matches the stored value under that comparison, or matches 1.0 when no
		/// value is stored.
		/// </summary>
		bool AreEqual(CFactor factor, double value) => DoubleUtility.Equals(GetCFactorValue(factor), value);

		/// <summary>
		/// Maps a toggle to factor info: off becomes Calculate (not Ignore), and on becomes an
		/// override seeded with 1.0. Example: turning OverrideCL on stores Override(1.0) for CL,
		/// and the CL row reads 1.0 until another number is entered.
		/// </summary>
		CData OverrideCFactor(CFactor factor, bool ovrRide)
		{
			if (!ovrRide) return SetCFactor(factor, CFactorInfo.Calculate);
			return SetOverriddenCFactor(factor, 1.0);
		}
		CData SetOverriddenCFactor(CFactor factor, double value) => SetCFactor(factor, CFactorInfo.Override(value));

		/// <summary>
		/// Replaces this one factor's info in the factor collection and wraps the result in a copy
		/// of cData. Because cData reads mOriginal, the result holds the original's other factors
		/// plus this single replacement.
		/// </summary>
		CData SetCFactor(CFactor factor, CFactorInfo info) => cData.WithFactors(cData.Factors.WithOverride(factor, info));

		/// <summary>
		/// Turns a use option chosen in a grid row into new factor data. Override routes through
		/// OverrideCFactor, so choosing Override resets the value to 1.0 instead of keeping an
		/// earlier number.
		/// </summary>
		CData CFactorUsingOption(CFactor factor, CFactorOption option)
		{
			switch (option)
			{
				case CFactorOption.Ignore:
					return SetCFactor(factor, CFactorInfo.Ignore);
				case CFactorOption.Calculate:
					return SetCFactor(factor, CFactorInfo.Calculate);
				case CFactorOption.Override:
					return OverrideCFactor(factor, true);
				// Only Ignore, Calculate and Override are handled. Any other CFactorOption value
				// throws, so a new option needs its own case here.
				default:
					throw new IXRARIXException($"was a new {nameof(CFactorOption)} added?");
			}
		}

		#region Display Props.

		/// <summary>
		/// Name-to-enum maps for the enum rows, each built by MakeLazyMap from a list of values and
		/// a naming function. Being Lazy, a map is built only when EnumConverter first reads its
		/// Value. It is then shared by every instance of this class.
		/// </summary>
		static Lazy<IReadOnlyDictionary<string, Enum>> mSpecificationMap			 = MakeLazyMap(WoodCodes.Specifications,	 s  => WoodCodes.Name(s));
		static Lazy<IReadOnlyDictionary<string, Enum>> mBeamTypeMap					 = MakeLazyMap(WoodParameterEnums.BeamTypes, bt => WoodParameterEnums.Name(bt));
		static Lazy<IReadOnlyDictionary<string, Enum>> mLoadingPatternMap			 = MakeLazyMap(WoodParameterEnums.LoadingPatterns, lp => WoodParameterEnums.Name(lp));
		static Lazy<IReadOnlyDictionary<string, Enum>> mNotchTypeMap				 = MakeLazyMap(WoodParameterEnums.NotchTypes, nt => WoodParameterEnums.Name(nt));
		static Lazy<IReadOnlyDictionary<string, Enum>> mConditionTreatmentMap		 = MakeLazyMap(WoodParameterEnums.ConditionTreatments, ct => WoodParameterEnums.Name(ct));
		static Lazy<IReadOnlyDictionary<string, Enum>> mWoodKMMap					 = MakeLazyMap(WoodParameterEnums.WoodKMs, km => WoodParameterEnums.Name(km));
		static Lazy<IReadOnlyDictionary<string, Enum>> mWoodMoistureMap              = MakeLazyMap(WoodParameterEnums.WoodMoistures, m => WoodParameterEnums.Name(m));
		static Lazy<IReadOnlyDictionary<string, Enum>> mTempRangeMap                 = MakeLazyMap(WoodParameterEnums.WoodTemps, t => WoodParameterEnums.Name(t));
		/// <summary>
		/// This one map serves all six C-factor option rows: CrOption, CMOption, CtempOption,
		/// CincisingOption, CTOption and CbOption.
		/// </summary>
		static Lazy<IReadOnlyDictionary<string, Enum>> mCFactorOptoinsMap            = MakeLazyMap(WoodParameterEnums.CFactorOptions, cf => WoodParameterEnums.Name(cf));
		/// <summary>
		/// These two strings are the only values the BearingForceIsVy getter produces. The setter
		/// treats exactly "Vy" as true.
		/// </summary>
		static readonly Lazy<IReadOnlyList<string>> mBearingDirectionValues			 = new Lazy<IReadOnlyList<string>>(() => new List<string>{"Vy", "Vz"});

		#endregion

		/// <summary>
		/// Starts a fresh builder copied from mOriginal. Setters call this only after deciding that
		/// the value changed, then apply their single edit to it.
		/// </summary>
		protected override void UpdateTemplate() => mTemplate = new WoodParameters.Builder(mOriginal);

		/// <summary>
		/// Hands both arguments to the base unchanged. This class keeps no instance state of its
		/// own; its only fields are the static lookup tables.
		/// </summary>
		public UIWoodParameters(WoodParameters.Builder parameters, IEnumerable<double> LLReductions)
			: base(parameters, LLReductions)
		{ }

		[Category("Wood"), DisplayName("Specification"), Description(
			"The specification used for code checks and design."
		)]
		public WoodCodes.Specification Specification
		{
			// The specification is stored as the builder's CodeType.
			get { return mOriginal.CodeType; }
			set
			{
				// Clearing comes before the comparison, so setting the current value leaves no
				// template at all. UpdateTemplate must run before the CodeType assignment,
				// otherwise mTemplate would still be null there.
				mTemplate = null;
				if (mOriginal.CodeType != value)
				{
					UpdateTemplate();
					mTemplate.CodeType = value;
				}
			}
		}

		#region Configuration

		[DisplayName("Has Bolt Holes"), Description(
			"This allows you to specify the existence of bolt holes in the member.  Note that \r\n" +
			"the bolt holes affect axial checks only (pure axial and combined axial + bending).  \r\n" +
			"It is assumed that the bolts go through the width of the member (‘b’ dimension) and \r\n" +
			"not the depth.  It is also assumed that all bolt holes are at the same section.  \r\n" +
			"A third assumption is that the section is rectangular.  This option should not be \r\n" +
			"used for shape groups with circular or other non-rectangular cross sections."
		),
		 Category("Configuration"), BooleanText("Yes", "No")]
		public bool HasBoltHoles
		{
			// This flag also decides whether the BoltCount and BoltHoleDiameter rows are shown
			// (see Visible).
			get => mConfig.UseBoltHoleReduction;
			set
			{
				mTemplate = null;
				if (mConfig.UseBoltHoleReduction != value)
				{
					UpdateTemplate();
					// The template's whole Configuration is replaced by a copy of the original's
					// configuration that differs only in this flag.
					mTemplate.Configuration = mConfig.WithBoltHoleReduction(value);
				}
			}
		}

		/// <summary>
		/// Shown only while HasBoltHoles is on. The setter compares ints directly; IntValueRange(0)
		/// is the grid attribute carrying the lower bound.
		/// </summary>
		[DisplayName("  # bolts"), Description(
			"Specify the number of bolt holes through the member."
		),
		 IntValueRange(0), Category("Configuration")]
		public int BoltCount
		{
			get => mConfig.NumBolts;
			set
			{
				mTemplate = null;
				if (mConfig.NumBolts != value)
				{
					UpdateTemplate();
					mTemplate.Configuration = mConfig.WithNumBolts(value);
				}
			}
		}

		[DisplayName("  Hole Diameter"), Description(
			"Specify the diameter of the bolt holes.  All bolt holes are assumed to have this diameter."
		),
		 Category("Configuration"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double BoltHoleDiameter
		{
			get => mConfig.BoltHoleDiameter;
			set
			{
				mTemplate = null;
				// A diameter that DoubleUtility.Equals judges equal to the stored one is ignored,
				// and no template is created.
				if (!DoubleUtility.Equals(mConfig.BoltHoleDiameter, value))
				{
					UpdateTemplate();
					mTemplate.Configuration = mConfig.WithBoltHoleDiameter(value);
				}
			}
		}

		[DisplayName("Multi-piece Lams"), Description(
			"Use this option to indicate that a glued laminated timber member has multiple-piece\r\n" +
			"laminations that have not been edge glued.  This may determine which shear stress \r\n" +
			"value is chosen from Table 5B."
		),
		 Category("Configuration"), BooleanText("Yes", "No")]
		public bool MultiPieceLams
		{
			// A plain configuration flag; unlike the bolt settings, no other row's visibility
			// depends on it.
			get => mConfig.HasMultiPieceLams;
			set
			{
				mTemplate = null;
				if (mConfig.HasMultiPieceLams != value)
				{
					UpdateTemplate();
					mTemplate.Configuration = mConfig.WithMultiPieceLams(value);
				}
			}
		}

		#endregion

		#region Beam Design

		/// <summary>
		/// BeamType and LoadingPattern are builder fields read straight from mOriginal. Their grid
		/// lists come from mBeamTypeMap and mLoadingPatternMap in EnumConverter.
		/// </summary>
		[Category("Beam"), DisplayName("Beam Type")]
		[Description("This option allows you to specify whether a bending member is simply supported, continuous, \r\n" +
					 "or cantilevered.  Your choice here will affect the effective length (le) used in the calculation \r\n" +
					 "of the Beam Stability Factor, CL.  See NDS Table 3.3.3..")]
		public WoodBeamType BeamType
		{
			get { return mOriginal.BeamType; }
			set
			{
				mTemplate = null;
				if (mOriginal.BeamType != value)
				{
					UpdateTemplate();
					mTemplate.BeamType = value;
				}
			}
		}

		[DisplayName("Loading Pattern"), Description(
			"Specifies how a bending member is loaded.  Your selection here will affect the effective \r\n" +
			"length (le) used in the calculation of the Beam Stability Factor, CL.  See NDS Table 3.3.3.")]
		[Category("Beam")]
		public LoadingPattern LoadingPattern
		{
			get { return mOriginal.LoadingPattern; }
			set
			{
				mTemplate = null;
				if (mOriginal.LoadingPattern != value)
				{
					UpdateTemplate();
					mTemplate.LoadingPattern = value;
				}
			}
		}

		[DisplayName("Tension Flange On Bottom?"), Description(
			"Is the tension flange/side of the beam on the bottom (geometric -y face) of the member?\r\n" +
			"Important: this refers to the shape's XY coordinate system, not the member's YZ system.\r\n" +
			"Check the allowable stress in the design report to verify your setting."
		), Category("Beam"), BooleanText("Yes", "No")]
		public bool TensionFlangeOnBottom
		{
			get { return mOriginal.TensionFlangeOnBottom; }
			set
			{
				mTemplate = null;
				// Compares against its own getter, which reads mOriginal, so this matches
				// comparing with mOriginal.TensionFlangeOnBottom.
				if (TensionFlangeOnBottom != value)
				{
					UpdateTemplate();
					mTemplate.TensionFlangeOnBottom = value;
				}
			}
		}

		[DisplayName("Override Lbi?"), Description(
			"This option allows you to set the length between inflection points to be used at all sections along the beam.\r\n" +
			"This may be necessary in cases where the length between inflection points extends beyond the endpoint(s) of a model member.  \r\n" +
			"This option is only used when calculating CV for glued laminated timber members."
		), Category("Beam"), BooleanText("Yes", "No")]
		public bool OverrideLbi
		{
			// The toggle is derived, not stored: it is on exactly when the original holds an Lbi
			// value.
			get { return mOriginal.Lbi.HasValue; }
			set
			{
				mTemplate = null;
				if (OverrideLbi != value)
				{
					UpdateTemplate();
					// Turning the override on seeds Lbi with 0.1, the same number the Lbi getter
					// falls back to. Turning it off clears Lbi to null, which also hides the Lbi
					// row.
					mTemplate.Lbi = value ? 0.1 : default(double?);
				}
			}
		}

		[DisplayName("Lbi"), Description(
			"The length between inflection points to be used at all sections along the beam.  \r\n" +
			"This may be necessary in cases where the length between inflection points extends beyond the endpoint(s) of a model member.  \r\n" +
			"This option is only used when calculating CV for glued laminated timber members."
		), Category("Beam"), Units(ETUnit.LENGTH_LARGE_UNIT, ETUnitRange.POSITIVE_VALUE)]
		public double Lbi
		{
			// Falls back to 0.1 when nothing is stored. Visible shows this row only when a value
			// is stored.
			get => mOriginal.Lbi ?? 0.1;
			set
			{
				mTemplate = null;
				// Returns early for an unchanged value, after mTemplate has already been cleared.
				// Example: with 12.0 stored, entering 12.0 returns here, while entering 15.0
				// builds a new template with Lbi 15.0.
				if (DoubleUtility.Equals(Lbi, value)) return;
				UpdateTemplate();
				mTemplate.Lbi = value;
			}
		}

		[DisplayName("End Notch Type"), Category("Beam"), Description(
			"Indicates whether or not the beam has end notches.  Refer to NDS 3.4.3.2 for information regarding shear strength effects."
		)]
		public NotchType EndNotchType
		{
			// The notch type also decides whether the NotchDepth and NotchOffset rows are shown.
			get => mConfig.NotchType;
			set
			{
				mTemplate = null;
				if (mConfig.NotchType != value)
				{
					UpdateTemplate();
					mTemplate.Configuration = mConfig.WithNotchType(value);
				}
			}
		}

		[DisplayName("Notch Depth"), Description(
			"Specify the notch depth.  Refer to NDS 3.4.3.2.  The depth dn in Figure 3D is the total depth minus this entered value."
		), Category("Beam"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double NotchDepth
		{
			// Shown for compression-face and tension-face notches.
			get => mConfig.NotchDepth;
			set
			{
				mTemplate = null;
				if (!DoubleUtility.Equals(mConfig.NotchDepth, value))
				{
					UpdateTemplate();
					mTemplate.Configuration = mConfig.WithNotchDepth(value);
				}
			}
		}

		[DisplayName("Notch Offset, e"), Description(
			"Specify the notch offset.  Refer to NDS Figure 3E.  The value entered is the e dimension shown in NDS Figure 3D."
		), Category("Beam"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double NotchOffset
		{
			// Shown only for compression-face notches.
			get => mConfig.NotchOffset;
			set
			{
				mTemplate = null;
				if (!DoubleUtility.Equals(mConfig.NotchOffset, value))
				{
					UpdateTemplate();
					mTemplate.Configuration = mConfig.WithNotchOffset(value);
				}
			}
		}

		[DisplayName("Bearing length at start"), Description(
			"The length of bearing at the start of the member."
		), Category("Beam"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double BearingLengthStart
		{
			// The start and end bearing lengths are builder fields, compared with
			// DoubleUtility.Equals like the other double settings.
			get => mOriginal.BearingLengthStart;
			set
			{
				mTemplate = null;
				if (!DoubleUtility.Equals(mOriginal.BearingLengthStart, value))
				{
					UpdateTemplate();
					mTemplate.BearingLengthStart = value;
				}
			}
		}

		[DisplayName("Bearing length at end"), Description(
			"The length of bearing at the end of the member."
		), Category("Beam"), Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
		public double BearingLengthEnd
		{
			get => mOriginal.BearingLengthEnd;
			set
			{
				mTemplate = null;
				if (!DoubleUtility.Equals(mOriginal.BearingLengthEnd, value))
				{
					UpdateTemplate();
					mTemplate.BearingLengthEnd = value;
				}
			}
		}

		[DisplayName("Check bearing at start?"), Description(
			"Should the design members be checked for bearing perpendicular to the grain at the start of the member?"
		), Category("Beam"), BooleanText("Yes", "No")]
		public bool CheckBearingAtStart
		{
			// Turning on either bearing check makes the BearingForceIsVy row visible.
			get => mOriginal.CheckBearingAtStart;
			set
			{
				mTemplate = null;
				if (CheckBearingAtStart != value)
				{
					UpdateTemplate();
					mTemplate.CheckBearingAtStart = value;
				}
			}
		}

		[DisplayName("Check bearing at end?"), Description(
			"Should the design members be checked for bearing perpendicular to the grain at the end of the member?"
		), Category("Beam"), BooleanText("Yes", "No")]
		public bool CheckBearingAtEnd
		{
			get => mOriginal.CheckBearingAtEnd;
			set
			{
				mTemplate = null;
				if (CheckBearingAtEnd != value)
				{
					UpdateTemplate();
					mTemplate.CheckBearingAtEnd = value;
				}
			}
		}

		[DisplayName("Bearing force direction"), Description(
			"The member force direction to use for bearing checks."
		), StringComboBox, Category("Beam")]
		public string BearingForceIsVy
		{
			// Presents the stored flag as a string so the grid can offer it through
			// StringDropDownOptions: true reads "Vy" and false reads "Vz".
			get => mOriginal.BearingForceIsVy ? "Vy" : "Vz";
			set
			{
				mTemplate = null;
				// Compares as strings against the getter. Example: with the flag true ("Vy"),
				// entering "Vz" differs and stores false. Entering "vy" also differs and also
				// stores false, since only the exact string "Vy" maps to true.
				if (BearingForceIsVy != value)
				{
					UpdateTemplate();
					mTemplate.BearingForceIsVy = "Vy" == value;
				}
			}
		}

		[DisplayName("Shear @ d from start?"), Description(
			"Calculate the critical shear \"@ d\" from the face of the supporting member?\r\n" +
			"If Yes, locations between the face of the support and \"d\" are not checked for shear. See NDS 3.4.3.1(a)"
		), Category("Beam"), BooleanText("Yes", "No")]
		public bool ShearAtDFromStart
		{
			// Start and end each have their own flag for taking critical shear at d.
			get => mOriginal.CalcStartShearAtD;
			set
			{
				mTemplate = null;
				if (mOriginal.CalcStartShearAtD != value)
				{
					UpdateTemplate();
					mTemplate.CalcStartShearAtD = value;
				}
			}
		}

		[DisplayName("Shear @ d from end?"), Description(
			"Calculate the critical shear \"@ d\" from the face of the supporting member?\r\n" +
			"If Yes, locations between the face of the support and \"d\" are not checked for shear. See NDS 3.4.3.1(a)"
		), Category("Beam"), BooleanText("Yes", "No")]
		public bool ShearAtDFromEnd
		{
			get => mOriginal.CalcEndShearAtD;
			set
			{
				mTemplate = null;
				if (mOriginal.CalcEndShearAtD != value)
				{
					UpdateTemplate();
					mTemplate.CalcEndShearAtD = value;
				}
			}
		}

		#endregion

		#region Additional Design Options
		#region C-Factors

		[DisplayName("Moisture Condition"), Category("C-Factors"), Description(
			"Select the service moisture condition, which will influence the \r\n" +
			"Wet Service Factor (CM) and the Temperature Factor (Ct)."
		)]
		public WoodMoisture MoistureCondition
		{
			// Moisture and temperature live in CData. These setters replace the template's whole
			// CData with a copy of the original's that differs in one field.
			get => cData.MoistureCondition;
			set
			{
				mTemplate = null;
				if (cData.MoistureCondition != value)
				{
					UpdateTemplate();
					mTemplate.CData = cData.WithMoisture(value);
				}
			}
		}

		[DisplayName("Temp. Range"), Category("C-Factors"), Description(
			"Specify the extreme temperature conditions which will influence the Temperature Factor (Ct).  See NDS 2.3.3."
		)]
		public WoodTemp TempRange
		{
			get { return cData.Temperature; }
			set
			{
				mTemplate = null;
				if (cData.Temperature != value)
				{
					UpdateTemplate();
					mTemplate.CData = cData.WithTemperature(value);
				}
			}
		}

		[DisplayName("Wet Service Factor, CM"),
		 Category("C-Factors"), Description(
			"Select how to use the Wet Service Factor, CM.  Reference design values are based on the moisture service conditions\r\n" +
			"specified in NDS 4.1.4 (sawn lumber) or 5.1.4 (glulam).  Note that by overriding this factor you cause the overridden\r\n" +
			"value to apply for checks made at every location on every member for every load case.  Some factors might otherwise\r\n" +
			"have various different values calculated, so think carefully before deciding to override the factor."
		)]
		public CFactorOption CMOption
		{
			// Reads the use option for CM. The CM value row is shown only while CM counts as
			// overridden.
			get { return GetCFactorUseOption(CFactor.CM); }
			set
			{
				mTemplate = null;
				if (GetCFactorUseOption(CFactor.CM) != value)
				{
					UpdateTemplate();
					// Choosing Override resets CM to 1.0 through OverrideCFactor. Choosing
					// Calculate or Ignore stores CFactorInfo.Calculate or CFactorInfo.Ignore for
					// CM.
					mTemplate.CData = CFactorUsingOption(CFactor.CM, value);
				}
			}
		}

		[DisplayName(" CM"), Category("C-Factors"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the wet service factor, CM."
		)]
		public double CM
		{
			// Reads 1.0 when CM has no stored value.
			get => GetCFactorValue(CFactor.CM);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CM, value))
				{
					UpdateTemplate();
					// Any accepted change is stored as an override, whatever the current use
					// option is. Visible shows this row only while IsOverride(CFactor.CM) holds.
					mTemplate.CData = SetOverriddenCFactor(CFactor.CM, value);
				}
			}
		}

		[DisplayName("Temperature Factor, Ct"), Category("C-Factors"), Description(
			"Select how to use the Temperature Factor, Ct.  When structural members will experience sustained exposure to elevated\r\n" +
			"temperatures, reference design values should be multiplied by Ct, specified inNDS 2.3.3.  Note that by overriding this \r\n" +
			"factor you cause the overridden value to apply for checks made at every location on every member for every load case.  \r\n" +
			"Some factors might otherwise have various different values calculated, so think carefully before deciding to override the factor."
		)]
		public CFactorOption CtempOption
		{
			// Same option-then-value pairing as CM, applied to the temperature factor.
			get { return GetCFactorUseOption(CFactor.Ctemp); }
			set
			{
				mTemplate = null;
				if (GetCFactorUseOption(CFactor.Ctemp) != value)
				{
					UpdateTemplate();
					mTemplate.CData = CFactorUsingOption(CFactor.Ctemp, value);
				}
			}
		}

		[Category("C-Factors"), DisplayName(" Ct"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the temperature factor, Ct."
		)]
		public double Ctemp
		{
			get => GetCFactorValue(CFactor.Ctemp);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Ctemp, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Ctemp, value);
				}
			}
		}

		/// <summary>
		/// Example sequence: switching from Calculate to Override stores Override(1.0), and
		/// entering 0.8 then stores Override(0.8). Switching back to Calculate stores Calculate,
		/// and choosing Override again starts from 1.0, not 0.8.
		/// </summary>
		[DisplayName("Incising Factor, Ci"), Category("C-Factors"), Description(
			"Select how to use the Incising Factor (Ci) for the members in the design group.  If the factor is set\r\n" +
			"to 'Override', the incising criteria listed in NDS 4.3.8 is assumed to be met and the value will be used\r\n" +
			"at every location, for every member and every load case.  Calculated Ci factors might otherwise vary."
		)]
		public CFactorOption CincisingOption
		{
			get { return GetCFactorUseOption(CFactor.Cincising); }
			set
			{
				mTemplate = null;
				if (GetCFactorUseOption(CFactor.Cincising) != value)
				{
					UpdateTemplate();
					mTemplate.CData = CFactorUsingOption(CFactor.Cincising, value);
				}
			}
		}

		[DisplayName(" Ci"), Category("C-Factors"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value to use for the incising factor, Ci."
		)]
		public double Cincising
		{
			get => GetCFactorValue(CFactor.Cincising);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cincising, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cincising, value);
				}
			}
		}

		[DisplayName("Repetitive Member Factor, Cr"), Category("C-Factors"), Description(
			"Select how to use the Repetitive Factor (Cr) for the members in the design group.\r\n" +
			"When set to Calculate, the repetitive factor will be uses per NDS 4.3.9.\r\n" +
			"This option is only available for visually and mechanically graded dimension lumber."
		)]
		public CFactorOption CrOption
		{
			// Cr's value row is shown only while Cr is overridden. Its option list is the shared
			// C-factor option map.
			get { return GetCFactorUseOption(CFactor.Cr); }
			set
			{
				mTemplate = null;
				if (GetCFactorUseOption(CFactor.Cr) != value)
				{
					UpdateTemplate();
					mTemplate.CData = CFactorUsingOption(CFactor.Cr, value);
				}
			}
		}

		[DisplayName(" Cr"), Category("C-Factors"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value to use for the repetitive member factor, Cr."
		)]
		public double Cr
		{
			get => GetCFactorValue(CFactor.Cr);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cr, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cr, value);
				}
			}
		}

		[DisplayName("Buckling Stiffness Factor, CT"), Category("C-Factors"), Description(
			"Select how to use the Buckling Stiffness Factor (CT) for the members in the design group. \r\n" +
			"This option is only available for visually and mechanically graded dimension lumber \r\n" +
			"and assumes the members meet the criteria listed in NDS 4.4.2.1."
		)]
		public CFactorOption CTOption
		{
			// The CT option also controls the KM row, which is shown only while this option is
			// Calculate.
			get { return GetCFactorUseOption(CFactor.CT); }
			set
			{
				mTemplate = null;
				if (GetCFactorUseOption(CFactor.CT) != value)
				{
					UpdateTemplate();
					mTemplate.CData = CFactorUsingOption(CFactor.CT, value);
				}
			}
		}

		[DisplayName(" CT"), Category("C-Factors"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value to use for the buckling stiffness factor, CT."
		)]
		public double CT
		{
			get => GetCFactorValue(CFactor.CT);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CT, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.CT, value);
				}
			}
		}

		[DisplayName("Bearing Area Factor, Cb"), Category("C-Factors"), Description(
			"Select how to use the Bearing Area Factor (Cb) for the members in the design group, per NDS 3.10.4."
		)]
		public CFactorOption CbOption
		{
			// Same pairing for the bearing area factor; the Cb row follows IsOverride(CFactor.Cb).
			get { return GetCFactorUseOption(CFactor.Cb); }
			set
			{
				mTemplate = null;
				if (GetCFactorUseOption(CFactor.Cb) != value)
				{
					UpdateTemplate();
					mTemplate.CData = CFactorUsingOption(CFactor.Cb, value);
				}
			}
		}

		[DisplayName(" Cb"), Category("C-Factors"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value to use for the bearing area factor, Cb."
		)]
		public double Cb
		{
			get => GetCFactorValue(CFactor.Cb);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cb, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cb, value);
				}
			}
		}

		[DisplayName(" KM Value"), Category("C-Factors"),  Description(
			"KM is a parameter used in calculating the buckling stiffness factor. KM = 2300 for wood seasoned \r\n" +
			"to 19% moisture content or less at the time of plywood attachment. KM = 1200 for unseasoned or \r\n" +
			"partially seasoned wood at the time of plywood attachment. See NDS 4.4.2.1."
		)]
		public WoodKM KM
		{
			// KM is a CData field, not a factor. Visible ties it to the CT use option rather than
			// to a toggle of its own.
			get { return cData.KM; }
			set
			{
				mTemplate = null;
				if (cData.KM != value)
				{
					UpdateTemplate();
					mTemplate.CData = cData.WithKM(value);
				}
			}
		}

		[DisplayName("Slenderness Limit Increase"), BooleanText("Yes", "No"),
		 Category("C-Factors"), Description(
			"Should the slenderness limit be increased to 75 when considering the Column Stability Factor, Cp.\r\n" +
			"See NDS 3.7.1.4"
		)]
		public bool SlendernessLimitIncrease
		{
			// A CData flag, not a factor, so it has no option row or value row paired with it.
			get { return cData.SlendernessLimitIncrease; }
			set
			{
				mTemplate = null;
				if (SlendernessLimitIncrease != value)
				{
					UpdateTemplate();
					mTemplate.CData = cData.WithSlendernessLimitIncrease(value);
				}
			}
		}

		[DisplayName("Curvature Factor, Cc"), Category("C-Factors"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"Enter a Curvature Factor to use adjust the Reference Design Bending Value, Fb, for glued laminated beams only.\r\n" +
			"The value entered here will apply for checks made at every location on every member for every load case.\r\n" +
			"Think carefully before setting this to a value other than 1.0."
		)]
		public double Cc
		{
			// Unlike the other factors, Cc has no option or toggle, and Visible has no rule of its
			// own for it. Entering any number that differs from the current one makes it an
			// override. Example: with nothing stored it reads 1.0, entering 1.0 changes nothing,
			// and entering 0.9 stores Override(0.9).
			get => GetCFactorValue(CFactor.Cc);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cc, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cc, value);
				}
			}
		}

		[DisplayName("Pole/Pile Treatment"), Category("C-Factors"), Description(
			"Indicate what type of treatment this pole/pile has.  This affects the condition treatment factor, Cct."
		)]
		public ConditionTreatment Treatment
		{
			// Treatment and pole group count are builder fields, separate from the Cct and Cls
			// factors that the Overrides section toggles.
			get => mOriginal.ConditionTreatment;
			set
			{
				mTemplate = null;
				if (mOriginal.ConditionTreatment != value)
				{
					UpdateTemplate();
					mTemplate.ConditionTreatment = value;
				}
			}
		}

		[DisplayName("Pole/Pile Group Count"), Category("C-Factors"), Description(
			"Indicate how many piles are in a group sharing load.  This affects the load sharing factor, Cls."
		), IntValueRange(1)]
		public int PoleGroupCount
		{
			// IntValueRange(1) gives the grid its lower bound; the setter compares the int and
			// stores it as given.
			get => mOriginal.PolePileGroupCount;
			set
			{
				mTemplate = null;
				if (mOriginal.PolePileGroupCount != value)
				{
					UpdateTemplate();
					mTemplate.PolePileGroupCount = value;
				}
			}
		}
		#endregion

		#region Overrides

		[DisplayName("Override CF"), Category("Overrides"), Description(
			"Checking this option allows you to override the size factor, CF.  Used when conditions meet those \r\n" +
			"specified in NDS 4.3.6.  Note that by overriding this factor you cause the overridden value to apply \r\n" +
			"for checks made at every location on every member for every load case.  Some factors might otherwise \r\n" +
			"have various different values calculated, so think carefully before deciding to override the factor."
		),
		 BooleanText("Yes", "No")]
		public bool OverrideCF
		{
			// Each toggle in this section reports IsOverride for its factor. The paired value row
			// is visible only while that is true.
			get => IsOverride(CFactor.CF);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.CF) != value)
				{
					UpdateTemplate();
					// OverrideCFactor stores Calculate when the toggle is turned off and an
					// override of 1.0 when it is turned on.
					mTemplate.CData = OverrideCFactor(CFactor.CF, value);
				}
			}
		}

		[DisplayName("CF"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the size factor, CF."
		)]
		public double CF
		{
			// Reads 1.0 when no value is stored, the same number that turning the toggle on seeds.
			get => GetCFactorValue(CFactor.CF);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CF, value))
				{
					UpdateTemplate();
					// Entering a value stores it directly as an override through
					// SetOverriddenCFactor.
					mTemplate.CData = SetOverriddenCFactor(CFactor.CF, value);
				}
			}
		}

		[DisplayName("Override CI"), Category("Overrides"), Description(
			"Checking this option allows you to override the stress interaction factor, CI.  Used for tapered \r\n" +
			"glulam members, specified in NDS 5.3.9.  Note that by overriding this factor you cause the overridden \r\n" +
			"value to apply for checks made at every location on every member for every load case.  Some factors \r\n" +
			"might otherwise have various different values calculated, so think carefully before deciding to override \r\n" +
			"the factor."
		),
		 BooleanText("Yes", "No")]
		public bool OverrideCI
		{
			// Same toggle pattern as OverrideCF. SetCFactor passes only CFactor.CI to
			// WithOverride, so this pair edits only CI's entry.
			get => IsOverride(CFactor.CI);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.CI) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.CI, value);
				}
			}
		}

		[DisplayName("CI"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the stress interaction factor, CI."
		)]
		public double CI
		{
			get => GetCFactorValue(CFactor.CI);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CI, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.CI, value);
				}
			}
		}

		[DisplayName("Override CL"), Category("Overrides"),
		 BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the Beam Stability Factor, CL.  Used for reference bending \r\n" +
			"design values, Fb, specified in NDS 3.3.3.  Note that by overriding this factor you cause the overridden \r\n" +
			"value to apply for checks made at every location on every member for every load case.  Some factors might \r\n" +
			"otherwise have various different values calculated, so think carefully before deciding to override the factor."
		)]
		public bool OverrideCL
		{
			// Same toggle pattern, for CL.
			get => IsOverride(CFactor.CL);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.CL) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.CL, value);
				}
			}
		}

		[DisplayName("CL"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the Beam Stability Factor, CL."
		)]
		public double CL
		{
			get => GetCFactorValue(CFactor.CL);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CL, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.CL, value);
				}
			}
		}

		[DisplayName("Override CP"), Category("Overrides"),
		 BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the column stability factor, CP.  Used for reference design \r\n" +
			"values parallel to grain, Fc, specified in NDS 3.7.  Note that by overriding this factor you cause the \r\n" +
			"overridden value to apply for checks made at every location on every member for every load case.  Some \r\n" +
			"factors might otherwise have various different values calculated, so think carefully before deciding to \r\n" +
			"override the factor."
		)]
		public bool OverrideCP
		{
			// Same toggle pattern, for CP.
			get => IsOverride(CFactor.CP);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.CP) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.CP, value);
				}
			}
		}

		[DisplayName("CP"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the column stability factor, CP."
		)]
		public double CP
		{
			get => GetCFactorValue(CFactor.CP);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CP, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.CP, value);
				}
			}
		}

		[DisplayName("Override CV"), Category("Overrides"), BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the volume factor, CV.  Used when structural glulam or structural composite lumber members \r\n" +
			"are loaded in bending about the x-x axis, specified in NDS 5.3.6.  Note that by overriding this factor you \r\n" +
			"cause the overridden value to apply for checks made at every location on every member for every load case.  \r\n" +
			"Some factors might otherwise have various different values calculated, so think carefully before deciding \r\n" +
			"to override the factor."
		)]
		public bool OverrideCV
		{
			// Same toggle pattern, for CV.
			get => IsOverride(CFactor.CV);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.CV) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.CV, value);
				}
			}
		}

		[DisplayName("CV"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the volume factor, CV."
		)]
		public double CV
		{
			get => GetCFactorValue(CFactor.CV);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.CV, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.CV, value);
				}
			}
		}

		[DisplayName("Override Ccs"), Category("Overrides"),
		 BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the critical section factor, Ccs.  Compression design \r\n" +
			"values for piles and poles are based on the strength at the tip.  The increase for location of critical \r\n" +
			"section shall not exceed 10% (Ccs<= 1.10), specified in NDS 6.3.9.  Note that by overriding this factor \r\n" +
			"you cause the overridden value to apply for checks made at every location on every member for every load \r\n" +
			"case.  Some factors might otherwise have various different values calculated, so think carefully before \r\n" +
			"deciding to override the factor."
		)]
		public bool OverrideCcs
		{
			// Same toggle pattern, for Ccs. The setter does not bound the value beyond the toggle
			// seed of 1.0 and whatever the value row stores.
			get => IsOverride(CFactor.Ccs);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.Ccs) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.Ccs, value);
				}
			}
		}

		[DisplayName("Ccs"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the critical section factor, Ccs."
		)]
		public double Ccs
		{
			get => GetCFactorValue(CFactor.Ccs);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Ccs, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Ccs, value);
				}
			}
		}

		[DisplayName("Override Cct"), Category("Overrides"),
		 BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the condition treatment factor, Cct.  This factor is applied \r\n" +
			"to piles and poles if conditioning other than air-dried was used prior to treatment, specified in NDS 6.3.5.  \r\n" +
			"Note that by overriding this factor you cause the overridden value to apply for checks made at every location \r\n" +
			"on every member for every load case.  Some factors might otherwise have various different values calculated, \r\n" +
			"so think carefully before deciding to override the factor."
		)]
		public bool OverrideCct
		{
			// Same toggle pattern, for Cct; the Treatment builder field above is stored
			// separately.
			get => IsOverride(CFactor.Cct);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.Cct) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.Cct, value);
				}
			}
		}

		[DisplayName("Cct"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the condition treatment factor, Cct."
		)]
		public double Cct
		{
			get => GetCFactorValue(CFactor.Cct);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cct, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cct, value);
				}
			}
		}

		[DisplayName("Override Cfu"), Category("Overrides"),
		 BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the flat use factor, Cfu.  Used when sawn lumber 2 to 4 \r\n" +
			"in. thick is loaded on the wide face, specified in NDS 4.3.7.  Note that by overriding this factor you \r\n" +
			"cause the overridden value to apply for checks made at every location on every member for every load case.  \r\n" +
			"Some factors might otherwise have various different values calculated, so think carefully before deciding \r\n" +
			"to override the factor."
		)]
		public bool OverrideCfu
		{
			// Same toggle pattern, for Cfu.
			get => IsOverride(CFactor.Cfu);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.Cfu) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.Cfu, value);
				}
			}
		}

		[DisplayName("Cfu"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the flat use factor, Cfu."
		)]
		public double Cfu
		{
			get => GetCFactorValue(CFactor.Cfu);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cfu, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cfu, value);
				}
			}
		}

		[DisplayName("Override Cls"), Category("Overrides"),
		 BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the load sharing factor, Cls.  For piles, reference design \r\n" +
			"values are based on single piles.  If multiple piles are connected by force distributing elements so that \r\n" +
			"the pile group deforms as a single element, this factor is used, specified in NDS 6.3.11.  Note that by \r\n" +
			"overriding this factor you cause the overridden value to apply for checks made at every location on every \r\n" +
			"member for every load case.  Some factors might otherwise have various different values calculated, so think \r\n" +
			"carefully before deciding to override the factor."
		)]
		public bool OverrideCls
		{
			// Same toggle pattern, for Cls; PoleGroupCount above is stored separately.
			get => IsOverride(CFactor.Cls);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.Cls) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.Cls, value);
				}
			}
		}

		[DisplayName("Cls"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the load sharing factor, Cls."
		)]
		public double Cls
		{
			get => GetCFactorValue(CFactor.Cls);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cls, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cls, value);
				}
			}
		}

		[DisplayName("Override Cvr"), Category("Overrides"), BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the shear reduction factor, Cvr.  Used for the design of \r\n" +
			"non-prismatic members, members subject to impact or cyclic loading, members at notches, or members at \r\n" +
			"connections, specified in NDS 5.3.10.  Note that by overriding this factor you cause the overridden value \r\n" +
			"to apply for checks made at every location on every member for every load case.  Some factors might otherwise \r\n" +
			"have various different values calculated, so think carefully before deciding to override the factor."
		)]
		public bool OverrideCvr
		{
			// Same toggle pattern, for Cvr, the last factor in this section.
			get => IsOverride(CFactor.Cvr);
			set
			{
				mTemplate = null;
				if (IsOverride(CFactor.Cvr) != value)
				{
					UpdateTemplate();
					mTemplate.CData = OverrideCFactor(CFactor.Cvr, value);
				}
			}
		}

		[DisplayName("Cvr"), Category("Overrides"), Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the shear reduction factor, Cvr."
		)]
		public double Cvr
		{
			get => GetCFactorValue(CFactor.Cvr);
			set
			{
				mTemplate = null;
				if (!AreEqual(CFactor.Cvr, value))
				{
					UpdateTemplate();
					mTemplate.CData = SetOverriddenCFactor(CFactor.Cvr, value);
				}
			}
		}
		#endregion
		#region Material Overrides

		[DisplayName("Override Ft (Poles & Piles)"), Category("Material Overrides"), BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the allowable stress for axial tension, Ft."
		)]
		public bool OverrideFt
		{
			// The toggle is on exactly when the original holds an Ft value. Turning it on seeds
			// 1.0, and turning it off clears Ft to null, which hides the Ft row.
			get => mOriginal.Ft.HasValue;
			set
			{
				mTemplate = null;
				if (OverrideFt != value)
				{
					UpdateTemplate();
					mTemplate.Ft = value ? 1.0 : default(double?);
				}
			}
		}

		[DisplayName("Ft (Poles & Piles)"), Category("Material Overrides"), Units(ETUnit.STRESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the allowable stress for axial tension, Ft."
		)]
		public double Ft
		{
			// Reads 1.0 when no Ft is stored.
			get => mOriginal.Ft ?? 1.0;
			set
			{
				mTemplate = null;
				// Compares against the getter. With Ft unset it reads 1.0, so entering 1.0 returns
				// early and Ft stays null. With Ft stored as 2.5, entering 1.0 builds a template
				// with Ft 1.0.
				if (DoubleUtility.Equals(Ft, value)) return;
				UpdateTemplate();
				mTemplate.Ft = value;
			}
		}

		[DisplayName("Override Fcp"), Category("Material Overrides"), BooleanText("Yes", "No"), Description(
			"Checking this option allows you to override the allowable stress for compression perpendicular to grain, Fcp."
		)]
		public bool OverrideFcp
		{
			// The toggle is on exactly when the original holds an Fcp value. Turning it on seeds
			// 1.0, and turning it off clears Fcp and hides its row.
			get => mOriginal.Fcp.HasValue;
			set
			{
				mTemplate = null;
				if (OverrideFcp != value)
				{
					UpdateTemplate();
					mTemplate.Fcp = value ? 1.0 : default(double?);
				}
			}
		}

		[DisplayName("Fcp"), Category("Material Overrides"), Units(ETUnit.STRESS_UNIT, ETUnitRange.POSITIVE_VALUE), Description(
			"The value you wish to set for the allowable stress for compression perpendicular to grain, Fcp."
		)]
		public double Fcp
		{
			// Reads 1.0 when no Fcp is stored.
			get => mOriginal.Fcp ?? 1.0;
			set
			{
				mTemplate = null;
				if (!DoubleUtility.Equals(mOriginal.Fcp, value))
				{
					UpdateTemplate();
					mTemplate.Fcp = value;
				}
			}
		}
		#endregion

		[Category("Material Overrides"), DisplayName("Neglect Size Constraints?"), Description(
			"Should the Size Checks allow a Beam/Stringer material to be used with Post/Timber shapes? Ref. NDS 4.1.3.3"
			), BooleanText("Yes", "No")]
		public bool NeglectBeamStringerSizeConstraints
		{
			// A plain builder flag placed under Material Overrides by its Category attribute; no
			// other row depends on it.
			get => mOriginal.NeglectBeamStringerSizeConstraints;
			set
			{
				mTemplate = null;
				if (NeglectBeamStringerSizeConstraints != value)
				{
					UpdateTemplate();
					mTemplate.NeglectBeamStringerSizeConstraints = value;
				}
			}
		}

		#endregion

		#region Property Grid Customization

		/// <summary>
		/// Returns the name-to-enum map for the enum rows this class declares, and all six C-factor
		/// option rows share one map. Any other name goes to the base implementation. Reading
		/// .Value here is what builds each map the first time.
		/// </summary>
		public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
		{
			if (propertyName == nameof(Specification))
				return mSpecificationMap.Value;

			else if (propertyName == nameof(BeamType))
				return mBeamTypeMap.Value;

			else if (propertyName == nameof(LoadingPattern))
				return mLoadingPatternMap.Value;

			else if (propertyName == nameof(EndNotchType))
				return mNotchTypeMap.Value;

			else if (propertyName == nameof(MoistureCondition))
				return mWoodMoistureMap.Value;

			else if (propertyName == nameof(TempRange))
				return mTempRangeMap.Value;

			else if (propertyName == nameof(KM))
				return mWoodKMMap.Value;

			else if (propertyName == nameof(Treatment))
				return mConditionTreatmentMap.Value;

			else if (propertyName == nameof(CrOption))
				return mCFactorOptoinsMap.Value;

			else if (propertyName == nameof(CMOption))
				return mCFactorOptoinsMap.Value;

			else if (propertyName == nameof(CtempOption))
				return mCFactorOptoinsMap.Value;

			else if (propertyName == nameof(CincisingOption))
				return mCFactorOptoinsMap.Value;

			else if (propertyName == nameof(CTOption))
				return mCFactorOptoinsMap.Value;

			else if (propertyName == nameof(CbOption))
				return mCFactorOptoinsMap.Value;
			
			return base.EnumConverter(propertyName);
		}

		/// <summary>
		/// Only BearingForceIsVy gets a drop-down here, using the two fixed strings; every other
		/// name defers to the base.
		/// </summary>
		public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
		{
			if (propertyName == nameof(BearingForceIsVy))
				return mBearingDirectionValues.Value; 
			
			return base.StringDropDownOptions(propertyName);
		}

		/// <summary>
		/// Decides row visibility by reading mOriginal, not mTemplate. The checks run in order and
		/// return at the first matching name. Names without a rule here fall through to
		/// base.Visible.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName)
		{
			if (propertyName == nameof(BoltCount))
				return mConfig.UseBoltHoleReduction;

			if (propertyName == nameof(BoltHoleDiameter))
				return mConfig.UseBoltHoleReduction;

			// Example: a CompressionFace notch shows both depth and offset, and a TensionFace
			// notch shows depth only. Any other notch type hides both rows.
			if (propertyName == nameof(NotchDepth))
				return mConfig.NotchType == NotchType.CompressionFace ||
					   mConfig.NotchType == NotchType.TensionFace;

			if (propertyName == nameof(NotchOffset))
				return mConfig.NotchType == NotchType.CompressionFace;

			if (propertyName == nameof(CM))
				return IsOverride(CFactor.CM);

			if (propertyName == nameof(Ctemp))
				return IsOverride(CFactor.Ctemp);

			if (propertyName == nameof(Cincising))
				return IsOverride(CFactor.Cincising);

			if (propertyName == nameof(Cr))
				return IsOverride(CFactor.Cr);

			if (propertyName == nameof(CT))
				return IsOverride(CFactor.CT);

			// KM follows the CT use option, not whether CT is overridden: it is shown only for
			// Calculate.
			if (propertyName == nameof(KM))
				return GetCFactorUseOption(CFactor.CT) == CFactorOption.Calculate;

			if (propertyName == nameof(Cb))
				return IsOverride(CFactor.Cb);

			#region CFactor Overrides
			// Each overridable factor's value row follows its toggle and is visible exactly when
			// the factor is overridden.
			if (propertyName == nameof(CF))
				return IsOverride(CFactor.CF);

			if (propertyName == nameof(CI))
				return IsOverride(CFactor.CI);

			if (propertyName == nameof(CL))
				return IsOverride(CFactor.CL);

			if (propertyName == nameof(CP))
				return IsOverride(CFactor.CP);

			if (propertyName == nameof(CV))
				return IsOverride(CFactor.CV);
			
			if (propertyName == nameof(Ccs))
				return IsOverride(CFactor.Ccs);
			
			if (propertyName == nameof(Cct))
				return IsOverride(CFactor.Cct);
			
			if (propertyName == nameof(Cfu))
				return IsOverride(CFactor.Cfu);

			if (propertyName == nameof(Cls))
				return IsOverride(CFactor.Cls);
			
			if (propertyName == nameof(Cvr))
				return IsOverride(CFactor.Cvr);
			#endregion

			// The Lbi, Ft and Fcp rows follow their nullable values: they are shown when a value
			// is stored, which is what their Override toggles set or clear.
			if (propertyName == nameof(Lbi))
				return mOriginal.Lbi.HasValue;

			#region Overrides
			if (propertyName == nameof(Ft))
				return mOriginal.Ft.HasValue;

			if (propertyName == nameof(Fcp))
				return mOriginal.Fcp.HasValue;
			#endregion

			// The force direction row is shown only when at least one end has a bearing check.
			if (propertyName == nameof(BearingForceIsVy))
				return mOriginal.CheckBearingAtStart || mOriginal.CheckBearingAtEnd;

			return base.Visible(propertyName, categoryName);
		}

		/// <summary>
		/// Renames the base category "Change This" to "Wood" and passes every other category
		/// through unchanged.
		/// </summary>
		public override string Category(string propertyName)
		{
			var cat = base.Category(propertyName);

			if (cat == "Change This")
				return "Wood";

			return cat;
		}

		/// <summary>
		/// Axial, Overrides and Material Overrides always start collapsed. Any other category
		/// starts expanded only if the base says so.
		/// </summary>
		public override bool CategoryStartsExpanded(string categoryName)
		{
			return categoryName != "Axial" &&
				   categoryName != "Overrides" &&
				   categoryName != "Material Overrides" && base.CategoryStartsExpanded(categoryName);
		}

		/// <summary>
		/// Fixed order of the eleven categories for this grid, built once and shared. The list is
		/// immutable, so returning it directly gives callers no way to change it.
		/// </summary>
		static readonly ImmutableList<string> mCategoryOrder =
			ImmutableList<string>.Empty.Add("Wood")
										.Add("Bracing")
										.Add("Size Constraints")
										.Add("Configuration")
										.Add("Axial")
										.Add("Beam")
										.Add("Deflections - Strong (dy)")
										.Add("Deflections - Weak (dz)")
										.Add("C-Factors")
										.Add("Overrides")
										.Add("Material Overrides");

        public override ImmutableList<string> GetOrderedCategories() => mCategoryOrder;
        #endregion
    }
}
