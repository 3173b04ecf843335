/*
 * Property-grid view models for structural section parts and project settings, built on UIObject
 * overrides that choose each property's category, visibility, read-only state and drop-down
 * choices. Part setters never modify WrappedShape. Each one stores a clone carrying the change in
 * Template (BaseMaterial fills BaseMaterialTemplate instead), and ClearTemplate drops those
 * pending edits. A parametric part also holds a UIParametricShape whose SetValue builds its own
 * cloned Template, and ClearTemplate refreshes it with a new shape copy. UIProjectSettings is a
 * single shared instance whose setters call SB.Controller directly instead of building templates.
 */
using System.ComponentModel;
using System.Collections.Generic;

using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Data;
using IXRARIX.Data.Materials;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Core.Utility;
using System.Linq;
using IXRARIX.Core.Geometry;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;


namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
    /// <summary>
    /// Wraps an imported part and exposes its SimpleProperties through Props as a separate
    /// read-only grid object.
    /// </summary>
    [DisplayName("Generic Section Part")]
    public class UIImportPart: UIArrayPart
    {
		#region Property

		public IXRARIX.Data.UIObject Props { get; }



		#endregion Property

		public UIImportPart(ImportedStructuralSectionPart part)
			: base(part)
		{
			// UIImport receives part.Props once here, so Props always reflects that same
			// properties object.
			Props = new UIImport(part.Props);
		}

		/// <summary>
		/// Puts every property under one category, marks every property read-only and hides the
		/// eight names listed in Visible.
		/// </summary>
		private class UIImport : IXRARIX.Data.UIObject
        {
            public UIImport(SimpleProperties shape): base( shape )
			{ }

            public override string Category(string propertyName)
            { return "Cross-Section Properties";  }

			public override bool Visible(string propertyName, string categoryName)
			{
				// Any property name not in this list is shown.
				return propertyName != "EBase" 
					&& propertyName != "FyBase"
					&& propertyName != "Weight"
					&& propertyName != "CentroidX"
					&& propertyName != "CentroidY"
					&& propertyName != "Xpna"
					&& propertyName != "Ypna"
					&& propertyName != "Parts";
			}
			public override bool IsPropertyReadOnly(string propertyName)
			{
				return true; 
			}
		}
	}



#region UIParametricSectionPart class

	[DisplayName("Parametric Section Part")]
	public class UIParametricSectionPart: UIArrayPart
	{		private readonly UIParametricShape mParametric;
		#region Properties

		[Browsable(false)]
		public ParametricStructuralSectionPart WrappedParametricShape => WrappedShape as ParametricStructuralSectionPart;
		[Browsable(false)]
		public IXRARIX.Data.Shapes.Parametric.BaseParametricShape ParametricTemplate => mParametric.Template;


		/// <summary>
		/// Base templates are cleared first, then the nested object gets a fresh result of
		/// CopyOfParametricShape, which also nulls its Template.
		/// </summary>
		public override void ClearTemplate()
		{
			base.ClearTemplate();
			mParametric.Update(WrappedParametricShape.CopyOfParametricShape(), WrappedParametricShape);
		}

		public UIParametricSectionPart(ParametricStructuralSectionPart part)
			: base(part)
		{
			// Grid edits act on the shape returned by CopyOfParametricShape, and SetValue only
			// ever writes to a clone of it.
			mParametric = new UIParametricShape(WrappedParametricShape.CopyOfParametricShape(), WrappedParametricShape);
		}

		public UIParametricShape ParametricShape => mParametric;


		/// <summary>
		/// Constant text shown in the Dimensions row; the DialogControl attribute marks it as the
		/// row that opens a dialog.
		/// </summary>
		[DialogControl, Category("Dimensions")]
		public string Definitions => "Click Here";

		#endregion Properties

		/// <summary>
		/// Only the "General" heading is renamed. For example, if the base category of Name is
		/// "General", it is shown under the display name of the contained parametric type, and
		/// other categories pass through unchanged.
		/// </summary>
		public override string Category(string propertyName)
		{
			string category = base.Category(propertyName);
			if (category == "General")
			{
				return IXRARIX.Data.Shapes.Parametric.ParametricShapeManager.DisplayName(WrappedParametricShape.ContainedType);
			}
			return category;
		}

		/// <summary>
		/// Grid object for the dimensions of a parametric shape, tied to its parent part so the
		/// parent's lock state can be checked.
		/// </summary>
		public class UIParametricShape : IXRARIX.Data.UIObject
		{
			private IXRARIX.Data.Shapes.Parametric.BaseParametricShape mShape;
			public ParametricStructuralSectionPart Parent { get; private set; }
			public IXRARIX.Data.Shapes.Parametric.BaseParametricShape Template { get; private set; }

			public UIParametricShape(IXRARIX.Data.Shapes.Parametric.BaseParametricShape shape, ParametricStructuralSectionPart parent)
				: base(shape)
			{
				mShape = shape;
				Parent = parent;
				Template = null;
			}

			/// <summary>
			/// Hides every property outside the two categories, whatever its name.
			/// </summary>
			public override bool Visible(string propertyName, string categoryName)
			{
				return categoryName == "Dimensions"
					|| categoryName == "Cross-Section Properties";
			}
			/// <summary>
			/// When the parent is unlocked, only Dimensions properties that the base class allows
			/// can be edited, because all cross-section values are read-only here.
			/// </summary>
			public override bool IsPropertyReadOnly(string propertyName)
			{
				return Parent.IsLocked
					|| base.IsPropertyReadOnly(propertyName)
					|| Category(propertyName) == "Cross-Section Properties";
			}

			/// <summary>
			/// Every call clones mShape, never the previous Template, so only the latest edit is
			/// kept. For example, setting Width and then Height before a commit leaves a Template
			/// that holds only the Height change.
			/// </summary>
			public override void SetValue(string name, object value)
			{
				System.Reflection.PropertyInfo p = mShape.GetType().GetProperty(name);
				Template = mShape.Clone();
				p.SetValue(Template, value, null);
			}

			/// <summary>
			/// Sets the inherited mReflectionObject to the new shape so it matches mShape, and
			/// drops any pending Template.
			/// </summary>
			internal void Update(IXRARIX.Data.Shapes.Parametric.BaseParametricShape shape,
				ParametricStructuralSectionPart parent)
			{
				Debugging.AssertObject(shape, $"shape sent to {nameof(UIParametricSectionPart)}.{nameof(Update)}");
				mShape = shape;
				Parent = parent;
				mReflectionObject = mShape;
				Template = null;
			}

		}
	}
