namespace IXRARIX.Core.Units
{
	/// <summary>
	/// The physical quantity of a value. Callers use two spellings; the PascalCase names are aliases
	/// holding the same value as the quantity they stand for, so a value tagged under either name is
	/// converted and shown the same way.
	/// </summary>
	public enum ETUnit
	{
		UNITLESS_UNIT,
		LENGTH_SMALL_UNIT,
		LENGTH_LARGE_UNIT,
		AREA_SMALL_UNIT,
		SECTION_MODULUS_UNIT,
		INERTIA_UNIT,
		WARPING_CONSTANT_UNIT,
		STRESS_UNIT,
		/// <summary>
		/// Shear stress and shear flow results of the advanced analysis (force per area).
		/// </summary>
		FORCE_DENSITY_UNIT,
		/// <summary>
		/// Surface loads such as deck weight and bearing pressure; smaller than STRESS_UNIT.
		/// </summary>
		PRESSURE_UNIT,
		FORCE_UNIT,
		FORCE_POINT_UNIT,
		LINEAR_FORCE_UNIT,
		LINEAR_MOMENT_UNIT,
		Moment,
		DENSITY_UNIT,
		THERMAL_COEFFICIENT_UNIT,
		ANGLE_UNIT,

		None = UNITLESS_UNIT,
		unitless = UNITLESS_UNIT,
		Dimensionless = UNITLESS_UNIT,
		FactorUnit = UNITLESS_UNIT,
		/// <summary>
		/// Font size in points, kept as a plain number.
		/// </summary>
		Font = UNITLESS_UNIT,
		Length = LENGTH_SMALL_UNIT,
		LengthUnit = LENGTH_SMALL_UNIT,
		Dimension = LENGTH_SMALL_UNIT,
		ExposedDistance = LENGTH_SMALL_UNIT,
		Area = AREA_SMALL_UNIT,
		MomentInertia = INERTIA_UNIT,
		AreaSquared = INERTIA_UNIT,
		SectionModules = SECTION_MODULUS_UNIT,
		/// <summary>
		/// Column unit of the first moments of area Qx, Qy (length^3) in the shear flow table.
		/// </summary>
		AreaCubed = SECTION_MODULUS_UNIT,
		Stress = STRESS_UNIT,
		/// <summary>
		/// Column unit of the modulus of elasticity E, a stress.
		/// </summary>
		Pressure = STRESS_UNIT,
		Force = FORCE_UNIT,
		LinearLoad = LINEAR_FORCE_UNIT,
		/// <summary>
		/// Column unit of the shear flows f(Vx), f(Vy) (force per length) in the shear flow table.
		/// </summary>
		InverseLength = LINEAR_FORCE_UNIT,
		Angle = ANGLE_UNIT,
	}
}
