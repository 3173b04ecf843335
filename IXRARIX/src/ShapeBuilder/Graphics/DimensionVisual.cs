/*
 * Builds the 3D display of one dimension annotation: two leader lines, then either a straight
 * arrowed line or an arrowed arc for an angle, plus a text label laid along the dimension. The
 * color, preference data and a unit line mesh are static and shared by every instance.
 * UpdateStaticObjects rebuilds them on first use, on each preferences-changed event and on every
 * CalculateFontHeight call. RefreshGeometry and UpdateSelection both rebuild the parts through
 * UpdateGeometry, which fills pictureViewVisuals and makes lineViewVisuals the same collection.
 * Every line and arc is lifted 0.05 in Z and drawn 2 wide in the current dimension color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Annotations;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using Ab3d.Models;
using Ab3d.Utilities;
using Ab3d.Visuals;
using Ab3d.Common;
using Ab3d.Common.Models;
using System.Windows.Documents;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class DimensionVisual : SBBaseVisual3D
    {
        static DimensionVisual()
        {
            // Subscribed once for the type, so one preference change refreshes the shared color
            // and preferences for all dimensions at once.
            BaseGraphics.PreferencesChangedEvent += OnPreferencesChange;
        }

        /// <summary>
        /// Current dimension-line color, read from SBColors by UpdateStaticObjects; the line, arc
        /// and text brushes all use it.
        /// </summary>
        private static Color dimensionColor;

        private readonly SBDimension mDimension;

        /// <summary>
        /// Shared unit line mesh from (0,0,0) to (0,0,1); a null value tells InitializeClass and
        /// Preferences that the static objects have not been built yet.
        /// </summary>
        private static MeshGeometry3D dimension;
        /// <summary>
        /// This initializer runs before any color has been read; UpdateStaticObjects replaces the
        /// object with one built from the current color.
        /// </summary>
        private static PreferenceData dimensionPreferences = new PreferenceData(2.0, Brushes.DimGray, new SolidColorBrush(dimensionColor), 0.80,
            new SolidColorBrush(SBColors.Highlight.ColorValue.ToMediaColor()), 1);

        public DimensionVisual(SBDimension d, GraphicObjectLayer myLayer)
            : base(d,
                VisualObjectType.MODEL_OBJECT,
                myLayer)
        {
            mDimension = d;
            // Both views use line-type transforms; after UpdateGeometry both views also share one
            // geometry collection.
            pictureViewTransform = new VisualTransform(VisualTransform.ETTransformType.LINE_TRANSFORM);
            lineViewTransform = new VisualTransform(VisualTransform.ETTransformType.LINE_TRANSFORM);
        }


        /// <summary>
        /// Returns a new empty list on each call, so no GraphicText is produced; the label is drawn
        /// as a 3D model in CreateTextLabel3D instead.
        /// </summary>
        public override List<GraphicText> Text => new List<GraphicText>();

        protected override void InitializeClass()
        {
            if (dimension == null)
            {
                UpdateStaticObjects();
            }
        }

        #region Properties

        protected override PreferenceData Preferences
        {
            get
            {
                // Builds the shared objects lazily if this getter runs before InitializeClass has
                // done so.
                if (dimension == null) UpdateStaticObjects();

                // check to see if the dimension color has changed
                if (mDimension != null)
                {
                    var color = dimensionColor;
                    // When the stored color differs from the brush, one new brush replaces both
                    // the normal and line brushes, so the two stay the same object.
                    if (dimensionPreferences.NormalBrush.Color != color)
                    {
                        dimensionPreferences.NormalBrush = new SolidColorBrush(color);
                        dimensionPreferences.LineBrush = dimensionPreferences.NormalBrush;
                    }
                }
                return dimensionPreferences;
            }
        }
        #endregion

        #region Methods

        private static void OnPreferencesChange(object sender, EventArgs args)
        {
            UpdateStaticObjects();
        }

        private static void UpdateStaticObjects()
        {
            dimensionColor = SBColors.DimensionLines.ColorValue.ToMediaColor();
            dimensionPreferences = new PreferenceData(2.0, Brushes.DimGray, new SolidColorBrush(dimensionColor), 0.80,
                new SolidColorBrush(SBColors.Highlight.ColorValue.ToMediaColor()), 1);
            dimension = Line(new Point3D(0, 0, 0), new Point3D(0, 0, 1), 2.0, 4, false, false);
            dimension.Positions.Freeze();
            dimension.TriangleIndices.Freeze();
            dimension.Freeze();
        }

        protected override void RefreshGeometry()
        {
            UpdateGeometry();
            SetMaterial(false);
            base.RefreshGeometry();
        }

        public override void UpdateSelection()
        {
            SetTransformation(ETGraphicChangeType.Position);
            UpdateGeometry();
        }

        private void UpdateGeometry()
        {
            // Cleared first, so an invalid dimension leaves nothing drawn.
            pictureViewVisuals.Children.Clear();
            if (mDimension != null)
            {
                // A non-null result from IsValid means the dimension is not drawn; returning here
                // also skips the lineViewVisuals assignment and the LinesUpdater refresh.
                if (mDimension.IsValid() != null)
                {
                    return;
                }

                // total line
                GeometryModel3D start = CreateLine(mDimension.StartLeaderLine, LineCap.Flat);
                start.Material = Material;
                pictureViewVisuals.Children.Add(start);

                GeometryModel3D end = CreateLine(mDimension.EndLeaderLine, LineCap.Flat);
                end.Material = Material;
                pictureViewVisuals.Children.Add(end);

                // for linear
                Vector3D vectorOver, vectorUp;
                if (mDimension.IsAngle)
                {
                    GeometryModel3D cArc = CircleArc();
                    cArc.Material = Material;
                    pictureViewVisuals.Children.Add(cArc);
                }
                else
                {
                    // main line
                    GeometryModel3D main = CreateLine(mDimension.OffsetStartPoint, mDimension.OffsetEndPoint, LineCap.Arrow);
                    main.Material = Material;
                    pictureViewVisuals.Children.Add(main);
                }

                DimensionDirections(out vectorOver, out vectorUp, true);
                Point3D basePoint = GeometryUtility.ToMediaPoint3D(mDimension.TextLocation);
                Model3D text = CreateTextLabel3D(basePoint, vectorOver, vectorUp);
                pictureViewVisuals.Children.Add(text);
            }

            // Both views now share one collection, so a later change to one shows in the other.
            lineViewVisuals = pictureViewVisuals;
            LinesUpdater.Instance.Refresh(true);
        }

        #region Dimension Parts
        private GeometryModel3D CreateLine(ILine3D line, LineCap cap)
        {
            return CreateLine(line.StartPoint, line.EndPoint, cap);
        }

        private GeometryModel3D CreateLine(IPoint3D start, IPoint3D end, LineCap cap)
        {
            // Both ends are raised 0.05 in Z, the same lift NotesCanvas uses for note text. The
            // same cap is used at both ends, with this visual as owner.
            return Line3DFactory.CreateLine3D(
                                start.WithAdd(z: 0.05).ToMediaPoint3D(),
                                end.WithAdd(z: 0.05).ToMediaPoint3D(),
                                2, dimensionColor, cap, cap, this);
        }

        private GeometryModel3D CircleArc()
        {
            // get change in angle and direction
            int direction = mDimension.Perpendicular.Z > 0 ? -1 : 1;
            // The angle between the leader lines is in radians and is converted to degrees below.
            // Direction sets the sweep sign: leaders 90° apart with Perpendicular.Z = 0.3 give
            // direction -1 and a -90° sweep, while Z ≤ 0 gives +90°.
            double angle = mDimension.StartLeaderLine.Angle(mDimension.EndLeaderLine);

            // The arc is centered on the lifted angle center. Its radius is the distance from that
            // center to OffsetStartPoint. It starts at 0° along the start leader line and is split
            // into 36 segments with arrows on both ends.
            return Line3DFactory.CreateLineArc3D(
                mDimension.AngleCenter.CurrentLocation.WithAdd(z: 0.05).ToMediaPoint3D(),

                // FindRotationAxis results in the vector facing outward, so +Z is on bottom
                new Vector3D(0, 0, 1),
                Math.Abs(mDimension.OffsetStartPoint.DistanceTo(mDimension.AngleCenter.CurrentLocation)),
                ToMediaVector(mDimension.StartLeaderLine),
                0, 
                DoubleUtility.ToDegrees(angle) * direction,
                36, 2, dimensionColor, LineCap.Arrow, LineCap.Arrow, this);
        }
        #endregion

        #region Angle Determination: taken from WPF FindRotationAxis function, sign and order switched to arbitrarily match AB3D where clockwise is + and end
        /// <summary>
        /// Gives a unit vector along the line joining the two leader-line ends, and an up vector
        /// 90° counterclockwise from it, both in the XY plane. Example: ends (0,0) and (1,1) give
        /// atan2(-1,-1) = -135°, across (-0.71,-0.71) and up (0.71,-0.71). Because across.X is
        /// negative, both flip to (0.71,0.71) and (-0.71,0.71).
        /// </summary>
        void DimensionDirections(out Vector3D acrossVector, out Vector3D textUpVector, bool niceText)
        {
            var aa = mDimension.StartLeaderLine.EndPoint;
            var bb = mDimension.EndLeaderLine.EndPoint;
            var angle = Math.Atan2(aa.Y - bb.Y, aa.X - bb.X);
            // With niceText, an angle of π is turned to 0 so the text direction points along +X.
            if (niceText && angle >= Math.PI)
            {
                angle -= Math.PI;
            }
            acrossVector = new Vector3D(Math.Cos(angle), Math.Sin(angle), 0);
            angle += (Math.PI / 2.0);
            textUpVector = new Vector3D(Math.Cos(angle), Math.Sin(angle), 0);

            // Flipping both keeps them perpendicular and makes the text run with X increasing.
            if (acrossVector.X < 0)
            {
                acrossVector = acrossVector * -1;
                textUpVector = textUpVector * -1;
            }

        }
        #endregion

        #region Text drawing: taken from Ab3d "TextBlockVisual3D" for custom text
        /// <summary>
        /// Create text to go over the dimension end.
        /// </summary>
        /// <param name="basePoint">Approximate center for text</param>
        /// <param name="vectorOver">Horizontal vector</param>
        /// <param name="vectorUp">Vertical vector</param>
        /// <returns>Text model for dimesnion</returns>
        private Model3D CreateTextLabel3D(Point3D basePoint, Vector3D vectorOver, Vector3D vectorUp)
        {
            // The layer is passed as the visual whose zoom factor scales the font.
            double fontHeight = CalculateFontHeight(myLayer);

            Visual3D textBlock = new Ab3d.Visuals.TextBlockVisual3D()
            {
                Position = basePoint + (vectorUp * fontHeight),
                TextDirection = vectorOver,
                UpDirection = vectorUp,
                Text = mDimension.Text,
                Foreground = new SolidColorBrush(dimensionColor),
                FontSize = fontHeight,
                FontFamily = new FontFamily(SB.Controller.Preferences.DimensionFont.Name),
                TextAlignment = TextAlignment.Center,
                TextHorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                PositionType = PositionTypes.Center
            };

            // Only the model content is returned; the TextBlockVisual3D itself is not added to the
            // scene.
            return ((ModelVisual3D)textBlock).Content;
        }


        /// <summary>
        /// Calculate the font height based on annotation settings.  The tricky part is that the text is scaled at the
        /// screen to the current zoom factor, so we need to set it a priori.
        /// </summary>
        /// <returns>World Space Font height</returns>
        public static double CalculateFontHeight(Visual3D visual)
        {
            // Rebuilds the shared color, preferences and mesh on every call, which also keeps
            // dimensionColor current for the label brush.
            UpdateStaticObjects();

            IXRARIXFont font = SB.Controller.Preferences.DimensionFont;
            System.Drawing.FontFamily ff = new System.Drawing.FontFamily(font.Name);
            System.Drawing.Font f = new System.Drawing.Font(font.Name, font.Size);
            int ascent = ff.GetCellAscent(f.Style);
            // d1 is the ascent in font units, for example size 10 with ascent 1854 on an em of
            // 2048 gives about 9.05.
            var d1 = f.Size * ascent / ff.GetEmHeight(f.Style);
            // Multiplying by the current zoom factor of the visual turns the point-based height
            // into a world-space height.
            double factor = d1 * GraphicsMathUtils.GetCurrentZoomFactor(visual);
            double multiplier = 1.1;

            // Bounds of 0.0625 and 5000 are applied to factor before the 1.1 multiplier. For
            // example, 9.05 at zoom 0.5 gives 4.525, which is within bounds, and returns about
            // 4.98.
            DoubleUtility.CorrectForRangeAlways(ref factor, 0.0625, 5000);
            return factor * multiplier;
        }
        #endregion

        #endregion
        /// <summary>
        /// Converts a core vector to a media vector
        /// </summary>
        internal static Vector3D ToMediaVector(IVector3D ixrarixVector) => new Vector3D(ixrarixVector.X, ixrarixVector.Y, ixrarixVector.Z);
    }
}
