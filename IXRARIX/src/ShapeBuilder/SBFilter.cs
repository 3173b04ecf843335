/*
 * Holds the shape builder's view settings in one shared instance reached through Filter: show/hide
 * switches, result display, window options, and the arrow, snap and rotate amounts shown in a
 * property grid. Each setter stores only a changed value and then calls OnFilterPropertyChanged.
 * That method raises PropertyChanged and passes a Window change to the delegate given by
 * SetChangeDelegate. Visible hides properties by category, by the active graphic tab, and by
 * whether the project has the matching section results. Write and Read carry the switches through
 * a binary stream between matching version tags. The three operation amounts live in
 * Controller.Preferences rather than in fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.CompilerServices;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data;
using static IXRARIX.ShapeBuilder.Management.SB;
using IXRARIX.UI.Dialogs;
using IXRARIX.UI.Filters;
using IXRARIX.UI.Graphics;

namespace IXRARIX.ShapeBuilder
{
    public class SBFilter : UIObject, IBaseFilter
    {
        #region Constructors
        /// <summary>
        /// Maps the display labels offered for DrawingQuality to their GraphicQuality values.
        /// EnumConverter returns this map only for that property.
        /// </summary>
        private static readonly Dictionary<string, Enum> mDrawingQualityConverter = new Dictionary<string, Enum>() { { "Picture View", GraphicQuality.PICTURE_VIEW },
                { "Line Mode", GraphicQuality.LINE_VIEW } };

        private SBFilter()
        {
            // A no-op broadcaster lets property changes work before SetChangeDelegate is called.
            mBroadCaster = x => { };

            // Reset fills the fields directly, so building the instance raises no change
            // notifications.
            Reset();
        }
        #endregion

        #region Properties
        [Browsable(false)]
        public static SBFilter Filter
        {
            get
            {
                // Created on first access. The constructor reads Controller.Preferences, so the
                // controller must be ready by then.
                if (mInstance == null)
                {
                    mInstance = new SBFilter();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Vertices, axes, centroid, plastic neutral axis and shear center follow
        /// Controller.Preferences, and the other settings take fixed values. Fields are set without
        /// notifications, so listeners are not told of a reset.
        /// </summary>
        public void Reset()
        {
            mShowWireFrame = false;
            mShowVertices = Controller.Preferences.ShowVertices;
            mShowDimensions = true;
            mShowAnnotations = true;
            mShowAxes = Controller.Preferences.ShowAxes;
            mShowCentroid = Controller.Preferences.ShowCentroid;
            mShowPNA = Controller.Preferences.ShowPNA;
            mShowShearCenter = Controller.Preferences.ShowShearCenter;
            mShowShearFlow = true;
            mResultType = ResultDisplay.FlatModel;
            mBlendResults = false;
            mDrawMode = DrawMode.DrawNothing;
            mFlyByTips = false;
            mViewCube = true;
        }

        [Browsable(false)]
        public ActiveTab ActiveTab
        {
            get
            {
                // Any graphic mode other than the three listed is treated as the sketch view.
                switch (BaseGraphics.ActiveViewType)
                {
                    case GraphicMode.Model:
                        return ActiveTab.SketchView;
                    case GraphicMode.Results:
                        return ActiveTab.ResultView;
                    case GraphicMode.ReportView:
                        return ActiveTab.ReportView;
                    default:
                        return ActiveTab.SketchView;
                }
            }
        }

        #region Show/Hide
        [Description("View shape corners, which work as drag/snap handles for positioning shapes, but can clutter the view.")]
        [Category("Show / Hide")]
        [DisplayName("Vertices")]
        [BooleanText("On", "Off")]
        public bool ShowVertices
        {
            get { return mShowVertices; }
            set
            {
                // Every setter in this class follows this pattern: an equal value is ignored, so
                // it causes neither a PropertyChanged event nor a Window broadcast.
                if (mShowVertices != value)
                {
                    mShowVertices = value;
                    OnFilterPropertyChanged("ShowVertices");
                }
            }
        }

        [BooleanText("On", "Off")]
        [Description("Outline shape edges with lines?")]
        [DisplayName("Wire Frame")]
        [Category("Show / Hide")]
        public bool ShowWireFrame
        {
            get { return mShowWireFrame; }
            set
            {
                if (mShowWireFrame != value)
                {
                    mShowWireFrame = value;
                    OnFilterPropertyChanged("ShowWireFrame");
                }
            }
        }

        [BooleanText("On", "Off")]
        [Category("Show / Hide")]
        [DisplayName("Dimensions")]
        [Description("Show or hide any dimensions you create using the annotation tab in the menu.")]
        public bool ShowDimensions
        {
            get { return mShowDimensions; }
            set
            {
                if (mShowDimensions != value)
                {
                    mShowDimensions = value;
                    OnFilterPropertyChanged("ShowDimensions");
                }
            }
        }

        [DisplayName("Annotations")]
        [Description("Show or hide any text-labels you create to explain or document your shape.")]
        [Category("Show / Hide")]
        [BooleanText("On", "Off")]
        public bool ShowAnnotations
        {
            get { return mShowAnnotations; }
            set
            {
                if (mShowAnnotations != value)
                {
                    mShowAnnotations = value;
                    OnFilterPropertyChanged("ShowAnnotations");
                }
            }
        }

        [BooleanText("On", "Off")]
        [DisplayName("Axes")]
        [Description("Display the global coordinate axes, irrelevant for properties calculations, but useful for absolute positioning.")]
        [Category("Show / Hide")]
        public bool ShowAxes
        {
            get { return mShowAxes; }
            set
            {
                if (mShowAxes != value)
                {
                    mShowAxes = value;
                    OnFilterPropertyChanged("ShowAxes");
                }
            }
        }

        [DisplayName("Centroid")]
        [Category("Show / Hide")]
        [BooleanText("On", "Off")]
        [Description("Show or hide the center of gravity.")]
        public bool ShowCentroid
        {
            get { return mShowCentroid; }
            set
            {
                if (mShowCentroid != value)
                {
                    mShowCentroid = value;
                    OnFilterPropertyChanged("ShowCentroid");
                }
            }
        }

        [BooleanText("On", "Off")]
        [DisplayName("Plastic NA")]
        [Description("Show or hide the point through which both plastic neutral axes pass, not available in composite shapes.")]
        [Category("Show / Hide")]
        public bool ShowPNA
        {
            get { return mShowPNA; }
            set
            {
                if (mShowPNA != value)
                {
                    mShowPNA = value;
                    OnFilterPropertyChanged("ShowPNA");
                }
            }
        }

        [BooleanText("On", "Off")]
        [DisplayName("Shear Center")]
        [Category("Show / Hide")]
        [Description("Show or hide the shear center, which is only available with advanced-analysis.")]
        public bool ShowShearCenter
        {
            get { return mShowShearCenter; }
            set
            {
                if (mShowShearCenter != value)
                {
                    mShowShearCenter = value;
                    OnFilterPropertyChanged("ShowShearCenter");
                }
            }
        }

        [BooleanText("On", "Off")]
        [Description("Show or hide custom shear flow lines.")]
        [DisplayName("Shear Flow Lines")]
        [Category("Show / Hide")]
        public bool ShowShearFlowLines
        {
            get { return mShowShearFlow; }
            set
            {
                if (mShowShearFlow != value)
                {
                    mShowShearFlow = value;
                    OnFilterPropertyChanged("ShowShearFlowLines");
                }
            }
        }
        #endregion

        #region Results

        [BooleanText("Yes", "No")]
        [Category("Results")]
        [Description("Smooths the graphic display of stress results by averaging nodal values.")]
        [DisplayName("Blend Results")]
        public bool BlendResults
        {
            get { return mBlendResults; }
            set
            {
                if (mBlendResults != value)
                {
                    mBlendResults = value;
                    OnFilterPropertyChanged("BlendResults");
                }
            }
        }

        /// <summary>
        /// Hidden from the grid, but a change still notifies and broadcasts like the visible
        /// settings.
        /// </summary>
        [Browsable(false)]
        public ResultDisplay ResultType
        {
            get => mResultType;
            set
            {
                if (mResultType != value)
                {
                    mResultType = value;
                    OnFilterPropertyChanged("ResultType");
                }
            }
        }

        /// <summary>
        /// Fixed at default colors, with no setter and no backing field.
        /// </summary>
        [Browsable(false)]
        public ColorMode ColorMode => ColorMode.Default_Colors;
        #endregion

        #region Operations
        [Category("Operations")]
        [Description("Distance to move shapes with Arrow keys. Use Shift+Arrow to move 4x the distance. Change default in preferences.")]
        [DisplayName("Arrow Move")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.POSITIVE_VALUE)]
        public double ArrowMoveShape
        {
            // The value lives in Controller.Preferences, so Write and Read do not carry it.
            get => Controller.Preferences.MoveDistance;
            set
            {
                // Compared with DoubleUtility.Equals against the stored preference; an equal value
                // causes no write and no broadcast.
                if (!DoubleUtility.Equals(value, Controller.Preferences.MoveDistance))
                {
                    Controller.Preferences.MoveDistance = value;
                    OnFilterPropertyChanged("ArrowMoveShape");
                }
            }
        }

        [Category("Operations")]
        [Description("When dragging a shape by a vertex, it will 'snap' to another vertex within this distance.")]
        [DisplayName("Shape Snap")]
        [Units(ETUnit.LENGTH_SMALL_UNIT, ETUnitRange.SPECIFIED_RANGE, 0.01, 1.0)]
        public double SnapShape
        {
            // Like ArrowMoveShape, stored in and read from Controller.Preferences.
            get { return Controller.Preferences.SnapWithin; }
            set
            {
                if (!DoubleUtility.Equals(value, Controller.Preferences.SnapWithin))
                {
                    Controller.Preferences.SnapWithin = value;
                    OnFilterPropertyChanged("SnapShape");
                }
            }
        }

        [Category("Operations")]
        [Description("Angle to rotate a selected shape when toolbar command is chosen.")]
        [DisplayName("Rotate Amount")]
        [Units(ETUnit.ANGLE_UNIT, ETUnitRange.NOT_ZERO_VALUE)]
        public double RotateAmount
        {
            // Also stored in Controller.Preferences, so it is kept outside the binary stream.
            get { return Controller.Preferences.RotateAmount; }
            set
            {
                if (!DoubleUtility.Equals(value, Controller.Preferences.RotateAmount))
                {
                    Controller.Preferences.RotateAmount = value;
                    OnFilterPropertyChanged("RotateAmount");
                }
            }
        }
        #endregion

        #region Window Options
        /// <summary>
        /// Has no setter, so it always reports PICTURE_VIEW whatever labels the converter offers.
        /// </summary>
        [Browsable(false)]
        public GraphicQuality DrawingQuality => GraphicQuality.PICTURE_VIEW;

        /// <summary>
        /// Always false, with no setter.
        /// </summary>
        [Browsable(false)]
        public bool HighLightViewMode => false;

        [Description("Toggles the display of popup 'tooltip' information, when you hover over graphic objects.")]
        [DisplayName("Fly-by Information")]
        [BooleanText("On", "Off")]
        [Category("Window Options")]
        public bool FlyByTips
        {
            get => mFlyByTips;
            set
            {
                if (mFlyByTips != value)
                {
                    mFlyByTips = value;
                    OnFilterPropertyChanged("FlyByTips");
                }
            }
        }

        [DisplayName("View Cube")]
        [Description("Toggle whether or not the view cube is shown.  The view cube allows quick\r\n orientation of the model but it might get in your way sometimes.")]
        [Category("Window Options")]
        [BooleanText("On", "Off")]
        public bool ViewCube
        {
            get => mViewCube;
            set
            {
                if (mViewCube != value)
                {
                    mViewCube = value;
                    OnFilterPropertyChanged("ViewCube");
                }
            }
        }
        #endregion

        #region Non-Filter Options
        /// <summary>
        /// Reset sets this to DrawNothing. Write does not save it, so Read leaves it unchanged.
        /// </summary>
        [Browsable(false)]
        public DrawMode DrawMode
        {
            get => mDrawMode;
            set
            {
                if (mDrawMode != value)
                {
                    mDrawMode = value;
                    OnFilterPropertyChanged("DrawMode");
                }
            }
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// The category decides first: "Drawing" and "Operations" show only on the sketch tab, and
        /// "Results" only on the result tab. Other categories fall through to the property name.
        /// For example, ShowVertices in "Show / Hide" reaches the inner switch and shows only in
        /// sketch view. Any property not listed shows.
        /// </summary>
        public override bool Visible(string propertyName, string categoryName)
        {
            switch (categoryName)
            {
                case "Drawing":
                case "Operations":
                    return ActiveTab == ActiveTab.SketchView;
                case "Results":
                    return ActiveTab == ActiveTab.ResultView;
                default:
                    switch (propertyName)
                    {
                        case "DisplayMode":
                        case "ShowDimensions":
                        case "ShowVertices":
                            return ActiveTab == ActiveTab.SketchView;
                        case "ShowCentroid":
                            // Each chain checks for null first, so missing results or targets hide
                            // the switch instead of throwing.
                            return ((Controller.Project.SimpleSectionProperties != null) && (Controller.Project.CentroidTarget != null) && Controller.Project.CentroidTarget.HasValidCurrentLocation);
                        case "ShowPNA":
                            return ((Controller.Project.SimpleSectionProperties != null) && (Controller.Project.PNATarget != null) && Controller.Project.PNATarget.HasValidCurrentLocation);
                        case "ShowShearCenter":
                            return ((Controller.Project.AdvSectionProperties != null) && (Controller.Project.ShearCenterTarget != null) && Controller.Project.ShearCenterTarget.HasValidCurrentLocation);
                        default:
                            return true;
                    }
            }
        }

        public override IReadOnlyDictionary<string, Enum> EnumConverter(string propertyName)
        {
            if (propertyName == "DrawingQuality")
            {
                return mDrawingQualityConverter;
            }
            return base.EnumConverter(propertyName);
        }

        /// <summary>
        /// Every data object passes this filter; being virtual, a derived filter can narrow it.
        /// </summary>
        public virtual bool Visible(IBaseData dataObj)
        {
            return true;
        }
        #endregion

        public void SetChangeDelegate(Action<Change> broadCastChange)
        {
            // The delegate must not be null. It replaces the current broadcaster, including the
            // initial no-op.
            Debugging.AssertObject(broadCastChange, "change delegate sent to WindowFilter");
            mBroadCaster = broadCastChange;
        }

        public void OnFilterPropertyChanged(string propertyName)
        {
            // PropertyChanged is raised first, then exactly one Window change is broadcast per
            // call, including the calls made from Read.
            OnPropertyChanged(propertyName);
            mBroadCaster(new Change(ChangeType.Window));
        }

        /// <summary>
        /// Writes a version tag, the boolean switches, the result type as an int, view cube, wire
        /// frame, and the same tag again. Read must consume fields in exactly this order. Draw mode
        /// and the preference-backed amounts are not written.
        /// </summary>
        public void Write(BinaryWriter stream)
        {
            stream.Write(20190214);
            stream.Write(mShowVertices);
            stream.Write(mShowDimensions);
            stream.Write(mShowAnnotations);
            stream.Write(mShowAxes);
            stream.Write(mShowCentroid);
            stream.Write(mShowPNA);
            stream.Write(mShowShearCenter);
            stream.Write(mShowShearFlow);
            stream.Write(mBlendResults);
            stream.Write(mFlyByTips);
            stream.Write((int)mResultType);
            stream.Write(mViewCube);
            stream.Write(mShowWireFrame);
            stream.Write(20190214);
        }

        public void Read(BinaryReader stream)
        {
            // CheckVersion yields the version found in the stream. Fields added later are read
            // only when that version is new enough, so older streams still load.
            int version = ReadFile.CheckVersion(stream, "SBFilter", 20190214);

            mShowVertices = stream.ReadBoolean();
            mShowDimensions = stream.ReadBoolean();
            mShowAnnotations = stream.ReadBoolean();
            mShowAxes = stream.ReadBoolean();
            mShowCentroid = stream.ReadBoolean();
            mShowPNA = stream.ReadBoolean();
            mShowShearCenter = stream.ReadBoolean();
            // For an older version the && short-circuits: no byte is read, and ShowShearFlowLines
            // becomes false.
            mShowShearFlow = version >= 20181115 && stream.ReadBoolean();
            mBlendResults = stream.ReadBoolean();
            mFlyByTips = stream.ReadBoolean();
            mResultType = (ResultDisplay)stream.ReadInt32();
            // Older streams lack this byte, so the view cube defaults to on without reading.
            mViewCube = version < 20190204 || stream.ReadBoolean();
            // Only streams at the current version carry the wire frame flag; older ones leave it
            // off.
            mShowWireFrame = version >= 20190214 && stream.ReadBoolean();

            // Checks the closing tag against the version read at the start, catching a stream read
            // out of step.
            ReadFile.DoubleCheckVersion(stream, version);

            // Only these two properties get PropertyChanged after loading, although each call also
            // broadcasts a Window change.
            OnFilterPropertyChanged("ShowVertices");
            OnFilterPropertyChanged("ShowDimensions");
        }

        /// <summary>
        /// Receives a Window change after every property change. It starts as a no-op and can only
        /// be replaced through SetChangeDelegate.
        /// </summary>
        private Action<Change> mBroadCaster;

        private bool mShowWireFrame;

        private bool mShowVertices;
        private bool mShowDimensions;
        private bool mShowAnnotations;
        private bool mShowAxes;

        private bool mShowCentroid;
        private bool mShowPNA;
        private bool mShowShearCenter;
        private bool mShowShearFlow;

        private ResultDisplay mResultType;
        private bool mBlendResults;
        private DrawMode mDrawMode;

        private bool mFlyByTips;
        private bool mViewCube;
        /// <summary>
        /// The single shared instance, created lazily by Filter.
        /// </summary>
        private static SBFilter mInstance;
    }
}
