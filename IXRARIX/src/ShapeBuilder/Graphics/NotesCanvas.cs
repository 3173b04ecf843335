/*
 * Overlays text annotations on the 3D graphics view as 2D WPF text blocks, placed by projecting
 * each note's world location through one static viewport shared by every canvas. UpdateText
 * rebuilds all blocks and records their screen rectangles for HitTest. It needs an orthographic
 * camera, and the Loaded handler replays it when it was called while the canvas was not loaded or
 * visible. Each block handles its own mouse input: a click selects the note, a drag moves it and a
 * double-click opens a popup editor. Moves and edits clone the annotation, set the new location
 * through SetNoteLocation and pass the old and new notes to the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ab3d.Common;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using IXRARIX.Core.Utility;
using IXRARIX.Core.Interfaces;
using IXRARIX.Data.Annotations;
using IXRARIX.ShapeBuilder.Management;

namespace IXRARIX.ShapeBuilder.Graphics
{
    public class NotesCanvas : Canvas
    {
        /// <summary>
        /// Highlight and result colors get brushes in the constructor, but UpdateText uses only the
        /// selected and normal brushes.
        /// </summary>
        static Color highlightColor = Colors.Aqua;
        static Color selectedColor = Colors.YellowGreen;
        static Color normalColor = Colors.Black;
        static Color resultColor = Colors.Black;

        SolidColorBrush highlightBrush;
        SolidColorBrush selectedBrush;
        SolidColorBrush normalBrush;
        SolidColorBrush resultBrush;

        /// <summary>
        /// neede for hit testing.  Contains all annotation ID's and the rectangles on the screen that the annotations occupy
        /// </summary>
        List<(Rect Rect, TextAnnotation Text)> mTextBlocks;

        /// <summary>
        /// Static, so setting Viewport on any canvas changes the projection for all of them.
        /// </summary>
        public static Viewport3DVisual m3DGraphicsViewport; // all notes share the same viewport

        private static double pointSize = 10.0;

        public NotesCanvas() : base()
        {
            highlightBrush = new SolidColorBrush(highlightColor);
            selectedBrush = new SolidColorBrush(selectedColor);
            normalBrush = new SolidColorBrush(normalColor);
            resultBrush = new SolidColorBrush(resultColor);

            Loaded += NotesCanvas_Loaded;
        }
        /// <summary>
        /// Set when UpdateText runs before the canvas is loaded or visible; the Loaded handler
        /// replays the update with delayViewType and then clears the flag.
        /// </summary>
        bool needsDelayedUpdate = false;
        GraphicMode delayViewType;
        private void NotesCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (needsDelayedUpdate)
            {
                UpdateText(delayViewType);
            }
            // Cleared even when no update ran, so a later Loaded event does nothing until another
            // delay is set.
            needsDelayedUpdate = false;
        }

        /// <summary>
        /// Returns the annotation of the first recorded rectangle that contains p, edges included.
        /// Returns null when none contains it or no rectangles were recorded. The rectangles hold
        /// each block's position and measured size from the last UpdateText.
        /// </summary>
        public TextAnnotation HitTest(Point p)
        {
            if (mTextBlocks != null && mTextBlocks.Count > 0)
            {
                foreach (var item in mTextBlocks)
                {
                    Rect theRect = item.Rect;
                    if ((p.X >= theRect.Left) && (p.X <= theRect.Right) && (p.Y >= theRect.Top) && (p.Y <= theRect.Bottom))
                    {
                        return item.Text;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Win32 call that moves the mouse pointer to given screen coordinates; used when the edit
        /// popup opens.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool SetCursorPos(int X, int Y);
        /// <summary>
        /// Z at which note locations are projected, the same 0.05 lift the dimension lines use.
        /// </summary>
        private static double textZ => 0.05;

        public Viewport3DVisual Viewport
        {
            get => m3DGraphicsViewport;
            set => m3DGraphicsViewport = value;
        }



        public void UpdateText(GraphicMode viewType)
        {
            if (!SB.Controller.IsProjectOpen) return;

            // Re-render when the viewport becomes visible again
            if (!IsLoaded || !IsVisible)
            {
                SetDelayedUpdate(viewType);
            }

            // Only an orthographic camera is handled. With no camera or a perspective one, the
            // method returns before clearing, so the previous text stays.
            if (m3DGraphicsViewport.Camera == null || m3DGraphicsViewport.Camera is PerspectiveCamera)
            {
                return;
            }

            var camera = (OrthographicCamera)m3DGraphicsViewport.Camera;
            var viewDir = camera.Position;

            // always clear children
            Children.Clear();

            // update text annotations if needed
            if (SBFilter.Filter.ShowAnnotations)
            {
                // A new list replaces the old one, so HitTest sees only notes from this pass.
                mTextBlocks = new List<(Rect, TextAnnotation)>();
                // ToList takes a copy, so the loop is not affected if the annotation collection
                // changes while it runs.
                foreach (var sn in SB.Controller.Project.Annotations.ToList())
                {
                    Point pt = GetNoteScreenLocation(sn);
                    // Font family, stretch and default style and weight come from TextCanvas, and
                    // the size comes from the note; the bold and italic flags override them below.
                    var tb = new TextBlock()
                    {
                        CacheMode = new BitmapCache(),
                        Text = sn.Text,
                        FontFamily = TextCanvas.FontFamily,
                        FontSize = sn.FontPointSize,
                        FontStyle = TextCanvas.FontStyle,
                        FontStretch = TextCanvas.FontStretch,
                        FontWeight = TextCanvas.FontWeight
                    };

                    if (sn.IsSelected)
                    {
                        tb.Foreground = selectedBrush;
                    }
                    else
                    {
                        tb.Foreground = normalBrush;
                    }
                    if (sn.IsBold)
                    {
                        tb.FontWeight = FontWeights.Bold;
                    }
                    if (sn.IsItalic)
                    {
                        tb.FontStyle = FontStyles.Italic;
                    }

                    tb.Background = Brushes.Transparent;
                    tb.HorizontalAlignment = HorizontalAlignment.Left;
                    tb.VerticalAlignment = VerticalAlignment.Top;
                    tb.TextAlignment = System.Windows.TextAlignment.Left;
                    // The block stays at the canvas origin and is moved by a render transform, so
                    // pt is its top-left corner.
                    tb.RenderTransform = new TranslateTransform(pt.X, pt.Y);
                    tb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    // Measured with unlimited space to get its natural size for the hit-test
                    // rectangle.
                    Rect rect = new Rect(pt.X, pt.Y, tb.DesiredSize.Width, tb.DesiredSize.Height);
                    double moveX = 0;
                    double moveY = 0;
                    Point startMouseLocation = Mouse.GetPosition(this);

                    // Moves the block while the left button is held, unless the active graphic
                    // view is dragging something. With no active view the null-conditional test
                    // yields false and nothing moves. The distance is |dx|+|dy|: 3 right and 2
                    // down gives 5, which is over 4, so the block takes capture and follows the
                    // mouse.
                    tb.MouseMove += delegate (object s, MouseEventArgs e)
                    {
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            var p = e.GetPosition(this);
                            var view = MainWindow.AppWindow.TabbedWindowFrame.ActiveGraphicView;
                            if (!view?.DraggingAnything ?? false)
                            {
                                moveX = p.X - startMouseLocation.X;
                                moveY = p.Y - startMouseLocation.Y;
                                if (Math.Abs(moveX) + Math.Abs(moveY) > 4f)
                                {
                                    tb.CaptureMouse();
                                    tb.RenderTransform = new TranslateTransform(pt.X + moveX, pt.Y + moveY);
                                    // The foreground is set to the normal brush during a drag,
                                    // even for a selected note.
                                    tb.Foreground = normalBrush;
                                    tb.UpdateLayout();
                                }
                            }
                        }
                        // Marked handled in every case so the view beneath does not also react to
                        // the move.
                        e.Handled = true;
                    };
                    // moveX and moveY are captured by reference and are reset on each press.
                    // The commit threshold of 8 px is larger than the 4 px visual
                    // threshold, so a drag of 5 to 8 px moves the text on screen but is treated as
                    // a click on release.
                    tb.MouseLeftButtonUp += delegate (object s, MouseButtonEventArgs e)
                    {
                        // Capture is released first so that later mouse input goes back to normal
                        // routing.
                        tb.ReleaseMouseCapture();
                        if (Math.Abs(moveX) + Math.Abs(moveY) > 8f)
                        {
                            //User has clicked and then dragged the text
                            //Determine the new text location in room coordinates
                            // First, clone the annotation
                            var mod = new TextAnnotation(sn);
                            // The new top-left is the original position plus the drag offset.
                            Point center = new Point(pt.X + moveX, pt.Y + moveY);

                            // Then, set its new location
                            if (SetNoteLocation(mod, center))
                            {
                                // now, modify it
                                SB.Controller.ModifyAnnotation(sn, mod);
                            }
                        }
                        else
                        {
                            //The user has simply clicked on the text
                            SB.Controller.ChangeSelection(sn);
                        }
                    };
                    // Each press resets the drag origin and offsets, so a new drag starts from
                    // zero.
                    tb.MouseLeftButtonDown += delegate (object s, MouseButtonEventArgs e)
                    {
                        startMouseLocation = e.GetPosition(this);
                        moveX = 0;
                        moveY = 0;

                        // If the user has double-clicked, then edit
                        if (e.ClickCount == 2)
                        {
                            // A double-click opens a multiline text box in a popup, placed
                            // relative to this canvas at the note's top-left corner.
                            var tb1 = new TextBox();
                            var msgPopup = new Popup();
                            msgPopup.Placement = PlacementMode.Relative;
                            msgPopup.PlacementTarget = this;

                            // msgPopup has its top-left corner on the textblock
                            // need to move the mouse cursor over that user can enter text and not the popup window
                            Point mousePoint = PointToScreen(pt);
                            // The canvas point is converted to screen pixels and truncated to
                            // whole pixels for the Win32 call.
                            SetCursorPos((int)mousePoint.X, (int)mousePoint.Y);

                            tb1.AcceptsReturn = true;
                            tb1.BorderBrush = Brushes.Black;
                            tb1.BorderThickness = new System.Windows.Thickness(2.0);
                            tb1.Text = sn.Text;
                            msgPopup.Child = tb1;
                            msgPopup.IsEnabled = true;
                            msgPopup.StaysOpen = false; // dismisses on next click
                            msgPopup.IsOpen = true;
                            msgPopup.HorizontalOffset = pt.X; // textbox to have top-left corner at textblock position
                            msgPopup.VerticalOffset = pt.Y; // textbox to have top-left corner at textblock position
                            tb1.Focus();
                            // On close, empty text leaves the note unchanged. Otherwise a clone
                            // gets the new text and a location recomputed from the popup offsets,
                            // which equal pt, and is passed to the controller. If no world point
                            // is found, nothing changes.
                            msgPopup.Closed += delegate (object send, EventArgs args)
                            {
                                if (tb1.Text.Count() > 0)
                                {
                                    var mod = new TextAnnotation(sn);
                                    Point center = new Point(msgPopup.HorizontalOffset, msgPopup.VerticalOffset);

                                    if (SetNoteLocation(mod, center))
                                    {
                                        mod.Text = tb1.Text;
                                        SB.Controller.ModifyAnnotation(sn, mod);
                                    }
                                }
                            };
                        }
                        e.Handled = true;
                    };
                    Children.Add(tb);
                    // The rectangle and the note are stored together for HitTest.
                    mTextBlocks.Add((rect, sn));
                }
            }
            // The canvas is made visible at the end even when annotations are hidden and no blocks
            // were added.
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Draws a filled dot of pointSize at the projected location with the label centered
        /// beneath it. For example, a 40-pixel-wide label at p = (100, 50) ends with its top-left
        /// corner at (80, 55).
        /// </summary>
        private void AddAnnotation(string note, Point3D location, Color color)
        {
            var brush = new SolidColorBrush(color);
            // location is a copied struct, so setting Z here does not affect the caller.
            location.Z = textZ;
            Point p = Get2DPoint(location);
            var ellipse = new Ellipse();
            ellipse.Margin = new System.Windows.Thickness(p.X - pointSize / 2, p.Y - pointSize / 2,
                p.X + pointSize / 2, p.Y + pointSize / 2);
            ellipse.Stroke = brush;
            ellipse.Fill = brush;
            ellipse.StrokeThickness = pointSize;
            Children.Add(ellipse);

            TextBlock label = new TextBlock();
            label.CacheMode = new BitmapCache();
            label.Text = note;
            label.FontFamily = TextCanvas.FontFamily;
            label.FontSize = TextCanvas.FontSize;
            label.FontStyle = TextCanvas.FontStyle;
            label.FontStretch = TextCanvas.FontStretch;
            label.FontWeight = TextCanvas.FontWeight;
            label.Foreground = brush;
            label.Background = Brushes.Transparent;
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.VerticalAlignment = VerticalAlignment.Top;
            label.TextAlignment = System.Windows.TextAlignment.Left;
            label.RenderTransform = new TranslateTransform(p.X, p.Y + pointSize / 2);
            // Measured after placement so its width can center it horizontally on the dot in the
            // next line.
            label.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            label.RenderTransform = new TranslateTransform(p.X - label.DesiredSize.Width / 2, p.Y + pointSize / 2);
            Children.Add(label);
        }

        #region Methods to Get/Set Screen Location Data

        private void SetDelayedUpdate(GraphicMode viewType)
        {
            needsDelayedUpdate = true;
            delayViewType = viewType;
        }

        /// <summary>
        /// Translates a location in the world space (meters) to the proper pixel location on the screen
        /// </summary>
        /// <param name="p3d">Point to translate to 2d</param>
        /// <returns>2d Point</returns>
        public static Point Get2DPoint(Point3D p3d)
        {
            // If the world-to-viewport conversion fails, the result is (0,0), the canvas top-left;
            // the transformed Z is dropped.
            bool converted;
            Matrix3D m3D = GraphicsMathUtils.TryWorldToViewportTransform(m3DGraphicsViewport, out converted);
            if (!converted) return new Point(0.0, 0.0);
            Point3D p3d2 = m3D.Transform(p3d);
            return new Point(p3d2.X, p3d2.Y);
        }

        /// <summary>
        /// Translates a location in the user screen space (pixels) to the proper world space location (meters)
        /// </summary>
        /// <param name="sn">Annotation to set</param>
        /// <param name="center">Location on screen</param>
        /// <returns>Success of operation</returns>
        public static bool SetNoteLocation(TextAnnotation sn, Point center)
        {
            // Clamps center to the range 5 to width-10 horizontally and 5 to height-10 vertically.
            // In an 800-wide view, an X of 795 becomes 790 and an X of 2 becomes 5. With no active
            // view, only the lower bounds apply.
            var space = 5;

            var window = MainWindow.AppWindow.TabbedWindowFrame.ActiveGraphicView;
            if (center.X < space)
            {
                center.X = space;
            }
            if (center.Y < space)
            {
                center.Y = space;
            }
            if (window != null)
            {
                if (center.X > window.ActualWidth - 2 * space)
                {
                    center.X = window.ActualWidth - 2 * space;
                }
                if (center.Y > window.ActualHeight - 2 * space)
                {
                    center.Y = window.ActualHeight - 2 * space;
                }
            }

            // With no active view or no world point, false is returned and sn is left unchanged.
            // On success sn itself is moved, which is why callers pass a clone.
            Point3D? m3d = window?.WorldFromScreen(center, true);
            if (m3d != null)
            {
                sn.MoveTextTo(m3d.Value.X, m3d.Value.Y, m3d.Value.Z);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Translates a location in the world space (meters) inside the annotation to the pixel location of the annotation start point on the screen
        /// </summary>
        /// <param name="sn">Annotation from which to sense the location</param>
        /// <returns>Screen location of annotation</returns>
        public static Point GetNoteScreenLocation(TextAnnotation sn)
        {
            // The note's text location is projected at textZ, ignoring its own Z.
            Point3D p3d0 = GeometryUtility.ToMediaPoint3D(sn.TextLocation);
            p3d0.Z = textZ;
            return Get2DPoint(p3d0);
        }
        #endregion
    }
}
