/*
 * Shows a wrapped Load in a property grid as coordinate-system information plus editable force and
 * moment values. No setter writes to the wrapped Load directly. Each one builds a new Load from
 * mWrappedLoad, changes one field and passes the old and new loads to SB.Controller.ModifyAdvLoad.
 * The location and angle shown for the load system come from CoordinateSystem, and some systems
 * read section properties from the open project. Visible shows either the editable Other* fields
 * or the computed ReadOnly* fields, depending on whether CoordinateSystem is Other.
 */
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.FEA.ShapeAnalysis;
using IXRARIX.ShapeBuilder.Data.Loads;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Point = IXRARIX.Core.Geometry.Point3D;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
	public class UIAdvancedLoad : UIObject, ILoad
	{
		/// <summary>
		/// Assigned only in the constructor, so every member reads the same Load for the lifetime
		/// of this view model.
		/// </summary>
		private Load mWrappedLoad;
		public UIAdvancedLoad(Load load)
		{
			// Every member dereferences mWrappedLoad without its own null check, so a load must be
			// supplied here.
			Debugging.AssertObject(load, "load sent to UIAdvancedLoad");
			mWrappedLoad = load;
		}
		
		/// <summary>
		/// Origin of the load system. GlobalAxes gives (0, 0). Centroidal and principal axes share
		/// the section centroid. ShearCenter uses the advanced section properties, and Other uses
		/// the stored OtherLocationX/Y. The result is null when the needed value cannot be found,
		/// and ReadOnlyX/ReadOnlyY then show "?".
		/// </summary>
		private IPoint3D LoadLocation
		{
			get
			{
				IPoint3D loc = null;
				switch (mWrappedLoad.CoordinateSystem)
				{
					case ShapeLoadCoordinates.GlobalAxes:
						{
							loc = new Point(0, 0);
							break;
						}
					case ShapeLoadCoordinates.CentroidalAxes:
					case ShapeLoadCoordinates.PrincipalAxes:
						{
							// With no open project, or with null section properties, loc stays
							// null rather than defaulting to the origin.
							if (SB.Controller.IsProjectOpen)
							{
								SimpleProperties section = SB.Controller.Project.SimpleSectionProperties;
								if (section != null)
								{
									loc = new Point(section.CentroidX, section.CentroidY);
								}
							}
							break;
						}
					case ShapeLoadCoordinates.ShearCenter:
						{
							if (SB.Controller.IsProjectOpen)
							{
								AdvancedShapeProperties section = SB.Controller.Project.AdvSectionProperties;
								if (section != null)
								{
									loc = new Point(section.ShearCenterX, section.ShearCenterY);
								}
							}
							break;
						}
					case ShapeLoadCoordinates.Other:
						{
							loc = new Point(mWrappedLoad.OtherLocationX, mWrappedLoad.OtherLocationY);
							break;
						}
					// An enum value not handled above triggers the assertion and falls through
					// with loc still null.
					default:
						Debugging.AssertCondition(false, "add a new load coordinate?");
						break;
				}
				return loc;
			}
		}
		/// <summary>
		/// Rotation of the load system. It is 0 for global, centroidal and shear-center axes, the
		/// section principal angle for PrincipalAxes, and OtherAngle for Other. Unlike
		/// LoadLocation, it falls back to 0 when no project is open or the properties are null, so
		/// ReadOnlyAngle then shows 0, not a missing marker.
		/// </summary>
		private double LoadSystemAngle
		{
			get
			{
				double angle = 0;
				switch (mWrappedLoad.CoordinateSystem)
				{
					case ShapeLoadCoordinates.GlobalAxes:
					case ShapeLoadCoordinates.CentroidalAxes:
					case ShapeLoadCoordinates.ShearCenter:
						{
							angle = 0;
							break;
						}
					case ShapeLoadCoordinates.PrincipalAxes:
						{
							if (SB.Controller.IsProjectOpen)
							{
								SimpleProperties section = SB.Controller.Project.SimpleSectionProperties;
								if (section != null)
								{
									angle = section.PrincipalAngle;
								}
							}
							
							break;
						}
					case ShapeLoadCoordinates.Other:
						{
							angle = mWrappedLoad.OtherAngle;
							break;
						}
					default:
						Debugging.AssertCondition(false, "add a new load coordinate?");
						break;
				}

				return angle;
			}
		}

		/// <summary>
		/// Only CoordinateSystem has an option map (Load.LoadLocationOptions). Any other property
		/// name triggers the assertion and returns null.
		/// </summary>
		public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
		{
			if (propertyName == "CoordinateSystem")
			{
				return Load.LoadLocationOptions;
			}
			Debugging.AssertCondition(false, "EnumConverter failed");
			return null;
		}

		/// <summary>
		/// The setter does nothing when the value is unchanged, so re-selecting the current system
		/// issues no ModifyAdvLoad call.
		/// </summary>
		public ShapeLoadCoordinates CoordinateSystem
		{
			get
			{
				return mWrappedLoad.CoordinateSystem;
			}
			set
			{
				if (mWrappedLoad.CoordinateSystem != value)
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.CoordinateSystem = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}

		/// <summary>
		/// Formats the X of LoadLocation as a length. It shows "?" when the location could not be
		/// determined, for example for ShearCenter with no open project.
		/// </summary>
		[DisplayName("Load Location, X")]
		[Category("Coordinate System")]
		[Description("The global X coordinate of the applied load location")]
		public string ReadOnlyX
		{
			get
			{
				IPoint3D loc = LoadLocation;
				string x = "?";

				if (loc != null)
				{
					x = Unit.show(ETUnit.Length, loc.X);
				}

				return x;
			}
		}

		/// <summary>
		/// Shown only when CoordinateSystem is Other, and feeds LoadLocation in that case. An
		/// unchanged value is compared with plain != before a new Load is built.
		/// </summary>
		public double OtherLocationX
		{
			get
			{
				return mWrappedLoad.OtherLocationX;
			}
			set
			{
				if (mWrappedLoad.OtherLocationX != value)
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.OtherLocationX = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}

		[DisplayName("Load Location, Y")]
		[Category("Coordinate System")]
		[Description("The global Y coordinate of the applied load location")]
		public string ReadOnlyY
		{
			get
			{
				IPoint3D loc = LoadLocation;
				string control = "?";

				if (loc != null)
				{
					control = Unit.show(ETUnit.Length, loc.Y);
				}

				return control;
			}
		}

		public double OtherLocationY
		{
			get
			{
				return mWrappedLoad.OtherLocationY;
			}
			set
			{
				if (mWrappedLoad.OtherLocationY != value)
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.OtherLocationY = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}

		/// <summary>
		/// Reads LoadSystemAngle, so it reports the principal angle or OtherAngle depending on the
		/// chosen system.
		/// </summary>
		[Category("Coordinate System")]
		[DisplayName("Angle")]
		[Description("The angle of the applied load coordinate system with respect to the global system, ccw positive")]
		[Units(ETUnit.Angle)]
		public double ReadOnlyAngle
		{
			get
			{
				return LoadSystemAngle;
			}
		}

		/// <summary>
		/// Feeds LoadSystemAngle when CoordinateSystem is Other. The setter uses the same
		/// copy-and-ModifyAdvLoad pattern as the other setters.
		/// </summary>
		public double OtherAngle
		{
			get
			{
				return mWrappedLoad.OtherAngle;
			}
			set
			{
				if (mWrappedLoad.OtherAngle != value)
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.OtherAngle = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}
		/// <summary>
		/// The load values P, Va, Vb, Ma, Mb and T compare with DoubleUtility.Equals against the
		/// current value before building the new Load. A value equal by that test produces no
		/// modification.
		/// </summary>
		public double P
		{
			get
			{
				return mWrappedLoad.P;
			}
			set
			{
				if (!DoubleUtility.Equals(P, value))
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.P = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}

		public double Va
		{
			get
			{
				return mWrappedLoad.Va;
			}
			set
			{
				if (!DoubleUtility.Equals(Va, value))
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.Va = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}
		
		public double Vb
		{
			get
			{
				return mWrappedLoad.Vb;
			}
			set
			{
				if (!DoubleUtility.Equals(Vb, value))
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.Vb = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}
		
		public double Ma
		{
			get
			{
				return mWrappedLoad.Ma;
			}
			set
			{
				if (!DoubleUtility.Equals(Ma, value))
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.Ma = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}
		
		public double Mb
		{
			get
			{
				return mWrappedLoad.Mb;
			}
			set
			{
				if (!DoubleUtility.Equals(Mb, value))
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.Mb = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}

		public double T
		{
			get
			{
				return mWrappedLoad.T;
			}
			set
			{
				if (!DoubleUtility.Equals(T, value))
				{
					Load newLoad = new Load(mWrappedLoad);
					newLoad.T = value;

					SB.Controller.ModifyAdvLoad(mWrappedLoad, newLoad);
				}
			}
		}

		/// <summary>
		/// Constant caption for a DialogControl entry; the text never depends on the load.
		/// </summary>
		[Category("Applied Loads")]
		[DialogControl]
		[DisplayName("Load Definitions")]
		public string AdvLoadHelp
		{
			get
			{
				return "Click for Help";
			}
		}
		
		/// <summary>
		/// Other* and ReadOnly* properties are mutually exclusive. For example, with PrincipalAxes,
		/// OtherLocationX is hidden and ReadOnlyX is shown; with Other it is the reverse. Every
		/// other property is always visible.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName)
		{
			bool visible = true;
			if (propertyName == "OtherLocationX" || propertyName == "OtherLocationY" || propertyName == "OtherAngle")
			{
				visible = mWrappedLoad.CoordinateSystem == ShapeLoadCoordinates.Other;
			}

			if (propertyName == "ReadOnlyX" || propertyName == "ReadOnlyY" || propertyName == "ReadOnlyAngle")
			{
				visible = mWrappedLoad.CoordinateSystem != ShapeLoadCoordinates.Other;
			}

			return visible;
		}
	}
}