#endregion



	/// <summary>
	/// Singleton grid object for project-wide settings, read live from SB.Controller.Project.
	/// </summary>
	[DisplayName("Project Settings")]
	public class UIProjectSettings : UIObject
	{

		#region Singleton
		/// <summary>
		/// The private constructor makes Instance the only object of this type.
		/// </summary>
		private UIProjectSettings()
        {}
		[Browsable(false)]
		public static UIProjectSettings Instance { get; } = new UIProjectSettings();

		#endregion Singleton

		#region Properties

		#region Shape
		[DisplayName("Base Material"), Category("Shape"), StringComboBox]
		[Description("For composite shapes, this is the material that properties are transformed to with the modular ratio of E/Ebase.")]
		public string BaseMaterial
		{
			get
			{
				return SB.Controller.Project.Model.BaseMaterial.ShortName;
			}
			set
			{
				// A name that matches no material used in the model is ignored, so the base
				// material stays as it is.
				Material material = SB.Controller.Project.Model.MaterialsUsed().FirstOrDefault(m => m.ShortName == value);
				if (material != null)
				{
					SB.Controller.ChangeBaseMaterial(material);
				}
			}
		}

		[DisplayName("Shape Flattening"), Category("Shape"), BooleanText("Auto", "Manual")]
		[Description(@"
Auto: Let ShapeBuilder flatten the model. 
ShapeBuilder will try to correctly:
merge touching parts, remove overlaps, and subtract holes.

Manual: You are responsible for flattening the model. 
This setting allows you to 'take control' of flattening if the auto setting isn't producing the model you want. 
You are required to remove overlaps and merge touching shapes.
This option is useful when trying to model a shape that is contained in a hole, for example.

In either case, be sure to view the flattened model and make sure the shape is being analyzed as you expect.
The flattened model can be viewed by switching to the Analysis View and selecting Flattened Model button under the Results Display in the Project Manager.")]
		public bool AutoFlatten
		{
			get
			{
				return SB.Controller.Project.AutoFlatten;
			}
			set
			{
				// Skips the controller call when the value is unchanged, so re-setting the same
				// value does not toggle anything.
				if (AutoFlatten != value)
				{
					SB.Controller.ToggleAutoFlatten(value);
				}
			}
		}
		/// <summary>
		/// Constant button text. The DialogControl attribute marks this row as the one that opens
		/// the mesh options dialog.
		/// </summary>
		[DisplayName("Mesh Options"), DialogControl, Category("Shape")]
		public string Options => "Options...";


		#endregion Shape

		#region License
		/// <summary>
		/// The license rows have getters only, so the grid cannot edit them.
		/// </summary>
		[DisplayName("Licensed To"), Category("License")]
		public string LicensedTo => IXRARIX.Core.Licensing.LicenseeInformation.Engineer;
		[DisplayName("Company"), Category("License")]
		public string Company => IXRARIX.Core.Licensing.LicenseeInformation.Company;
		[DisplayName("License Type"), Category("License")]
		public string LicenseType => IXRARIX.Core.Licensing.LicenseeInformation.LicenseText(IXRARIX.Core.Licensing.LicenseeInformation.License);
		#endregion

		#endregion

		#region Overrides

		public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
		{
			// Lists the same short names that the BaseMaterial setter searches, so any entry
			// picked from the list resolves to a material.
			if (propertyName == "BaseMaterial")
			{
				return SB.Controller.Project.Model.MaterialsUsed().Select(m => m.ShortName).ToList();
			}
			return base.StringDropDownOptions(propertyName);
		}
		#endregion

	}

	/// <summary>
	/// Base grid object for one part. Edits are staged in Template or BaseMaterialTemplate rather
	/// than applied to WrappedShape.
	/// </summary>
	public abstract class UISectionPart : UIObject
	{
		#region Properties

		[Browsable(false)]
		public StructuralSectionPart WrappedShape { get; }

		/// <summary>
		/// This tempate exists so that the Model object is not updated until the user '
		/// is done editing the property grid
		/// </summary>
		[Browsable(false)]
		public StructuralSectionPart Template { get; protected set; }
		/// <summary>
		/// Set only by the BaseMaterial setter; null when the chosen name matched no used material
		/// or after ClearTemplate.
		/// </summary>
		[Browsable(false)]
		public Material BaseMaterialTemplate { get; protected set; }


		public virtual void ClearTemplate()
        {
            Template = null;
            BaseMaterialTemplate = null;
        }

		/// <summary>
		/// Template starts as null, meaning no pending edit.
		/// </summary>
		public UISectionPart(StructuralSectionPart shape)
        {
            Debugging.AssertObject(shape, $"shape sent to {nameof(UISectionPart)}");
            WrappedShape = shape;
            Template = null;
        }
        #endregion Properties

        #region General
        [Description("The name of this part"), Category("General")]
		[DisplayName("Model Name")]
		public string Name
        {
            get
            {return WrappedShape.Name;}
            set
            {
                // Like the other setters, this first discards any pending Template, so setting an
                // unchanged value also cancels an earlier edit.
                Template = null;
                if (value != Name)
                {
                    Template = WrappedShape.Clone();
                    Template.Name = value;
                }
            }
        }
		[Browsable(false)]
		public Material CurrentMaterial => WrappedShape.Material;

		/// <summary>
		/// Unlike the property setters, this always clones, even if the selected material is the
		/// current one.
		/// </summary>
		public void SetMaterial(Material selected)
        {
            Template = WrappedShape.Clone();
            Template.Material = selected;
        }

		/// <summary>
		/// Display only; the material is changed through SetMaterial.
		/// </summary>
		[DialogControl, Category("General")]
		public string Material => WrappedShape.Material.ShortName;

		[StringComboBox, Category("General")]
		[DisplayName("Base Material")]
		[Description("For composite shapes, this is the material that properties are transformed to with the modular ratio of E/Ebase.")]
		public string BaseMaterial
		{
			get
			{
				return SB.Controller.Project.Model.BaseMaterial.ShortName;
			}
			set
			{
				// Unlike the project-level setting, this only stages the choice. It is null when
				// no used material has that short name.
				BaseMaterialTemplate = SB.Controller.Project.Model.MaterialsUsed()
					.FirstOrDefault(m => m.ShortName == value);
			}
		}

		#endregion

		#region Placement
		[DisplayName("Centroid X"), Units(ETUnit.Length), Category("Location")]
		[Description("The horizontal location of the shape's centroid")]
		public double ModelCentroidX
        {
            get { return WrappedShape.Location.X; }
            // Absolute targets become deltas. For example, with Location.X = 2, setting 5 calls
            // MoveShape(3, 0).
            set { MoveShape(value - ModelCentroidX, 0); }
        }

        [DisplayName("Centroid Y"), Units(ETUnit.Length), Category("Location")]
		[Description("The vertical location of the shape's centroid")]
		public double ModelCentroidY
        {
            get { return WrappedShape.Location.Y; }
            set { MoveShape(0, value - ModelCentroidY); }
        }

        [DisplayName("Left (-X)"), Units(ETUnit.Length), Category("Location")]
		[Description("The shape's extreme, left-most position. Edit to align the shape's left side to a specific coordinate")]
		public double Left
        {
            get { return WrappedShape.Left; }
            set { MoveShape(value - Left, 0); }
        }
        [DisplayName("Right (+X)"), Units(ETUnit.Length), Category("Location")]
		[Description("The shape's extreme, right-most position. Edit to align the shape's right side to a specific coordinate")]
		public double Right
        {
            get { return WrappedShape.Right; }
            set { MoveShape(value - Right, 0); }
        }
        [DisplayName("Center X"), Units(ETUnit.Length), Category("Location")]
		[Description("The shape's horizontal geometric center. Edit to align the shape's center side to a specific coordinate")]
		public double CenterX
        {
            get { return WrappedShape.GeometricCenterX; }
            set { MoveShape(value - CenterX, 0); }
        }
        [DisplayName("Top (+Y)"), Units(ETUnit.Length), Category("Location")]
		[Description("The shape's extreme, top-most position. Edit to align the shape's top side to a specific coordinate")]
		public double Top
        {
            get { return WrappedShape.Top; }
            set { MoveShape(0, value - Top); }
        }
        [DisplayName("Bottom (-Y)"), Units(ETUnit.Length), Category("Location")]
		[Description("The shape's extreme, bottom-most position. Edit to align the shape's bottom side to a specific coordinate")]
		public double Bottom
        {
            get { return WrappedShape.Bottom; }
            set { MoveShape(0, value - Bottom); }
        }
        [DisplayName("Center Y"), Units(ETUnit.Length), Category("Location")]
		[Description("The shape's vertical geometric center. Edit to align the shape's center side to a specific coordinate")]
		public double CenterY
        {
            get { return WrappedShape.GeometricCenterY; }
            set { MoveShape(0, value - CenterY); }
        }

		[DisplayName("Polar Center R"), Units(ETUnit.Length, ETUnitRange.Small), Category("Location")]
		[Description("The shape's center distance from the global origin. Edit to place shapes on a radius.")]
		public double PolarCenterR
		{
			get { return WrappedShape.PolarCenterR; }
			set
			{
				// The current radius; the setter does nothing when the new value equals it within
				// DoubleUtility's tolerance.
				var planar = WrappedShape.PolarCenterR;
				if (!DoubleUtility.Equals(value, planar))
				{
					// The angle is kept and the new point is built from the new radius. The delta
					// is measured from Location. For example, with theta 0, a value of 4 and
					// Location (1, 0), the polar point is (4, 0), so the move is (3, 0).
					double theta = WrappedShape.PolarCenterTheta;
					Point3D polar = new Point3D();
					polar.SetCylindrical(Cartesian.Cartesian, value, theta, 0);
					double dx = polar.X - WrappedShape.Location.X;
					double dy = polar.Y - WrappedShape.Location.Y;
					MoveShape(dx, dy);
				}
			}
		}

		[DisplayName("Polar Center Θ"), Units(ETUnit.Angle), Category("Location")]
		[Description("The shape center's angle (ccw +) from the global X axis. Edit to place shapes around a circumference.")]
		public double PolarCenterTheta
		{
			get { return WrappedShape.PolarCenterTheta; }
			set
			{
				// Mirrors the radius setter: the current radius is kept, only the angle changes,
				// and the delta is taken from Location.
				double theta = WrappedShape.PolarCenterTheta;
				if (!DoubleUtility.Equals(value, theta))
				{
					double r = WrappedShape.PolarCenterR;
					Point3D polar = new Point3D();
					polar.SetCylindrical(Cartesian.Cartesian, r, value, 0);
					double dx = polar.X - WrappedShape.Location.X;
					double dy = polar.Y - WrappedShape.Location.Y;
					MoveShape(dx, dy);
				}
			}
		}


		#endregion

		#region Misc

		/// <summary>
		/// Shared by all placement setters. A move of zero in both directions, within DoubleUtility
		/// tolerance, leaves Template null and so cancels any pending edit.
		/// </summary>
		private void MoveShape(double dx, double dy)
		{
			Template = null;
			if (!DoubleUtility.IsZero(dx) || !DoubleUtility.IsZero(dy))
			{
				Template = WrappedShape.Clone();
				Point3D location = new Point3D(Template.Location);
				location.MoveBy(dx, dy, 0);
				Template.Location = location;
			}
		}

		[Description("Should this shape be used as a hole in the structural section"), DisplayName("Is a Hole")]
		[Category("General")]
		public bool IsHole
		{
			get
			{
				return WrappedShape.IsAHole;
			}
			set
			{
				Template = null;
				if (value != this.IsHole)
				{
					Template = WrappedShape.Clone();
					Template.IsAHole = value;
				}
			}
		}

		[Description("Locked shapes cannot be moved or resized."), DisplayName("Is Locked")]
		[Category("General")]
		public bool IsLocked
		{
			get
			{
				return WrappedShape.IsLocked;
			}
			set
			{
				Template = null;
				if (value != this.IsLocked)
				{
					Template = WrappedShape.Clone();
					Template.IsLocked = value;
				}
			}
		}


		[Description("Rotation angle (ccw +) from shape's geometric X axis"), Units(ETUnit.Angle), DisplayName("Rotation"), Category("General")]
		public double Rotation
		{
			get
			{
				return WrappedShape.RotationAngle;
			}
			set
			{
				Template = null;
				// Compares with DoubleUtility's tolerance, so a rotation that differs only by
				// rounding creates no Template.
				if (!DoubleUtility.Equals(this.Rotation, value))
				{
					Template = WrappedShape.Clone();
					Template.RotationAngle = value;
				}
			}
		}

		[Description("Mirror the shape about its geometric Y axis"), DisplayName("Is Mirrored"), Category("General")]
		public bool IsMirrored
		{
			get
			{
				return WrappedShape.IsMirrored;
			}
			set
			{
				Template = null;
				if (value != this.IsMirrored)
				{
					Template = WrappedShape.Clone();
					Template.IsMirrored = value;
				}
			}

		}
		[Description("Changes the part color from the default material color"), DisplayName("Override Color"), Category("General")]
		public bool OverrideColor
		{
			get
			{
				return WrappedShape.OverrideColor;
			}
			set
			{
				Template = null;
				if (value != WrappedShape.OverrideColor)
				{
					Template = WrappedShape.Clone();
					Template.OverrideColor = value;
				}
			}
		}

		[Description("Color of shape to display in graphics"), DisplayName("Color"), StringComboBox, Category("General")]
		public string UserColor
		{
			get
			{
				// Compared by color name in the setter, so entering the current name creates no
				// Template.
				return WrappedShape.Color.ToName();
			}
			set
			{
				Template = null;
				if (value != UserColor)
				{
					Template = WrappedShape.Clone();
					Template.Color = IXRARIXColor.FromName(value);
				}
			}
		}
		#endregion Misc

		#region Overrides

		/// <summary>
		/// The checks run in order and the first match decides. BaseMaterial shows only for
		/// composite models, OverrideColor is hidden for holes, and UserColor also needs
		/// OverrideColor on.
		/// </summary>
		public override bool Visible(string propertyName, string categoryName)
		{
			if (propertyName == "BaseMaterial")
			{
				return SB.Controller.Project.Model.IsComposite();
			}
			if (propertyName == "OverrideColor")
			{
				return !this.IsHole;
			}
			if (propertyName == "UserColor")
			{
				return !this.IsHole && this.OverrideColor;
			}
			// Centroid rows are hidden when Location is not the centroid, because their setters
			// move Location.
			if ((propertyName == "ModelCentroidX" || propertyName == "ModelCentroidY")
				&& !WrappedShape.LocationPointIsCentroid)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sorted once and shared by all instances as the UserColor drop-down list.
		/// </summary>
		static readonly List<string> sColorNames = IXRARIXColor.KnownNames
			.OrderBy(n => n)
			.ToList();

		public override IReadOnlyList<string> StringDropDownOptions(string propertyName)
		{
			if ("BaseMaterial" == propertyName)
			{
				return SB.Controller.Project.Model.MaterialsUsed().Select(m => m.ShortName).ToList();
			}
			if ("UserColor" == propertyName)
			{
				return sColorNames;
			}
			// Unlike UIProjectSettings, other properties get null here rather than the base class
			// result.
			return null;
		}
		public override bool IsPropertyReadOnly(string propertyName)
		{
			// A locked part is read-only in every row except IsLocked, so the user can still
			// unlock it.
			if (IsLocked && "IsLocked" != propertyName)
			{
				return true;
			}
			return base.IsPropertyReadOnly(propertyName);
		}
		#endregion

	}
}
