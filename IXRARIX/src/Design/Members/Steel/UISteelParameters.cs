/*
 * Presents steel and composite-beam design settings as grid properties. Each getter reads the
 * SteelParameters.Builder held in mOriginal. Each setter first clears mTemplate, and only when the
 * value really differs does it rebuild mTemplate from mOriginal and write the one changed field.
 * Slab, deck and stud values sit in CompositeBeamParameters, and torsion and bracing in their own
 * objects; all three are changed by assigning the result of a With... call made on mOriginal's
 * copy. The overridden EnumConverter, Category, Visible, CategoryStartsExpanded and
 * GetOrderedCategories supply enum labels, category names, visibility, initial expansion and
 * category order, and each reads mOriginal. So toggling the composite flag, the code or an
 * override changes which other properties appear.
 */
using IXRARIX.Core.UI;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Data.Shapes.Database;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;

namespace IXRARIX.Design.Members.Steel
{
    /// <summary>
    /// The class declares no instance fields of its own; all per-instance state is the inherited
    /// mOriginal and mTemplate, and the only other fields are static lookup tables shared by every
    /// instance.
    /// </summary>
    [DisplayName("Steel Design")]
    public class UISteelParameters
        : UIDesignParameters<SteelParameters.Builder>
    {
        /// <summary>
        /// Builds a new builder from mOriginal and stores it in mTemplate. Every setter calls this
        /// before writing its field, so each edit starts again from mOriginal. Any earlier edit
        /// still held in mTemplate is dropped rather than combined, which is why multi-value
        /// updates such as SetDeckProperties chain all their changes onto one template.
        /// </summary>
        protected override void UpdateTemplate()
        {
            mTemplate = new SteelParameters.Builder(mOriginal);
        }

        /// <summary>
        /// Read-only fallback used by the slab, deck and construction getters. When mOriginal has
        /// no composite parameters (a non-composite member), those getters report the values from
        /// CompositeBeamParameters.Default instead of dereferencing null. Their categories are
        /// hidden in that state anyway, so these defaults are mainly seen by code that reads the
        /// properties directly.
        /// </summary>
        private CompositeBeamParameters CompositeParams =>
            mOriginal.CompositeBeamParameters ?? CompositeBeamParameters.Default;

        /// <summary>
        /// Passes both arguments unchanged to the UIDesignParameters constructor; this class does
        /// no setup of its own.
        /// </summary>
        public UISteelParameters(SteelParameters.Builder parameters, IEnumerable<double> LLReductions)
            : base(parameters, LLReductions)
        { }

        /// <summary>
        /// Each lazy table maps a display string to an enum value for one drop-down.
        /// UIObject.MakeLazyMap builds it from a value list and a naming function, on the first
        /// access to Value. Because the field is static, the table is then shared by all instances.
        /// EnumConverter picks the table by property name.
        /// </summary>
        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mCodeTypeMap =
            UIObject.MakeLazyMap(SteelCodes.Specifications, s => SteelCodes.Name(s));

        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mConcreteWeightMap =
            UIObject.MakeLazyMap(SteelParameterEnums.ConcreteWeights, cw => SteelParameterEnums.Name(cw));

        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mDeckTypeMap =
            UIObject.MakeLazyMap(SteelParameterEnums.MetalDecks, md => SteelParameterEnums.Name(md));

        /// <summary>
        /// A single table serves both StartTorsionBC and EndTorsionBC, since both properties use
        /// the same TorsionBC values.
        /// </summary>
        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mBoundaryConditionMap =
            UIObject.MakeLazyMap(SteelParameterEnums.TorsionBCs, tbc => SteelParameterEnums.Name(tbc));

        /// <summary>
        /// There are two seismic tables because the 2005-style compactness setting and the later
        /// ductility setting are separate enum properties, each with its own builder field.
        /// </summary>
        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mSeismicCompactMap =
            UIObject.MakeLazyMap(SteelParameterEnums.SeismicCompact2005Types, sc => SteelParameterEnums.Name(sc));

        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mSeismicCompact2010Map =
            UIObject.MakeLazyMap(SteelParameterEnums.SeismicDuctilityTypes, sd => SteelParameterEnums.Name(sd));

        private static readonly Lazy<IReadOnlyDictionary<string, System.Enum>> mCompositeConstructionMap =
            UIObject.MakeLazyMap(SteelParameterEnums.CompositeConstructionTypes, i => SteelParameterEnums.Name(i));

        /// <summary>
        /// Applies a deck picked from the database. Rib height, rib width, rib spacing and weight
        /// are chained onto one fresh template, so all four land together. Four separate property
        /// sets would each rebuild the template from mOriginal and keep only the last value. The
        /// deck type itself is not touched here.
        /// </summary>
        public void SetDeckProperties(SteelDeck deck)
        {
            UpdateTemplate();
            mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters
                .WithDeckRibHeight(deck.RibHeight)
                .WithDeckRibWidth(deck.RibWidth)
                .WithDeckRibSpacing(deck.RibSpacing)
                .WithDeckWeight(deck.Weight);
        }

        /// <summary>
        /// Replaces the whole stud definition on a fresh template built from mOriginal. StudText
        /// and StudSpacingText later render their text from these studs.
        /// </summary>
        public void SetStudParameters(StudParameters studs)
        {
            UpdateTemplate();
            mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithStuds(studs);
        }

        /// <summary>
        /// Visible reads mOriginal.CodeType to decide whether SeismicCompact, SeismicCompact2010,
        /// MaterialRy and CheckConstrainedFTB are shown. So changing the code changes which of
        /// those appear.
        /// </summary>
        [DisplayName("Specification")]
        [Category("Change This")]
        [Description("The specification used for code checks and design.")]
        public SteelCodes.Specification CodeType
        {
            get { return mOriginal.CodeType; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                // The change test compares against the getter, which reads mOriginal. Re-selecting
                // the current value therefore builds no template, and mTemplate stays null from
                // the line above. Every setter below follows this pattern.
                if (CodeType != value)
                {
                    UpdateTemplate();
                    mTemplate.CodeType = value;
                }
            }
        }

        /// <summary>
        /// Composite state is not a stored flag; it is whether CompositeBeamParameters is null.
        /// Turning it on installs CompositeBeamParameters.GetPrefered(), and turning it off sets
        /// the object to null, dropping all slab, deck and stud values. Turning it on again starts
        /// from GetPrefered, not from the dropped values. The flag also drives the renaming in
        /// Category and most of the rules in Visible.
        /// </summary>
        [DisplayName("Composite Beam?")]
        [Category("Change This")]
        [Description("Is the member intended to be a composite beam?")]
        [BooleanText("Yes", "No")]
        public bool IsCompositeBeam
        {
            get { return mOriginal.CompositeBeamParameters != null; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (IsCompositeBeam != value)
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = value ? CompositeBeamParameters.GetPrefered() : null;
                }
            }
        }

