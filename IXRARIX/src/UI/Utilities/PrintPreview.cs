using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRARIX.UI.Utilities
{
    /// <summary>
    /// A window showing an image as it will print, with a Print button.
    /// </summary>
    public static class PrintPreview
    {
        /// <param name="wantScale">True fits the image to the page; false prints it at its own size.</param>
        public static void ShowPreview(RenderTargetBitmap bitmap, bool wantScale = false)
        {
            var image = new Image { Source = bitmap, Stretch = Stretch.Uniform, Margin = new Thickness(8) };
            var print = new Button { Content = "Print...", Margin = new Thickness(8), Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new DockPanel();
            DockPanel.SetDock(print, Dock.Bottom);
            panel.Children.Add(print);
            panel.Children.Add(image);
            var window = new Window
            {
                Title = "Print Preview",
                Content = panel,
                Width = 800,
                Height = 600,
                Owner = Application.Current?.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            print.Click += (s, e) =>
            {
                if (Print(bitmap, wantScale, "Print Preview"))
                    window.Close();
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Prints the image on the printer the user picks, fitted to the page or at its own size; false when cancelled.
        /// </summary>
        public static bool Print(ImageSource bitmap, bool wantScale, string title)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return false;
            var visual = new Image { Source = bitmap, Stretch = wantScale ? Stretch.Uniform : Stretch.None };
            var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            visual.Measure(size);
            visual.Arrange(new Rect(size));
            dialog.PrintVisual(visual, title);
            return true;
        }
    }
}
