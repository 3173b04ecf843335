/*
 * A WPF dialog that edits a column's reinforcement through a property inspector and shows a
 * preview picture of the chosen bar pattern. The constructor wraps the incoming reinforcement in a
 * UIReinforcement, which holds either a rectangular or a round editor object. The PrivateInspector
 * displays that wrapper and calls SetImagePath after each change, so the picture follows the
 * pattern. Each editor property setter replaces its Reinf with the object returned by the matching
 * With... call. OK reads Result, checks its Error, and closes the dialog only when Error is null.
 */
using IXRARIX.Core;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.Design.Database;
using IXRARIX.Design.Members;
using IXRARIX.Design.Members.Concrete;
using IXRARIX.Design.Members.Concrete.Column;
using IXRARIX.Design.Members.Concrete.Slab;
using IXRARIX.UI.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using IXRARIX.UI.Utility.Conversion;

namespace IXRARIX.UI.Dialogs {
    /// <summary>
    /// Interaction logic for ConcreteColumnReinf.xaml
    /// </summary>
    public partial class ConcreteColumnReinf : Window, INotifyPropertyChanged {

        /// <summary>
        /// Inspector over exactly one UIReinforcement, with a fixed category order so the pattern
        /// selector is listed above the bar settings.
        /// </summary>
        class PrivateInspector : UI.Inspector.NotifyInspector {

            /// <summary>
            /// Kept as the concrete type so the dialog can reach UIReinf again for Result and
            /// SetImagePath.
            /// </summary>
            private readonly UIReinforcement mReinf;

            public UIReinforcement UIReinf => mReinf;

            public PrivateInspector(UIReinforcement obj, Action onChange) : base(obj, onChange) {
                mReinf = obj;
            }

            protected override IEnumerable<UIObject> Objects => MoreLinq.SequenceOne(UIReinf);

            /// <summary>
            /// Ignores the category names it is given and always returns the same three names in
            /// order; a category added to the editors but missing here is not in the returned list.
            /// </summary>
            protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames) {
                return mCategoryOrder.ToList();
            }

            /// <summary>
            /// Static and immutable, so every inspector instance shares the same order list.
            /// </summary>
            static readonly IEnumerable<string> mCategoryOrder = 
                System.Collections.Immutable.ImmutableList<string>.Empty
                .Add("Reinforcement Pattern")
                .Add("Longitudinal Reinforcement")
                .Add("Confining Reinforcement");
        }

        /// <summary>
        /// DataContext is set to the window itself so bindings such as ImageSource resolve against
        /// this class.
        /// </summary>
        public ConcreteColumnReinf(Window owner, IColumnReinforcement reinforcement, bool useMetricBars) {
            DataContext = this;
            Owner = owner;
            InitializeComponent();

            // SetImagePath is passed as the change callback, so any edit in the inspector,
            // including a pattern switch, refreshes the preview picture.
            mInspector.Inspector = new PrivateInspector(new UIReinforcement(reinforcement, useMetricBars),
                SetImagePath);
            mInspector.NameWidth = 175;
            // Called once here so the picture matches the starting pattern before the user edits
            // anything.
            SetImagePath();
        }

        /// <summary>
        /// Rebuilt from the current editor on every access, so it reflects the latest edits; after
        /// a pattern switch it starts from that pattern's defaults.
        /// </summary>
        public IColumnReinforcement Result => ((PrivateInspector)mInspector.Inspector).UIReinf.GetReinf();

        /// <summary>
        /// Evaluates Result afresh each time; a null string means the reinforcement has no error.
        /// </summary>
        string Error => Result.Error();

