/*
 * Shows a small modal window built in code and checks the typed values when OK is pressed. On
 * success it hands the angle and the pivot to the controller's RotateAboutPoint. The angle text
 * and the pivot choice are kept in static fields between openings. The X and Y boxes start at zero
 * each time and are enabled only while Specified is chosen.
 */
using System.Windows;
using System.Windows.Controls;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Units;
using IXRARIX.ShapeBuilder.Controls;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using static IXRARIX.UI.Dialogs.PickDialog;

namespace IXRARIX.ShapeBuilder.Dialogs
{
    /// <summary>
    /// Asks for an angle and a pivot (the origin, the centroid or a point typed in), then rotates the selected
    /// shapes (all shapes when none is selected) about it.
    /// </summary>
    public static class RotateAboutPointDialog
    {
        /// <summary>
        /// These fields are updated only after a successful OK. A cancelled or rejected entry
        /// therefore leaves the last accepted values for the next opening.
        /// </summary>
        private static string smAngle = "90";
        private static RotateAbout smAbout = RotateAbout.GlobalOrigin;

        public static void Rotate(Window owner)
        {
            var angle = new TextBox { Text = smAngle };
            var about = new ComboBox { ItemsSource = System.Enum.GetValues(typeof(RotateAbout)), SelectedItem = smAbout };
            var x = new TextBox { Text = Unit.show(ETUnit.LENGTH_SMALL_UNIT, 0) };
            var y = new TextBox { Text = Unit.show(ETUnit.LENGTH_SMALL_UNIT, 0) };
            var grid = new Grid { Margin = new Thickness(8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
            Row(grid, "Angle (" + Unit.showUnit(ETUnit.ANGLE_UNIT) + "):", angle);
            Row(grid, "Rotate about:", about);
            Row(grid, "X:", x);
            Row(grid, "Y:", y);
            about.SelectionChanged += (s, e) => x.IsEnabled = y.IsEnabled = (RotateAbout)about.SelectedItem == RotateAbout.Specified;
            x.IsEnabled = y.IsEnabled = smAbout == RotateAbout.Specified;
            var buttons = Buttons("OK", out Button ok);
            Row(grid, null, buttons);
            var window = new Window { Title = "Rotate About a Point", Content = grid, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            double alpha = 0;
            IPoint3D pivot = null;
            ok.Click += (s, e) =>
            {
                var choice = (RotateAbout)about.SelectedItem;
                ETUnitParseError error = ETUnitParseError.OK;
                alpha = Unit.parse(ETUnit.ANGLE_UNIT, angle.Text, ref error, ETUnitRange.ANY_VALUE);
                if (error == ETUnitParseError.OK && choice == RotateAbout.Specified)
                {
                    double px = Unit.parse(ETUnit.LENGTH_SMALL_UNIT, x.Text, ref error, ETUnitRange.ANY_VALUE);
                    // Y is parsed only if X parsed. Otherwise py is 0, and the error check below
                    // ends the click before the pivot is used.
                    double py = error == ETUnitParseError.OK ? Unit.parse(ETUnit.LENGTH_SMALL_UNIT, y.Text, ref error, ETUnitRange.ANY_VALUE) : 0;
                    pivot = new Core.Geometry.Point3D(px, py, 0);
                }
                else if (choice == RotateAbout.Centroid)
                {
                    // With Centroid chosen, an unknown centroid is reported before any angle
                    // error, and the window stays open.
                    pivot = SB.Controller.Project.Centroid();
                    if (pivot == null)
                    {
                        MessageBox.Show(window, "The centroid is not known yet.", window.Title);
                        return;
                    }
                }
                else
                {
                    pivot = new Core.Geometry.Point3D(0, 0, 0);
                }
                // Every choice reaches this check, so a bad angle is reported only after the pivot
                // has been chosen. Unit.LastParseMessage is shown as the reason.
                if (error != ETUnitParseError.OK)
                {
                    MessageBox.Show(window, Unit.LastParseMessage, window.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                smAngle = angle.Text;
                smAbout = choice;
                window.DialogResult = true;
            };
            if (window.ShowDialog() == true)
                SB.Controller.RotateAboutPoint(alpha, pivot);
        }
    }
}