        /// <summary>
        /// Writes the SeismicCompact2005 field. Visible shows it only when SteelCodes.IsAISC2005 is
        /// true for the stored code.
        /// </summary>
        [DisplayName("Seismic Compactness")]
        [Category("Change This")]
        [Description("Specify whether sections should be checked for seismic compactness per the AISC\r\n" +
            "Seismic Provisions (341). Special Moment Frame and Buckling-Restrained Braced \r\n" +
            "Frame systems have special compactness criteria.")]
        public SeismicCompact2005 SeismicCompact
        {
            get { return mOriginal.SeismicCompact2005; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (SeismicCompact != value)
                {
                    UpdateTemplate();
                    mTemplate.SeismicCompact2005 = value;
                }
            }
        }

        /// <summary>
        /// Shares its grid label with SeismicCompact but writes a different builder field,
        /// SeismicDuctileType. Visible shows it for the 2010, 2016 and 2022 codes.
        /// </summary>
        [DisplayName("Seismic Compactness")]
        [Category("Change This")]
        [Description("Specify whether sections should be checked for seismic compactness per the AISC\r\nSeismic Provisions (341).")]
        public SeismicDuctility2010 SeismicCompact2010
        {
            get { return mOriginal.SeismicDuctileType; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (SeismicCompact2010 != value)
                {
                    UpdateTemplate();
                    mTemplate.SeismicDuctileType = value;
                }
            }
        }

