using System.Windows;
using System.Windows.Controls;
using IXRARIX.UI.Controls;

namespace IXRARIX.UI.Utilities
{
    public static class StartupUtilities
    {
        /// <summary>
        /// A button that opens a project file.
        /// </summary>
        public class ExampleButton : Button
        {
            public ExampleButton(RecentFileItem item)
            {
                Item = item;
            }

            public RecentFileItem Item { get; }
        }

        /// <summary>
        /// The tile of an example project: a button with the file's name.
        /// </summary>
        public static FrameworkElement CreateGrid(RecentFileItem item, RoutedEventHandler click)
        {
            var button = new ExampleButton(item)
            {
                Content = new TextBlock { Text = item.FileName, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center },
                Width = 140,
                Height = 60,
                Margin = new Thickness(4),
                ToolTip = item.FilePath
            };
            button.Click += click;
            return button;
        }
    }
}
