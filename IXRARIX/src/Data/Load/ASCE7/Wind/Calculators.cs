/*
 * Holds wind-load pressure coefficients and site inputs in objects that a property grid can show
 * and edit. PressureCoefficients is a read-only result that keeps wall, internal and roof
 * coefficients next to a gust result. It exposes roof regions as "Region n: Cp" entries for
 * display and for report tables. RoofCp and SiteParameters are immutable values. Each has a nested
 * Builder that the UI edits, that reads and writes itself to a binary stream between two matching
 * version markers, and that makes a new value through ToImmutable. Equality on both compares
 * doubles with DoubleUtility tolerance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Calculation;
using IXRARIX.Core.Utility.Reflection;
using Reflection = IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Data.Load.ASCE7.Wind
{
	public class PressureCoefficients : UIObject
	{
		/// <summary>
		/// Built once on first use and shared by every instance; EnumConverter hands it out only
		/// for the Enclosure property.
		/// </summary>
		private static readonly Lazy<IReadOnlyDictionary<string, Enum>> mEnclosureMap = MakeLazyMap(Utilities.Enclosures, i => Utilities.Name(i));

		private readonly BaseGustResult g;
		private readonly double cpWind;
		private readonly double cpLee;
		private readonly double cpSide;
		private readonly Enclosure e;
		private readonly double? ri;
		private readonly double gcpi;
		private readonly Dictionary<string, double> roof;

		public PressureCoefficients(BaseGustResult g, double cpWind, double cpLee, double cpSide, Enclosure e, double? ri, double gcpi, RoofCp roof)
		{
			this.g = g;
			this.cpWind = cpWind;
			this.cpLee = cpLee;
			this.cpSide = cpSide;
			this.e = e;
			this.ri = ri;
			this.gcpi = gcpi;
			// Region i gets key "Region i+1: Cp", so regions (-0.9, -0.5, -0.3) become "Region 1:
			// Cp" = -0.9 through "Region 3: Cp" = -0.3. The index makes every key unique. The
			// dictionary is built once here and RoofCps returns that same instance.
			this.roof = roof.Regions.Select((x, i) => ($"Region {i+1}: Cp", x)).ToDictionary(p => p.Item1, p => p.Item2);
		}

		public BaseGustResult Gust => g;

		[Reflection.Units(ETUnit.UNITLESS_UNIT)]
		[DisplayName("Cp - Windward")]
		[Category("External Wall")]
		[Description("The external pressure coefficient for the windward wall.")]
		public double CpWindward => cpWind;

		[Reflection.Units(ETUnit.UNITLESS_UNIT)]
		[Description("The external pressure coefficient for the leeward wall.")]
		[DisplayName("Cp - Leeward")]
		[Category("External Wall")]
		public double CpLeeward => cpLee;

		[Description("The external pressure coefficient for the side walls.")]
		[Reflection.Units(ETUnit.UNITLESS_UNIT)]
		[DisplayName("Cp - Side")]
		[Category("External Wall")]
		public double CpSide => cpSide;

		[Description("The building enclosure when this direction receives positive external wind pressure.")]
		[Category("Internal")]
		[DisplayName("Enclosure")]
		public Enclosure Enclosure => e;

		[Description("The large volume factor as defined in Section 26.13.1.")]
		[Reflection.Units(ETUnit.UNITLESS_UNIT)]
		[Category("Internal")]
		[DisplayName("Large Volume, Ri")]
		public double? Ri => ri;

		[Description("The internal pressure coefficient.")]
		[Reflection.Units(ETUnit.UNITLESS_UNIT)]
		[Category("Internal")]
		[DisplayName("GCpi")]
		public double GCpi => gcpi;

		[Description("The external pressure coefficients for the defined roof regions.")]
		[Reflection.Units(ETUnit.UNITLESS_UNIT)]
		[Category("External Roof")]
		[ReadOnly(true)]
		public Dictionary<string, double> RoofCps => roof;

		public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName) =>
			propertyName == nameof(Enclosure) ? mEnclosureMap.Value : base.EnumConverter(propertyName);

		/// <summary>
		/// Only GCpi gets the prefix, which goes in front of whatever text the base class produces.
		/// </summary>
		public override string DisplayValue(string propertyName, bool showUnit) =>
			(propertyName == nameof(GCpi) ? "+/- " : string.Empty) + base.DisplayValue(propertyName, showUnit);

		/// <summary>
		/// The Ri row is shown only when a large volume factor was given; with null it is hidden.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName) =>
			propertyName == nameof(Ri) ? Ri.HasValue : base.Visible(propertyName, categoryName);

		/// <summary>
		/// Builds the report from this object's reflected properties and lays its subcategories out
		/// in three columns under the given title.
		/// </summary>
		public DataTable GetReportTable(string title)
		{
			return Utilities.ThreeColumnDataTable(title, BuildReport().SubCategories);
		}
	}

	/// <summary>
	/// Roof pressure coefficients
	/// </summary>
	/// <seealso cref="IXRARIX.Data.Load.Building_Codes.ASCE7.IASCE7Data" />
	public class RoofCp : Building_Codes.ASCE7.IASCE7Data
	{
		/// <summary>
		/// Three regions, used as the starting value by callers of Default.
		/// </summary>
		private static readonly RoofCp def = new RoofCp(-0.9, -0.5, -0.3);

		public static RoofCp Default => def;

		private readonly IReadOnlyList<double> regions;

		public RoofCp(params double[] regionCp)
		{
			// ToList makes a new list, so later changes to the caller's array do not reach this
			// instance.
			regions = regionCp.ToList();
		}

		[DisplayName("Roof Pressure Coefficients")]
		public class Builder : UIObject, Core.Interfaces.IReadWrite
		{
			private int mNumberOfRegions;
			/// <summary>
			/// N's setter keeps the count of this list equal to mNumberOfRegions.
			/// </summary>
			private readonly List<double> mCpValues;

			public Builder(RoofCp data)
			{
				mNumberOfRegions = data.Regions.Count;
				mCpValues = data.Regions.ToList();
			}

			/// <summary>
			/// The new value is built from the CpValues dictionary, not from the list directly.
			/// </summary>
			public RoofCp ToImmutable() => new RoofCp(CpValues.Values.ToArray());

			[Category("Roof Pressure Coefficients")]
			[IntValueRange(4, 1)]
			[Description("The number of regions to calculate roof pressure values in the wind direction under consideration.")]
			[DisplayName("Number of regions")]
			public int N
			{
				get => mNumberOfRegions; 
				set
				{
					if (mNumberOfRegions == value) return;
					// Shrinking drops trailing regions and growing appends -0.9 entries. Going
					// from 2 to 4 appends two -0.9 values. Going from 4 to 1 calls RemoveRange(1,
					// 3), which leaves only region 1.
					if (value < mNumberOfRegions)
						mCpValues.RemoveRange(value, mNumberOfRegions - value);
					else
						mCpValues.AddRange(Enumerable.Repeat(-0.9, value - mNumberOfRegions));
					mNumberOfRegions = value;
					// Reached only when the count really changed, because equal values return
					// above.
					InvalidateCategories();
				}
			}

			[Description("The Cp values for the roof regions in the wind direction under consideration.")]
			[Reflection.Units(ETUnit.UNITLESS_UNIT, ETUnitRange.ANY_VALUE)]
			[Category("Roof Pressure Coefficients")]
			public Dictionary<string, double> CpValues => mCpValues.Select((x, i) => ($"Region {i+1}: Cp", x)).ToDictionary(p => p.Item1, p => p.Item2);

			public override void SetDynamicValue(string propertyName, string key, object value)
			{
				// Writes the edited cell back into the list before the base class handles the same
				// call.
				if (propertyName == nameof(CpValues))
					UpdateCollection(mCpValues, key, value);
				base.SetDynamicValue(propertyName, key, value);
			}

			public void Write(System.IO.BinaryWriter stream)
			{
				// A version marker goes before and after the payload. The order here (marker,
				// count, values, marker) must match Read.
				stream.Write(20210216);
				stream.Write(mNumberOfRegions);
				Core.Interfaces.ReadFile.WriteSeq(stream, mCpValues);
				stream.Write(20210216);
			}

			public void Read(System.IO.BinaryReader stream)
			{
				// Reads the leading marker. The trailing marker is compared against it after the
				// values are read.
				var version = Core.Interfaces.ReadFile.CheckVersion(stream, nameof(Builder), 20210216);
				mNumberOfRegions = stream.ReadInt32();
				Core.Interfaces.ReadFile.ReadSeq(stream, mCpValues);
				Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
			}

			static void UpdateCollection<T>(List<T> collection, string key, object value)
			{
				// A key of "Region 2: Cp" splits into "Region", "2", "", "Cp". The second token
				// gives k = 2, which updates index 1. If that token is not a number, nothing
				// changes. The value is unboxed by a cast, so it must already be a T.
				var tokens = key.Split(' ', ':');
				if (int.TryParse(tokens[1], out var k))
					collection[k - 1] = (T)value;
			}
		}

		public Builder ToBuilder() => new Builder(this);
		UIObject Building_Codes.ASCE7.IASCE7Data.ToBuilder() => ToBuilder();

		public IReadOnlyList<double> Regions => regions;

		/// <summary>
		/// Returns null when valid, or a message if any region counts as zero under
		/// DoubleUtility.IsZero.
		/// </summary>
		public string IsValid() => Regions.Any(DoubleUtility.IsZero)
			? "Roof Cp value should not be zero." : null;

		#region equality check and operator overload

		public override bool Equals(object obj) => Equals(obj as RoofCp);
		/// <summary>
		/// Only the count is hashed. Equal sequences have equal counts, so equal values always
		/// share a hash.
		/// </summary>
		public override int GetHashCode() => Regions.Count;

		/// <summary>
		/// The object cast tests for null by reference instead of through the overloaded operator.
		/// The regions are then compared element by element with tolerance.
		/// </summary>
		public bool Equals(RoofCp other) =>
			(object)other != null && Regions.SequenceEqual(other.Regions, DoubleUtility.EqualityComparer);

		public static bool operator== (RoofCp a, RoofCp b)
		{
			// Same reference, or both null, means equal. Exactly one null means not equal.
			if (ReferenceEquals(a, b)) return true;
			if ((object)a == null || (object)b == null) return false;
			return a.Equals(b);
		}
		public static bool operator !=(RoofCp a, RoofCp b) => !(a == b);

		#endregion
	}

	/// <summary>
	/// Site parameters
	/// </summary>
	/// <seealso cref="IXRARIX.Data.Load.Building_Codes.ASCE7.IASCE7Data" />
	public class SiteParameters : Building_Codes.ASCE7.IASCE7Data
	{
		/// <summary>
		/// Basic wind speed 115, Kd 0.85, elevation 0, and Ke left to be calculated.
		/// </summary>
		private static readonly SiteParameters def = new SiteParameters(115, 0.85, 0, FactorInfo.Calculate);

		public static SiteParameters Default => def;

		private readonly double v;
		private readonly double kd;
		private readonly double elev;
		private readonly FactorInfo ke;

		public SiteParameters(double v, double kd, double elev, FactorInfo ke)
		{
			this.v = v;
			this.kd = kd;
			this.elev = elev;
			this.ke = ke;
		}

		[DisplayName("Site Information")]
		public class Builder : UIObject, Core.Interfaces.IReadWrite
		{
			private static readonly Lazy<IReadOnlyDictionary<string, Enum>> mUseOptionMap = MakeLazyMap(Utilities.UseOptions, i => Utilities.Name(i));

			public Builder(SiteParameters data)
			{
				V = data.V;
				Kd = data.Kd;
				Elevation = data.Elevation;
				KeOption = data.Ke.UseOption;
				// When Ke carries no value, the override field starts at 1.
				KeValue = data.Ke.Value ?? 1;
			}

			/// <summary>
			/// KeOption and KeValue are folded into one FactorInfo by KeFactor. KeValue only
			/// matters for Override.
			/// </summary>
			public SiteParameters ToImmutable() => new SiteParameters(V, Kd, Elevation, KeFactor());

			[Description("The specification used for the wind calculations.")]
			[DisplayName("Specification")]
			public string Code => ASCE716Spec.Instance.Name;

			[Description("The basic wind speed in miles per hour, as defined in ASCE 7")]
			[DisplayName("Basic Wind Speed, V (mph)")]
			[Reflection.Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
			public double V { get; set; }

			[Description("The wind directionality factor")]
			[DisplayName("Directionality Factor, Kd")]
			[Reflection.Units(ETUnit.UNITLESS_UNIT, ETUnitRange.SPECIFIED_RANGE, 0.01, 1)]
			public double Kd { get; set; }

			[Reflection.Units(ETUnit.LENGTH_LARGE_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
			[DisplayName("Site Elevation")]
			[Description("The ground elevation above sea level")]
			public double Elevation { get; set; }

			[DisplayName("Ground Elevation Factor, Ke")]
			[Description("Select how to use the ground elevation factor, Ke.\r\nWhen set to 'Ignore', Ke = 1.0")]
			public UseOption KeOption { get; set; }
			
			[Reflection.Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
			[DisplayName("Ke Override")]
			[Description("The value to use for the ground elevation factor, Ke")]
			public double KeValue { get; set; }

			private FactorInfo KeFactor()
			{
				switch (KeOption)
				{
					case UseOption.Ignore:
						return FactorInfo.Ignore;
					case UseOption.Calculate:
						return FactorInfo.Calculate;
					case UseOption.Override:
						return FactorInfo.Override(KeValue);
					default:
						// Raised for any UseOption value outside the three cases, such as an
						// integer that Read cast without checking.
						throw new ArgumentOutOfRangeException(nameof(KeOption), KeOption,
							Core.Properties.Resources.AddedANewEnumValue);
				}
			}

			/// <summary>
			/// Every property returns the same category, which is this class's DisplayName, "Site
			/// Information".
			/// </summary>
			public override string Category(string propertyName) => ReflectionUtility.DisplayName(GetType());

			public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName) =>
				propertyName == nameof(KeOption) ? mUseOptionMap.Value : base.EnumConverter(propertyName);

			/// <summary>
			/// The override value is shown only while KeOption is Override.
			/// </summary>
			public override bool Visible(string propertyName, string categoryName) =>
				propertyName == nameof(KeValue) ? KeOption == UseOption.Override : base.Visible(propertyName, categoryName);

			public void Write(System.IO.BinaryWriter stream)
			{
				// The field order between the two markers must match Read exactly.
				stream.Write(20210216);
				stream.Write(V);
				stream.Write(Kd);
				stream.Write(Elevation);
				stream.Write((int) KeOption);
				stream.Write(KeValue);
				stream.Write(20210216);
			}

			public void Read(System.IO.BinaryReader stream)
			{
				var version = Core.Interfaces.ReadFile.CheckVersion(stream, nameof(Builder), 20210216);
				V = stream.ReadDouble();
				Kd = stream.ReadDouble();
				Elevation = stream.ReadDouble();
				// The integer is cast with no range check; an unknown value only fails later in
				// KeFactor.
				KeOption = (UseOption) stream.ReadInt32();
				KeValue = stream.ReadDouble();
				Core.Interfaces.ReadFile.DoubleCheckVersion(stream, version);
			}
		}

		public Builder ToBuilder() => new Builder(this);
		UIObject Building_Codes.ASCE7.IASCE7Data.ToBuilder() => ToBuilder();

		public double V => v;
		public double Kd => kd;
		public double Elevation => elev;
		public FactorInfo Ke => ke;

		public string IsValid()
		{
			// Checks run in order V, Kd, Elevation, Ke and return the first message found, or null
			// when all pass. With V = 0 and Kd = 0, only "V must be positive." comes back.
			return Check("V", V) ?? Check("Kd", Kd) ??
			       (Elevation < 0 ? "Elevation cannot be negative." : null) ??
			       Ke.IsValid("Ke");
		}
		
		/// <summary>
		/// Zero fails too: Check("Kd", 0) gives "Kd must be positive."
		/// </summary>
		internal static string Check(string name, double d) => d > 0 ? null : name + " must be positive.";

		#region equality check and operator overload

		public override bool Equals(object obj) => Equals(obj as SiteParameters);

		/// <summary>
		/// Only Ke's option is hashed; the doubles are left out.
		/// </summary>
		public override int GetHashCode() => (int)Ke.UseOption;

		public bool Equals(SiteParameters other)
			=> (object)other != null && DoubleUtility.Equals(V, other.V) && DoubleUtility.Equals(Kd, other.Kd) && DoubleUtility.Equals(Elevation, other.Elevation) && Ke == other.Ke;

		public static bool operator ==(SiteParameters a, SiteParameters b)
		{
			// Follows the same null and reference rules as RoofCp's operator.
			if (ReferenceEquals(a, b)) return true;
			if ((object)a == null || (object)b == null) return false;
			return a.Equals(b);
		}
		public static bool operator !=(SiteParameters a, SiteParameters b) => !(a == b);

		#endregion
	}
}
