using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRARIX.Data.Preferences;

namespace IXRARIX.UI.Dialogs
{
    /// <summary>
    /// Shows preference sets as pages of name and value rows; OK writes the edited values and saves the sets.
    /// </summary>
    public static class PreferencesDialog
    {
        /// <summary>
        /// True when the user accepted changes.
        /// </summary>
        public static bool Show(string title, params UserPreferences[] sets)
        {
            var tabs = new TabControl { Margin = new Thickness(8) };
            var edits = new List<KeyValuePair<IPreferenceItem, TextBox>>();
            // Null sets are skipped. A category with no preferences gets no page.
            foreach (var category in sets.Where(s => s != null).SelectMany(s => s.Categories).Where(c => c.HasPreferences))
            {
                var grid = new Grid { Margin = new Thickness(4) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                foreach (var item in category.Preferences)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    var name = new TextBlock { Text = item.Name, ToolTip = item.ToolTip, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
                    var box = new TextBox { Text = item.ValueText, Margin = new Thickness(2), MinWidth = 160 };
                    // The name and box go into the row just added, which is the last one.
                    Grid.SetRow(name, grid.RowDefinitions.Count - 1);
                    Grid.SetRow(box, grid.RowDefinitions.Count - 1);
                    Grid.SetColumn(box, 1);
                    grid.Children.Add(name);
                    grid.Children.Add(box);
                    edits.Add(new KeyValuePair<IPreferenceItem, TextBox>(item, box));
                }
                tabs.Items.Add(new TabItem { Header = category.Name, Content = new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto } });
            }
            var buttons = PickDialog.Buttons("OK", out Button ok);
            buttons.Margin = new Thickness(4);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(tabs);
            var window = new Window { Title = title, Content = panel, Width = 560, Height = 520, Owner = Application.Current?.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            ok.Click += (s, e) =>
            {
                // Only boxes whose text differs from the item's current value are written.
                // Untouched items are never set.
                foreach (var edit in edits.Where(p => p.Value.Text != p.Key.ValueText))
                {
                    // The first rejected value stops the loop. Items before it have already been
                    // set, nothing is saved, and the dialog stays open with focus on the bad box.
                    if (!edit.Key.SetValue(edit.Value.Text))
                    {
                        MessageBox.Show(window, "'" + edit.Value.Text + "' is not a valid value of " + edit.Key.Name + ".", title, MessageBoxButton.OK, MessageBoxImage.Warning);
                        edit.Value.Focus();
                        return;
                    }
                }
                // Every non-null set is saved, including sets where nothing changed.
                foreach (var set in sets.Where(s => s != null))
                    set.Save();
                window.DialogResult = true;
            };
            // Closing without OK returns false.
            return window.ShowDialog() == true;
        }
    }
}
