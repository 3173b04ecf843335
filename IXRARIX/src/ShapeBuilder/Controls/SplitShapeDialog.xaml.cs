/*
 * A modal dialog that collects how to split the selected shape: an orientation, and an offset that
 * is either the shape's midpoint or a typed value. Static mLast* fields carry accepted settings
 * from one instance to the next. The constructor copies them into the mCurrent* fields and reads
 * the bounds of the first selected shape. OnLoaded computes the midpoints and seeds the controls,
 * and the event handlers keep the offset valid and refresh the display. OnOK validates the input,
 * publishes Offset and SplitHorizontal, and saves the settings for next time.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Management;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// Interaction logic for SplitShapeDialog.xaml
    /// </summary>
    public partial class SplitShapeDialog
    {
        // Keep track of passed settings
        private static double mLastOffset = 0;

        /// <summary>
        /// Defaults to true, so the first time the dialog opens it uses the midpoint.
        /// </summary>
        private static bool mLastMiddle = true;

        private static bool mLastSplitHorizontal = false;

        // Store current settings
        private double mCurrentOffset;

        /// <summary>
        /// True when the offset follows the midpoint rather than the text box.
        /// </summary>
        private bool mCurrentMiddle;

        private bool mCurrentSplitHorizontal;

        // Shape bounds
        private IBox3D mBox;

        // Shape middle
        private double mVerticalMiddle;

        /// <summary>
        /// Half the box height; this is the offset used for horizontal splits.
        /// </summary>
        private double mHorizontalMiddle;

        // Loaded go ahead
        private bool mLoaded = false;

        // Output settings
        public double Offset { get; private set; } = 0;

        public bool SplitHorizontal { get; private set; } = false;

        /// <summary>
        ///     Splits the shape dialog.
        /// </summary>
        public SplitShapeDialog(Window owner)
        {
            Owner = owner;

            InitializeComponent();

            // Set current settings to last
            mCurrentSplitHorizontal = mLastSplitHorizontal;
            mCurrentMiddle = mLastMiddle;
            mCurrentOffset = mLastOffset;

            // Only the first selected shape part is used. When none is selected, mBox stays null
            // and OnLoaded disables the inputs.
            StructuralSectionPart shape =
                SB.Controller.Project.Model.ShapeParts.FirstOrDefault(s => s.IsSelected);
            if (shape != null)
            {
                // Bounds come from the boundary of the shape's first geometry.
                IPolygon3D boundary = shape.Geometry.First().Boundary;
                mBox = boundary.GetBounds();
            }
        }

        #region private methods

        // Get ready after loaded
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set first so that the handlers fired while seeding the controls below are allowed to
            // refresh the display.
            mLoaded = true;

            if (mBox != null)
            {
                // For example, a box 10 wide and 6 high gives a vertical middle of 5 and a
                // horizontal middle of 3.
                mVerticalMiddle = mBox.Width() / 2;
                mHorizontalMiddle = mBox.Height() / 2;

                // this shape assumed to be positioned with 0,0 at the corner of the shape.
                mMidPointCheckBox.IsChecked = mCurrentMiddle;
                if (mCurrentSplitHorizontal)
                {
                    // Index 1 means horizontal and index 0 means vertical, matching
                    // OnOrientationChanged.
                    mOrientationCombo.SelectedIndex = 1;
                }

                FixCurrentOffset();

                UpdateDisplay();
            }
            else
            {
                // With no selected shape, the error is shown and every input, including OK, is
                // disabled.
                mShapeError.Visibility = Visibility.Visible;
                mOrientationCombo.IsEnabled = false;
                mMidPointCheckBox.IsEnabled = false;
                mOffset.IsEnabled = false;
                mOKButton.IsEnabled = false;
            }
        }

        private double OffsetLimit
        {
            get
            {
                // A horizontal split is measured along the height and a vertical split along the
                // width, less 0.01. For example, a height of 8 gives a limit of 7.99.
                return (mCurrentSplitHorizontal ? mBox.Height() : mBox.Width()) - 0.01;
            }
        }

        private void FixCurrentOffset()
        {
            // If settings are good, change nothing.
            SetMiddleOffset();
            // Keeps the offset only when it lies strictly between 0.01 and the limit. For example,
            // an offset of 9 on a width of 6 (limit 5.99) falls back to the middle, 3.
            if (mCurrentOffset > 0.01 && mCurrentOffset < OffsetLimit)
            {
                return;
            }

            // Setting are bad so use the middle
            mCurrentOffset = mCurrentSplitHorizontal ? mHorizontalMiddle : mVerticalMiddle;
        }

        /// <summary>
        /// Has an effect only in midpoint mode, where it snaps the offset to the middle for the
        /// current orientation.
        /// </summary>
        private void SetMiddleOffset()
        {
            if (!mCurrentMiddle)
            {
                return;
            }

            mCurrentOffset = mCurrentSplitHorizontal ? mHorizontalMiddle : mVerticalMiddle;
        }

        // Update sketch and message
        private void UpdateDisplay()
        {
            // Skips refreshing until the window has loaded.
            if (!mLoaded)
            {
                return;
            }

            // Update sketch
            Uri uriImage = mCurrentSplitHorizontal
                ? new Uri("pack://application:,,,/Controls/Image/SplitHorizontal.png")
                : new Uri("pack://application:,,,/Controls/Image/SplitVertical.png");

            var bi3 = new BitmapImage(uriImage);
            mSketch.Source = bi3;

            // Update offset
            mOffset.IsEnabled = !mCurrentMiddle;
            // The offset text box is editable only when the midpoint option is off.
            mOffset.Text = Unit.show(
                ETUnit.LENGTH_SMALL_UNIT,
                mCurrentOffset,
                ETUnitFormat.NICE_UNIT,
                -1,
                ETShowUnit.SHOW_UNIT
            );

            // Update limits
            string offsetLimit = Unit.show(
                ETUnit.LENGTH_SMALL_UNIT,
                OffsetLimit,
                ETUnitFormat.NICE_UNIT,
                -1,
                ETShowUnit.SHOW_UNIT
            );
            // The allowed range is shown only while the offset is typed in by hand.
            mLimits.Content = mCurrentMiddle
                ? ""
                : $"(0.01 to {offsetLimit})";
        }

        private void OnOrientationChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection other than index 0 is treated as horizontal.
            mCurrentSplitHorizontal = mOrientationCombo.SelectedIndex != 0;
            FixCurrentOffset();
            UpdateDisplay();
        }

        private void OnMiddleChecked(object sender, RoutedEventArgs e)
        {
            mCurrentMiddle = (bool) mMidPointCheckBox.IsChecked;
            // Unchecking the box leaves the current offset in place as the starting value.
            SetMiddleOffset();
            UpdateDisplay();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            if (!mCurrentMiddle)
            {
                // Parses the text in small length units within the range 0.01 to OffsetLimit;
                // failure is reported through Unit.LastParseError.
                double offsetValue = Unit.parseRange(
                    ETUnit.LENGTH_SMALL_UNIT, mOffset.Text, 0.01, OffsetLimit);

                if (Unit.LastParseError != ETUnitParseError.OK)
                {
                    MessageBox.Show(
                        "Please enter an offset within the range specified.",
                        Controller<ShapeProject, Change>.ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    mOffset.Focus();
                    return;
                }

                mCurrentOffset = offsetValue;
            }

            // Published only on OK, so the callers read these properties after ShowDialog returns
            // true.
            Offset = mCurrentOffset;
            SplitHorizontal = mCurrentSplitHorizontal;

            // Keep these inputs for next time
            mLastMiddle = mCurrentMiddle;
            // Stored only on OK, so a cancelled dialog does not change what the next one starts
            // with.
            mLastSplitHorizontal = mCurrentSplitHorizontal;
            mLastOffset = mCurrentOffset;

            // Marks the dialog as accepted before closing it.
            DialogResult = true;
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog does not return true.
            Close();
        }

        #endregion
    }
}