        /// <summary>
        /// The Units attribute declares this unitless ratio with a specified range of 1.0 to 2.0.
        /// Whether it is shown depends on the code and on SeismicCompact2010; see Visible.
        /// </summary>
        [DisplayName("  Material Ry")]
        [Category("Change This")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.SPECIFIED_RANGE, 1.0, 2.0)]
        [Description("Ratio of the expected yield stress to the specified minimum yield stress, Fy")]
        public double MaterialRy
        {
            get { return mOriginal.MaterialRy; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                // Every double property makes its change test with DoubleUtility.Equals rather
                // than ==. Whatever comparison that helper applies decides whether a small edit
                // counts as a change and creates a template.
                if (!DoubleUtility.Equals(MaterialRy, value))
                {
                    UpdateTemplate();
                    mTemplate.MaterialRy = value;
                }
            }
        }

        /// <summary>
        /// Visible shows this flag only for the 2016 and 2022 codes.
        /// </summary>
        [DisplayName("Check Constrained Axis FTB?")]
        [Category("Change This")]
        [Description("Should the limit state of Constrained Axis Flexural-Torsional Buckling be checked?\r\n" +
            "This Limit State only applies to I-shaped members with minor-axis lateral bracing at the flange. See AISC 360 Section E4.(d)")]
        [BooleanText("Yes", "No")]
        public bool CheckConstrainedFTB
        {
            get { return mOriginal.CheckConstrainedFTB; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (CheckConstrainedFTB != value)
                {
                    UpdateTemplate();
                    mTemplate.CheckConstrainedFTB = value;
                }
            }
        }


        /// <summary>
        /// Reads through CompositeParams, so it reports the default construction type for a
        /// non-composite member. On a composite member, choosing Shored makes Visible hide every
        /// category whose name contains "Bracing".
        /// </summary>
        [DisplayName("Construction Type")]
        [Category("Concrete Slab")]
        [Description("Define the pre-composite demands (strength and deflection) for the beam-slab system.\n" +
            "Shored: The beam is continuously shored during construction resulting in no pre-composite demands.\n" +
            "Unshored (Approximate): Calculate the pre-composite demands using a simple-span beam model loaded uniformly by the weight of the beam, slab, and deck.\n" +
            "Unshored (Defined Loads): Use the analysis results from load combinations marked as 'Construction' to determine pre-composite demands.")]
        public CompositeConstructionType ConstructionType
        {
            get { return CompositeParams.ConstructionType; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (ConstructionType != value)
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithConstructionType(value);
                }
            }
        }

        /// <summary>
        /// The setter assigns the result of WithFc on mOriginal's composite parameters, so the
        /// other slab and deck values come from mOriginal, not from any pending template.
        /// </summary>
        [DisplayName("Strength, f'c")]
        [Category("Concrete Slab")]
        [Units(ETUnit.STRESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Specifies the 28-day compressive strength of the concrete.")]
        public double Fc
        {
            get { return CompositeParams.Fc; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(Fc, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithFc(value);
                }
            }
        }

        /// <summary>
        /// The Units attribute declares a small length unit, unlike BeamSpacing and
        /// SpandrelOverhang, which use the large length unit.
        /// </summary>
        [DisplayName("Thickness")]
        [Category("Concrete Slab")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Specifies the slab height, as measured from the top of the slab to the top of the steel beam.")]
        public double SlabThickness
        {
            get { return CompositeParams.SlabThickness; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(SlabThickness, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithSlabThickness(value);
                }
            }
        }

        [DisplayName("Weight")]
        [Category("Concrete Slab")]
        [Description("Selects from typical concrete unit weights.  Normal-weight concrete is the default.  \r\nLightweight concrete may reduce shear stud capacities.")]
        public ConcreteWeight ConcreteWeight
        {
            get { return CompositeParams.ConcreteWeight; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (ConcreteWeight != value)
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithConcreteWeight(value);
                }
            }
        }

        /// <summary>
        /// Stored directly in the composite parameters; the effective-width use described in the
        /// attribute text happens outside this class.
        /// </summary>
        [DisplayName("Beam Spacing")]
        [Category("Concrete Slab")]
        [Units(ETUnit.LENGTH_LARGE_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Defines the distance between adjacent beams.  Effective slab width is based on this value.\r\n" +
            "You should conservatively use the smallest applicable distance.")]
        public double BeamSpacing
        {
            get { return CompositeParams.BeamSpacing; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(BeamSpacing, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithBeamSpacing(value);
                }
            }
        }

        /// <summary>
        /// Visible shows SpandrelOverhang only while this flag is true on a composite member.
        /// </summary>
        [DisplayName("Is Spandrel?")]
        [Category("Concrete Slab")]
        [Description("If members in this group are spandrel beams (at the edge of the slab), check this box and\r\n" +
            "enter the slab overhang below.")]
        [BooleanText("Yes", "No")]
        public bool IsSpandrel
        {
            get { return CompositeParams.IsSpandrel; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (IsSpandrel != value)
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithIsSpandrel(value);
                }
            }
        }

        /// <summary>
        /// Labelled as the overhang in the grid but stored as EdgeDistance in the composite
        /// parameters.
        /// </summary>
        [DisplayName("  Overhang")]
        [Category("Concrete Slab")]
        [Units(ETUnit.LENGTH_LARGE_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Specifies the distance from the centerline of the beam to the edge of the slab for spandrel beams.\r\n" +
            "This value is used in determining the effective width of the slab.")]
        public double SpandrelOverhang
        {
            get { return CompositeParams.EdgeDistance; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(SpandrelOverhang, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithEdgeDistance(value);
                }
            }
        }

        /// <summary>
        /// Not a stored value. The getter returns constant text and there is no setter, so stud
        /// changes reach this class only through SetStudParameters. The DialogControl attribute
        /// marks the property for dialog handling.
        /// </summary>
        [DisplayName("Anchors")]
        [Category("Deck and Anchors")]
        [DialogControl]
        [Description("Click to define the anchor parameters.")]
        public string StudParameters
        {
            get { return "Define..."; }
        }

        /// <summary>
        /// The null-conditional access returns null for a non-composite member; Visible hides this
        /// property in that state.
        /// </summary>
        [DisplayName("  Type")]
        [Category("Deck and Anchors")]
        [Description("The stud Type, Length, and Number of transverse rows.")]
        public string StudText
        {
            get
            {
                return mOriginal.CompositeBeamParameters?.Studs.PrintStuds;
            }
        }

        [DisplayName("  Spacing")]
        [Category("Deck and Anchors")]
        [Description("The number of equal member divisions and the corresponding stud spacing values.")]
        public string StudSpacingText
        {
            get
            {
                // Same null handling as StudText, but reads the spacing text from the studs.
                return mOriginal.CompositeBeamParameters?.Studs.PrintSpacing;
            }
        }

        /// <summary>
        /// Setting MetalDeck.None makes Visible hide the database button and all four rib and
        /// weight properties.
        /// </summary>
        [DisplayName("Deck Type")]
        [Category("Deck and Anchors")]
        [Description("Selects whether or not there is a metal deck and the deck's orientation.  This choice\r\naffects shear stud capacities, size and spacing requirements.")]
        public MetalDeck DeckType
        {
            get { return CompositeParams.DeckType; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (DeckType != value)
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithDeckType(value);
                }
            }
        }

        /// <summary>
        /// Same pattern as StudParameters: constant text and no setter. Deck values chosen from the
        /// database arrive through SetDeckProperties, which sets all four at once.
        /// </summary>
        [DisplayName("  Database Profile")]
        [Category("Deck and Anchors")]
        [DialogControl]
        [Description("Select deck properties from the steel deck database.")]
        public string DatabaseDeckProfile => "Select...";

        /// <summary>
        /// Rib height, width and spacing are declared POSITIVE_VALUE, so zero is outside their
        /// declared range.
        /// </summary>
        [DisplayName("  Rib Height")]
        [Category("Deck and Anchors")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Total height, or depth, of the metal deck.  This height reduces the effective thickness of the slab.")]
        public double DeckRibHeight
        {
            get { return CompositeParams.DeckRibHeight; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(DeckRibHeight, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithDeckRibHeight(value);
                }
            }
        }

        [DisplayName("  Rib Width")]
        [Category("Deck and Anchors")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Specifies the average rib width of the metal deck.  You may enter the haunch width\r\nif the deck is split over the beam.")]
        public double DeckRibWidth
        {
            get { return CompositeParams.DeckRibWidth; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(DeckRibWidth, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithDeckRibWidth(value);
                }
            }
        }

        [DisplayName("  Rib Spacing")]
        [Category("Deck and Anchors")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Specifies the rib spacing of the metal deck.")]
        public double DeckRibSpacing
        {
            get { return CompositeParams.DeckRibSpacing; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(DeckRibSpacing, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithDeckRibSpacing(value);
                }
            }
        }

        /// <summary>
        /// The only deck value declared NOT_NEGATIVE_VALUE, so a weight of zero is within its
        /// declared range.
        /// </summary>
        [DisplayName("  Deck Weight")]
        [Category("Deck and Anchors")]
        [Units(ETUnit.PRESSURE_UNIT, ETUnitRange.NOT_NEGATIVE_VALUE)]
        [Description("The weight of the metal decking.")]
        public double DeckWeight
        {
            get { return CompositeParams.DeckWeight; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(DeckWeight, value))
                {
                    UpdateTemplate();
                    mTemplate.CompositeBeamParameters = mOriginal.CompositeBeamParameters.WithDeckWeight(value);
                }
            }
        }

        /// <summary>
        /// The override is encoded as Fy having a value. Turning it on seeds Fy with 36 and turning
        /// it off sets it to null. The seed of 36 differs from the 50 the Fy getter reports when no
        /// override exists; the Fy property is hidden in that state, see Visible.
        /// </summary>
        [DisplayName("Override Fy?")]
        [Category("Overrides")]
        [Description("Specify a Fy value to use in all checks, and ignore material Fy defined in the model \r\nand the design material.  (If you have mill certification that a material yield is \r\ngreater than the minimum you may be able to use the extra capacity.)")]
        [BooleanText("Yes", "No")]
        public bool OverrideFy
        {
            get { return mOriginal.Fy.HasValue; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (OverrideFy != value)
                {
                    UpdateTemplate();
                    mTemplate.Fy = value ? (double?)36 : null;
                }
            }
        }

        /// <summary>
        /// Any non-null Fy is an override, so writing this property directly also switches the
        /// override on. With no override the getter returns 50. Entering 50 then matches the change
        /// test and does nothing, while entering 55 writes 55 and turns the override on.
        /// </summary>
        [DisplayName(" Fy")]
        [Category("Overrides")]
        [Units(ETUnit.STRESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("Enter a yield stress to use for material properties instead of the minimum yield stress\r\nspecified in the database material.  This is an optional override.")]
        public double Fy
        {
            get { return mOriginal.Fy ?? 50; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(Fy, value))
                {
                    UpdateTemplate();
                    mTemplate.Fy = value;
                }
            }
        }

        /// <summary>
        /// Turning the override on seeds Cb with 1.0, the same value the Cb getter reports when
        /// unset. So the number does not change when the override is switched on.
        /// </summary>
        [DisplayName("Override Cb?")]
        [Category("Overrides")]
        [Description("Disables the automatic determination of Cb.  In situations where beams are split into \r\nmultiple elements, Cb may be conservatively determined in the software.  Checking this\r\nallows you to perform your own calculation.")]
        [BooleanText("Yes", "No")]
        public bool OverrideCb
        {
            get { return mOriginal.Cb.HasValue; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (OverrideCb != value)
                {
                    UpdateTemplate();
                    mTemplate.Cb = value ? (double?)1.0 : null;
                }
            }
        }

        /// <summary>
        /// Like Fy, entering any value other than the 1.0 fallback stores it and turns the override
        /// on. Visible hides this property for composite beams even when a value is stored.
        /// </summary>
        [DisplayName(" Cb")]
        [Category("Overrides")]
        [Units(ETUnit.UNITLESS_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("The Bending Coefficient (Cb), which depends on the moment gradient along the member.")]
        public double Cb
        {
            get { return mOriginal.Cb ?? 1.0; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(Cb, value))
                {
                    UpdateTemplate();
                    mTemplate.Cb = value;
                }
            }
        }

        /// <summary>
        /// Turning the override on seeds t_des with 0.01, matching the fallback the HSStdes getter
        /// reports; turning it off sets it to null.
        /// </summary>
        [DisplayName("Override HSS t_des?")]
        [Category("Overrides")]
        [Description("Allows for the HSS design wall thickness, t_des, to be overridden.\r\n" +
            "This setting is ignored for shapes that do not have a rectangular tube or pipe profile.")]
        [BooleanText("Yes", "No")]
        public bool OverrideHSStdes
        {
            get { return mOriginal.HSStdes.HasValue; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (OverrideHSStdes != value)
                {
                    UpdateTemplate();
                    mTemplate.HSStdes = value ? (double?)0.01 : null;
                }
            }
        }

        /// <summary>
        /// Entering a value other than the 0.01 fallback stores it and so turns the override on,
        /// without setting OverrideHSStdes first.
        /// </summary>
        [DisplayName(" HSS t_des")]
        [Category("Overrides")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        [Description("The HSS design wall thickness, t_des, to be used in calculations involving wall thickness.\r\n" +
                "Note, this does not affect overall section properties of the shape.")]
        public double HSStdes
        {
            get { return mOriginal.HSStdes ?? 0.01; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (!DoubleUtility.Equals(HSStdes, value))
                {
                    UpdateTemplate();
                    mTemplate.HSStdes = value;
                }
            }
        }

        /// <summary>
        /// Hidden for composite beams. When it is shown and true, Visible also shows the start and
        /// end warping boundaries.
        /// </summary>
        [DisplayName("Advanced Torsion")]
        [Category("Overrides")]
        [Description("Calculate warping stresses for torsion.")]
        [BooleanText("Yes", "No")]
        public bool AdvancedTorsionCheck
        {
            get { return mOriginal.TorsionParameters.PerformAdvancedTorsion; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (AdvancedTorsionCheck != value)
                {
                    UpdateTemplate();
                    // Replaces the whole TorsionParameters object with the result of
                    // WithAdvancedTorsionCheck on mOriginal's torsion parameters. So a boundary
                    // change still pending in mTemplate is not included.
                    mTemplate.TorsionParameters = mOriginal.TorsionParameters.WithAdvancedTorsionCheck(value);
                }
            }
        }

        [DisplayName(" Start Boundary")]
        [Category("Overrides")]
        [Description("Specify the type of warping restraint at the start of the member.")]
        public TorsionBC StartTorsionBC
        {
            // Like EndTorsionBC, reads from mOriginal.TorsionParameters; both ends use the shared
            // boundary-condition table in EnumConverter.
            get { return mOriginal.TorsionParameters.StartBC; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (StartTorsionBC != value)
                {
                    UpdateTemplate();
                    mTemplate.TorsionParameters = mOriginal.TorsionParameters.WithStartBC(value);
                }
            }
        }

        [DisplayName(" End Boundary")]
        [Category("Overrides")]
        [Description("Specify the type of warping restraint at the end of the member.")]
        public TorsionBC EndTorsionBC
        {
            get { return mOriginal.TorsionParameters.EndBC; }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (EndTorsionBC != value)
                {
                    UpdateTemplate();
                    mTemplate.TorsionParameters = mOriginal.TorsionParameters.WithEndBC(value);
                }
            }
        }

        /// <summary>
        /// These three flags each read and write one torsional-restraint flag for one
        /// Model.BraceLocation in mOriginal.Bracing. Visible hides their whole category for
        /// composite beams.
        /// </summary>
        [DisplayName("Lateral Top (+y)")]
        [Category("Torsional Bracing")]
        [Description("Do the braces at the specified locations provide torsional restraint?\r\n" +
            "This is used to determine the Torsional Unbraced Length")]
        [BooleanText("Torsion Restrained", "Torsion Unrestrained")]
        public bool TopBraceIsTorsion
        {
            get { return mOriginal.Bracing.IsTorsionalRestraint(Model.BraceLocation.TopLateral); }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (TopBraceIsTorsion != value)
                {
                    UpdateTemplate();
                    // Assigns the whole Bracing object returned by WithTorsionalRestraint, built
                    // from mOriginal.Bracing with only this location's flag passed in.
                    mTemplate.Bracing = mOriginal.Bracing.WithTorsionalRestraint(Model.BraceLocation.TopLateral, value);
                }
            }
        }

        [DisplayName("Lateral Bottom (-y)")]
        [Category("Torsional Bracing")]
        [Description("Do the braces at the specified locations provide torsional restraint?\r\n" +
            "This is used to determine the Torsional Unbraced Length")]
        [BooleanText("Torsion Restrained", "Torsion Unrestrained")]
        public bool BottomBraceIsTorsion
        {
            get { return mOriginal.Bracing.IsTorsionalRestraint(Model.BraceLocation.BottomLateral); }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (BottomBraceIsTorsion != value)
                {
                    UpdateTemplate();
                    mTemplate.Bracing = mOriginal.Bracing.WithTorsionalRestraint(Model.BraceLocation.BottomLateral, value);
                }
            }
        }

        [DisplayName("Strong (z)")]
        [Category("Torsional Bracing")]
        [Description("Do the braces at the specified locations provide torsional restraint?\r\n" +
            "This is used to determine the Torsional Unbraced Length")]
        [BooleanText("Torsion Restrained", "Torsion Unrestrained")]
        public bool StrongBraceIsTorsion
        {
            get { return mOriginal.Bracing.IsTorsionalRestraint(Model.BraceLocation.Strong); }
            set
            {
                // Trigger write of GUI to pick up new visibility.
                mTemplate = null;
                if (StrongBraceIsTorsion != value)
                {
                    UpdateTemplate();
                    mTemplate.Bracing = mOriginal.Bracing.WithTorsionalRestraint(Model.BraceLocation.Strong, value);
                }
            }
        }

        /// <summary>
        /// Picks the display-name table for a property by its name string. The strings must match
        /// the property names exactly; after a rename, the property would fall through to
        /// base.EnumConverter. Any name not listed here goes to the base.
        /// </summary>
        public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
        {
            if (propertyName == "CodeType")
                return mCodeTypeMap.Value;

            if (propertyName == "StartTorsionBC" || propertyName == "EndTorsionBC")
                return mBoundaryConditionMap.Value;

            if (propertyName == "ConstructionType")
                return mCompositeConstructionMap.Value;

            if (propertyName == "ConcreteWeight")
                return mConcreteWeightMap.Value;

            if (propertyName == "DeckType")
                return mDeckTypeMap.Value;

            if (propertyName == "SeismicCompact")
                return mSeismicCompactMap.Value;

            if (propertyName == "SeismicCompact2010")
                return mSeismicCompact2010Map.Value;

            return base.EnumConverter(propertyName);
        }

        /// <summary>
        /// Rewrites category names from the current composite state. The "Change This" category
        /// reported by the base becomes "Composite Beam" or "Steel". A "Bracing" category becomes
        /// "Bracing (Pre-composite)" on composite members. For example, CodeType on a composite
        /// member appears under "Composite Beam". Each rewritten name appears in mCategoryOrder.
        /// </summary>
        public override string Category(string propertyName)
        {
            string category = base.Category(propertyName);

            if (category == "Change This")
                return IsCompositeBeam ? "Composite Beam" : "Steel";

            if (category == "Bracing" && IsCompositeBeam)
                return category + " (Pre-composite)";

            return category;
        }

        /// <summary>
        /// Rules are checked top to bottom and the first match decides. The category rules come
        /// before the property rules, so a property in a category hidden here is hidden whatever
        /// its own rule says. Names that match no rule are left to base.Visible.
        /// </summary>
        public override bool Visible(string propertyName, string categoryName)
        {
            if (categoryName == "Torsional Bracing")
                return !IsCompositeBeam;

            // Contains covers both "Bracing" and "Bracing (Pre-composite)". For example, a
            // composite member with Shored construction hides both. With either Unshored option,
            // this rule does not apply and the bracing stays subject to later rules.
            if (categoryName.Contains("Bracing") && IsCompositeBeam && ConstructionType == CompositeConstructionType.Shored)
                return false;

            // Hidden for composite beams; other members always show it, without consulting the
            // base.
            if (propertyName == "StrongBraceType")
                return !IsCompositeBeam;

            if ((categoryName == "Concrete Slab" || categoryName == "Deck and Anchors") && !IsCompositeBeam)
                return false;

            // Weak-axis deflection settings are hidden for composite beams; otherwise the base
            // rule decides.
            if (propertyName == "WeakDeflectionType" || propertyName == "LiveDeflectionLimitWeak" || propertyName == "WindOrSnowDeflectionLimitWeak" ||
                propertyName == "DeadPlusLiveDeflectionLimitWeak" || propertyName == "OtherDeflectionLimitWeak")
                return !IsCompositeBeam && base.Visible(propertyName, categoryName);

            // Each override value is shown only while its nullable field has a value. The fallback
            // numbers in the Fy, Cb and HSStdes getters are therefore never shown in the grid.
            if (propertyName == "Fy")
                return mOriginal.Fy.HasValue;

            if (propertyName == "Cb")
                return !IsCompositeBeam && mOriginal.Cb.HasValue;

            if (propertyName == "HSStdes")
                return mOriginal.HSStdes.HasValue;

            if (propertyName == "AdvancedTorsionCheck")
                return !IsCompositeBeam;

            if ((propertyName == "StartTorsionBC" || propertyName == "EndTorsionBC"))
                return !IsCompositeBeam && AdvancedTorsionCheck;

            // Code-dependent rules use the SteelCodes checks on mOriginal.CodeType, so they follow
            // the stored code, not a code still pending in mTemplate.
            if (propertyName == "SeismicCompact")
                return SteelCodes.IsAISC2005(mOriginal.CodeType);

            if (propertyName == "SeismicCompact2010")
                return SteelCodes.IsAISC2010(mOriginal.CodeType) || SteelCodes.IsAISC2016(mOriginal.CodeType) || SteelCodes.IsAISC2022(mOriginal.CodeType);

            // For example, a 2022 code with SeismicDuctileType None hides MaterialRy, a 2022 code
            // with any other ductility type shows it, and a 2016 code shows it whatever the
            // ductility type.
            if (propertyName == "MaterialRy")
                return SteelCodes.IsAISC2016(mOriginal.CodeType) || (SteelCodes.IsAISC2022(mOriginal.CodeType) && (mOriginal.SeismicDuctileType != SeismicDuctility2010.None));

            if (propertyName == "CheckConstrainedFTB")
                return SteelCodes.IsAISC2016(mOriginal.CodeType) || SteelCodes.IsAISC2022(mOriginal.CodeType);

            // Needs both a composite member and the spandrel flag; for example, a composite
            // non-spandrel beam hides the overhang.
            if (propertyName == "SpandrelOverhang")
                return IsCompositeBeam && CompositeParams.IsSpandrel;

            // The database button and all four deck dimensions share one rule: shown only for a
            // composite member whose deck type is not None.
            if ((propertyName == "DatabaseDeckProfile" || propertyName == "DeckRibHeight" || propertyName == "DeckRibWidth" ||
                propertyName == "DeckRibSpacing" || propertyName == "DeckWeight"))
                return IsCompositeBeam && CompositeParams.DeckType != MetalDeck.None;

            // The anchor button and both stud text lines are shown for every composite member,
            // regardless of deck type.
            if (propertyName == "StudParameters" || propertyName == "StudText" || propertyName == "StudSpacingText")
                return IsCompositeBeam;

            return base.Visible(propertyName, categoryName);
        }

        /// <summary>
        /// Sets each category's initial expanded state. The main group, bracing groups other than
        /// the torsional one, both deflection groups and Size Constraints start open. Axial and
        /// Overrides start closed. Every other name, including "Composite Beam", "Concrete Slab"
        /// and "Deck and Anchors", is left to the base.
        /// </summary>
        public override bool CategoryStartsExpanded(string categoryName)
        {
            if (categoryName == "Steel")
                return true;

            // Because of Contains, "Bracing (Pre-composite)" also starts open, while "Torsional
            // Bracing" starts closed.
            if (categoryName.Contains("Bracing"))
                return !categoryName.Contains("Torsional");

            if (categoryName == "Deflections - Strong (dy)")
                return true;

            if (categoryName == "Deflections - Weak (dz)")
                return true;

            if (categoryName == "Axial")
                return false;

            if (categoryName == "Size Constraints")
                return true;

            if (categoryName == "Overrides")
                return false;

            return base.CategoryStartsExpanded(categoryName);
        }

        /// <summary>
        /// Fixed category display order. Both "Steel" and "Composite Beam" are listed, and both
        /// bracing names, because Category produces only one of each pair for a given member, so
        /// the list covers either state.
        /// </summary>
        private static readonly ImmutableList<string> mCategoryOrder = ImmutableList<string>.Empty
            .Add("Steel")
            .Add("Composite Beam")
            .Add("Bracing")
            .Add("Bracing (Pre-composite)")
            .Add("Torsional Bracing")
            .Add("Deflections - Strong (dy)")
            .Add("Deflections - Weak (dz)")
            .Add("Concrete Slab")
            .Add("Deck and Anchors")
            .Add("Axial")
            .Add("Size Constraints")
            .Add("Overrides");

        /// <summary>
        /// Returns the one static list to every caller; an ImmutableList cannot be changed through
        /// this reference, so no caller can alter the order for other instances.
        /// </summary>
        public override ImmutableList<string> GetOrderedCategories()
        {
            return mCategoryOrder;
        }
    }
}
