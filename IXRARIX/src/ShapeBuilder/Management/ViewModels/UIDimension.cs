/*
 * Wraps model objects as view models for a property grid, so that dimensions, dimension points and
 * imported section parts can be shown as formatted, read-only text. UIDimension and
 * UIDimensionTarget read their wrapped object on every property get, turn coordinates into display
 * strings with the Unit helpers, and fall back to placeholder text when a location is unavailable.
 * UIImportPart builds on UIArrayPart and adds a nested UIImport object for the part's
 * cross-section properties, which filters which of those properties appear.
 */
using System.ComponentModel;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.ShapeCalculator;
using IXRARIX.Core.Units;
using IXRARIX.Data;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Data.Loading;
using IXRARIX.ShapeBuilder.Data.Recipes;

namespace IXRARIX.ShapeBuilder.Management.ViewModels
{
    [DisplayName("Dimension")]
    public class UIDimension : UIObject
    {
        /// <summary>
        /// Set once in the constructor and never null-checked, so a null dimension only fails when
        /// Length, Start or End is first read.
        /// </summary>
        private readonly Dimension wrapped;

        /// <summary>
        /// Assigned only through the private Template setter, which ClearTemplate uses to reset it
        /// to null.
        /// </summary>
        private Dimension template;

        [Browsable(false)]
        public Dimension Wrapped
        {
            get
            {
                return wrapped;
            }
        }

        [Browsable(false)]
        public Dimension Template
        {
            get
            {
                return template;
            }
            private set
            {
                template = value;
            }
        }

        public void ClearTemplate()
        {
            Template = null;
        }

        public UIDimension(Dimension dimension)
        {
            wrapped = dimension;
        }

        [ReadOnly(true)]
        [Category("Dimension")]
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

        [ReadOnly(true)]
        [Category("Dimension")]
        [Description("Drag the label in the graphic window to reposition the dimension")]
        public string Start
        {
            get
            {
                // When the start location is not valid, "?" is returned and CurrentLocation is not
                // read.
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

        [ReadOnly(true)]
        [Category("Dimension")]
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
        /// Only X and Y are formatted, so Z is dropped; each is reported in the small length unit
        /// with fixed format and no unit suffix, then joined as "x, y".
        /// </summary>
        private string ShowPoint(IPoint3D pt)
        {
            string x = Unit.report(ETUnit.LENGTH_SMALL_UNIT, pt.X, 0, ETUnitFormat.FIXED_UNIT, -1, ETShowUnit.NO_UNIT);
            string y = Unit.report(ETUnit.LENGTH_SMALL_UNIT, pt.Y, 0, ETUnitFormat.FIXED_UNIT, -1, ETShowUnit.NO_UNIT);
            return x + ", " + y;
        }
    }
    [DisplayName("Point")]
    public class UIDimensionTarget : UIObject
    {
        private readonly DimensionTarget target;

        [Browsable(false)]
        public DimensionTarget Wrapped
        {
            get
            {
                return target;
            }
        }

        public UIDimensionTarget(DimensionTarget target)
        {
            this.target = target;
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
        /// A null point becomes a null coordinate, so a missing target and a failed location lookup
        /// both display as "Not Available".
        /// </summary>
        public string Show(Cartesian dir)
        {
            IPoint3D point = GetPoint();
            double? coordinate;
            if (point == null)
            {
                coordinate = null;
            }
            else
            {
                coordinate = point.XYZ(dir);
            }
            return Show(coordinate);
        }

        /// <summary>
        /// Catches any exception from CurrentLocation and returns null instead, so reading X or Y
        /// never throws into the grid.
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

        private static string Show(double? coordinate)
        {
            if (!coordinate.HasValue)
            {
                return "Not Available";
            }
            // Unlike ShowPoint, this uses the nice format, the global display precision and shows
            // the unit.
            return Unit.show(ETUnit.LENGTH_SMALL_UNIT, coordinate.Value, ETUnitFormat.NICE_UNIT, Unit.DisplayDecimalPlaces, ETShowUnit.SHOW_UNIT);
        }

        /// <summary>
        /// Every property of the point is reported as read-only, whatever its name.
        /// </summary>
        public override bool IsPropertyReadOnly(string propertyName)
        {
            return true;
        }
    }
    [DisplayName("Generic Section Part")]
    public class UIImportPart : UIArrayPart
    {
        private readonly UIObject props;

        public UIObject Props
        {
            get
            {
                return props;
            }
        }

        public UIImportPart(ImportedStructuralSectionPart part)
            : base(part)
        {
            // Built once from part.Props, so the nested object wraps the properties instance held
            // at construction time.
            props = new UIImport(part.Props);
        }

        private class UIImport : UIObject
        {
            public UIImport(SimpleProperties shape)
                : base((object)shape)
            {
            }

            /// <summary>
            /// Puts every wrapped property into one category, whatever its name.
            /// </summary>
            public override string Category(string propertyName)
            {
                return "Cross-Section Properties";
            }

            /// <summary>
            /// Hides eight named properties and shows the rest; property names are compared by
            /// exact, case-sensitive match.
            /// </summary>
            public override bool Visible(string propertyName, string categoryName)
            {
                return propertyName != "EBase"
                    && propertyName != "FyBase"
                    && propertyName != "Weight"
                    && propertyName != "CentroidX"
                    && propertyName != "CentroidY"
                    && propertyName != "Xpna"
                    && propertyName != "Ypna"
                    && propertyName != "Parts";
            }

            /// <summary>
            /// All cross-section properties are read-only, including the ones left visible.
            /// </summary>
            public override bool IsPropertyReadOnly(string propertyName)
            {
                return true;
            }
        }
    }
}