        /// <summary>
        /// When there is an error the message is shown and the method returns without setting
        /// DialogResult, so the dialog stays open for correction; setting DialogResult to true
        /// closes it.
        /// </summary>
        public void OnOK(object sender, RoutedEventArgs e) {
            if(Error != null) {
                MessageBox.Show(Error, Core.Licensing.Product.Information.Name, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            DialogResult = true;
        }

        public void OnCancel(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        string mImageSource;

        /// <summary>
        /// The setter raises no change notification itself; SetImagePath raises it after assigning.
        /// </summary>
        public string ImageSource { get => mImageSource; set => mImageSource = value; }


        /// <summary>
        /// Picks the preview resource from the current pattern; the default branch throws so a
        /// newly added Pattern member fails loudly instead of showing a stale picture.
        /// </summary>
        void SetImagePath() {
            switch (((PrivateInspector)mInspector.Inspector).UIReinf.RebarPattern) {
                
                case UIReinforcement.Pattern.Rectangular:
                    ImageSource = "pack://application:,,,/ShapeBuilder;component/Resources/ConcreteColumns/RectanglePattern.png";
                    break;
                case UIReinforcement.Pattern.Round:
                    ImageSource = "pack://application:,,,/ShapeBuilder;component/Resources/ConcreteColumns/RoundPattern.png";
                    break;
                default:
                    throw new IXRARIXException("Added a new UIReinforcement.Pattern");
            }
            // Needed because the ImageSource setter does not notify; without it the bound image
            // would not update after a pattern switch.
            OnPropertyChanged("ImageSource"); // to Automatically update binding
        }
        /// <summary>
        /// Holds the selected pattern and the matching editor object; switching the pattern swaps
        /// the editor for a new one.
        /// </summary>
        class UIReinforcement : UIObject {

#pragma warning disable 0659
            /// <summary>
            /// Non-generic base so UIReinforcement can store either editor in a single property and
            /// read the result without knowing its type.
            /// </summary>
            public abstract class UIBaseReinf : UIObject {

                [Browsable(false)]
                public bool UseMetricBars { get; protected set; }

                public abstract IColumnReinforcement GetReinforcement();

            }
            /// <summary>
            /// Shared properties for both patterns; T fixes the concrete reinforcement type each
            /// editor keeps.
            /// </summary>
            public abstract class UIBaseReinf<T> : UIBaseReinf
                where T: IColumnReinforcement {

                public UIBaseReinf(T reinforcement, bool useMetricBars) {
                    UseMetricBars = useMetricBars;
                    Reinf = reinforcement;
                }
                public override IColumnReinforcement GetReinforcement() => Reinf;

                [Browsable(false)]
                public T Reinf { get; protected set; }

                [Category("Longitudinal Reinforcement")]
                [Description("Size of longitudinal reinforcement.")]
                [DisplayName("Size")]
                public RebarSize ColumnRebarSize {
                    get => Reinf.BarSize;
                    // The cast assumes WithBarSize returns a T; if it returns another type an
                    // InvalidCastException is thrown.
                    set => Reinf = (T)Reinf.WithBarSize(value);
                }

                [Units(Core.Units.ETUnit.STRESS_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
                [DisplayName("Main Fy")]
                [Category("Longitudinal Reinforcement")]
                [Description("The yield strength of the main longitudinal reinforcement.")]
                public double FyMain {
                    get => Reinf.MainFy;
                    set => Reinf = (T)Reinf.WithMainFy(value);
                }

                [Category("Confining Reinforcement")]
                [Description("The size of the column confinement reinforcement.")]
                [DisplayName("Size")]
                public RebarSize ConfinementSize {
                    get => Reinf.ConfinementSize;
                    set => Reinf = (T)Reinf.WithConfinementSize(value);
                }

                [Category("Confining Reinforcement")]
                [Description("The yield strength of the confining reinforcement.")]
                [DisplayName("Fy")]
                [Units(Core.Units.ETUnit.STRESS_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
                public double FyConfinement {
                    get => Reinf.ConfinementFy;
                    set => Reinf = (T)Reinf.WithConfinementFy(value);
                }

                /// <summary>
                /// Any property whose lower-cased name contains "size" gets the bar-size map,
                /// chosen by UseMetricBars; for example ColumnRebarSize and ConfinementSize both
                /// match and show metric or imperial labels.
                /// </summary>
                public override IReadOnlyDictionary<string, System.Enum> EnumConverter(string propertyName) {
                    if (propertyName.ToLower().Contains("size")) return UseMetricBars ? Rebar.MetricSizeMap : Rebar.ImperialSizeMap;
                    return base.EnumConverter(propertyName);
                }
            }
#pragma warning restore 0659
            public enum Pattern {
                Rectangular,
                Round
            }

            /// <summary>
            /// Stored separately from BaseReinforcement so the getter can report the pattern
            /// without inspecting the editor's type.
            /// </summary>
            Pattern mPattern;

            /// <summary>
            /// Editor for rectangular layouts, with counts set per face.
            /// </summary>
            class UIRectanglePattern : UIBaseReinf<RectangularPattern> {
                public UIRectanglePattern(RectangularPattern reinforcement, bool useMetricBars) : base(reinforcement, useMetricBars) {
                }

                /// <summary>
                /// Read-only here; the total is computed by RectangularPattern from the corner and
                /// intermediate counts.
                /// </summary>
                [Category("Longitudinal Reinforcement")]
                [Description("Total number of longitudinal bars in the cross-section.")]
                [DisplayName("Total Bar Count")]
                public int TotalBarCount => Reinf.TotalBarCount;

                [IntValueRange(0, false)]
                [Category("Longitudinal Reinforcement")]
                [Description("Number of intermediate bars on each local-z column face \n"
                        + "(i.e. number of bars per face, excluding the corners).")]
                [DisplayName("Intermediate Count, z face")]
                public int ZIntermediateCount {
                    get => Reinf.ZIntermediateCount;
                    set => Reinf = Reinf.WithZCount(value);
                }

                [IntValueRange(0, false)]
                [Category("Longitudinal Reinforcement")]
                [Description("Number of intermediate bars on each local-y column face \n"
                        + "(i.e. number of bars per face, excluding the corners).")]
                [DisplayName("Intermediate Count, y face")]
                public int YIntermediateCount {
                    get => Reinf.YIntermediateCount;
                    set => Reinf = Reinf.WithYCount(value);
                }

                [Category("Confining Reinforcement")]
                [Description("The spacing (or pitch for spirals) of the column confinement reinforcement.")]
                [DisplayName("Spacing")]
                [Units(Core.Units.ETUnit.LENGTH_SMALL_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
                public double ColumnTieSpacing {
                    get => Reinf.ConfinementSpacing;
                    // Uses as rather than a cast, so a result that is not a RectangularPattern
                    // leaves Reinf null instead of throwing.
                    set => Reinf = Reinf.WithConfinementSpacing(value) as RectangularPattern;
                }
            }
            /// <summary>
            /// Editor for round layouts, where only the total bar count and the spiral option
            /// differ.
            /// </summary>
            class UIRoundPattern : UIBaseReinf<RoundPattern> {
                public UIRoundPattern(RoundPattern reinforcement, bool useMetricBars) : base(reinforcement, useMetricBars) {
                }

                [Category("Longitudinal Reinforcement")]
                [Description("Total number of longitudinal bars in the cross-section.")]
                [DisplayName("Total Bar Count")]
                [IntValueRange(6, false)]
                public int TotalBarCount {
                    get => Reinf.TotalBarCount;
                    set => Reinf = Reinf.WithCount(value);
                }

                [Category("Confining Reinforcement")]
                [Description("The spacing (or pitch for spirals) of the column confinement reinforcement.")]
                [DisplayName("Spacing")]
                [Units(Core.Units.ETUnit.LENGTH_SMALL_UNIT, Core.Units.ETUnitRange.POSITIVE_VALUE)]
                public double ColumnTieSpacing {
                    get => Reinf.ConfinementSpacing;
                    set => Reinf = Reinf.WithConfinementSpacing(value) as RoundPattern;
                }

                [Category("Confining Reinforcement")]
                [Description("Is the column confinement reinforcement spiral ties?")]
                [DisplayName("Is Confinement Spiral")]
                [BooleanText("Yes", "No")]
                public bool IsSpiral {
                    get => Reinf.IsConfinementSpiral;
                    set => Reinf = (RoundPattern)Reinf.WithSpiralConfinement(value);
                }

                /// <summary>
                /// Relabels the spacing row as "Pitch" while IsSpiral is true; otherwise, for
                /// example with ties, the base label "Spacing" is kept.
                /// </summary>
                public override string DisplayName(string propertyName) {
                    if (propertyName == "ColumnTieSpacing" && IsSpiral) return "Pitch";
                    return base.DisplayName(propertyName);
                }
            }

            /// <summary>
            /// Any reinforcement that is not a rectangle pattern is treated as round; if it is not
            /// actually a RoundPattern, the as cast passes null into the editor.
            /// </summary>
            public UIReinforcement(IColumnReinforcement reinforcement, bool useMetricBars) {
                mPattern = reinforcement.IsRectanglePattern() ? Pattern.Rectangular : Pattern.Round;
                BaseReinforcement = reinforcement.IsRectanglePattern() 
                    ? new UIRectanglePattern(reinforcement as RectangularPattern, useMetricBars)
                    : (UIBaseReinf)new UIRoundPattern(reinforcement as RoundPattern, useMetricBars);
            }

            public UIBaseReinf BaseReinforcement { get; set; }

            internal IColumnReinforcement GetReinf() => BaseReinforcement.GetReinforcement();

            [DisplayName("Reinforcement Pattern")]
            [Description("The longitudinal rebar pattern used for the column.")]
            [Category("Reinforcement Pattern")]
            public Pattern RebarPattern {
                get => mPattern;
                // Assigning the same pattern is ignored, so re-selecting it keeps the current
                // edits.
                set {
                    if(RebarPattern != value) {
                        mPattern = value;

                        // A switch discards all current values and starts from a fixed default of
                        // the new pattern; only the metric bar setting is carried over from the
                        // old editor.
                        BaseReinforcement = value == Pattern.Rectangular
                            ? (UIBaseReinf)new UIRectanglePattern(RectangularPattern.FourNumberSixes, BaseReinforcement.UseMetricBars)
                            : new UIRoundPattern(RoundPattern.SixNumberFours, BaseReinforcement.UseMetricBars);
                        // The editor object has changed type, so the inspector must rebuild its
                        // categories and property rows.
                        InvalidateCategories();
                    }
                }
            }

            /// <summary>
            /// Supplies the display names for the pattern drop-down; other properties fall back to
            /// the base converter.
            /// </summary>
            public override IReadOnlyDictionary<string, System.Enum> EnumConverter(string propertyName) {
                if (propertyName == nameof(RebarPattern)) return mRebarPatternDictionary;
                return base.EnumConverter(propertyName);
            }
            static readonly Dictionary<string, System.Enum> mRebarPatternDictionary = new Dictionary<string, System.Enum> {
                { "Rectangular", Pattern.Rectangular },
                { "Round", Pattern.Round }
            };
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for this window so WPF bindings on it, such as the preview image,
        /// refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
