/*
 * Builds the export window in code around one ExportManager, which holds every choice and answers
 * each change with an error text or null. A selection change in the database, category or type
 * combo is passed to the manager, and then Refresh reloads every control from it, because one
 * choice can change the options and fields that depend on it. The name boxes pass their text to
 * the manager on LostFocus. OK commits the names again and builds the shape, and it closes the
 * window only when every step returns null. The shape is added to the database after the window
 * has closed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Inspectors;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Inspector;
using static IXRARIX.UI.Dialogs.PickDialog;

namespace IXRARIX.ShapeBuilder.Dialogs
{
    /// <summary>
    /// Exports the section to the shape database: the user picks or names a database and category, names the
    /// shape, picks its type (when the category does not fix it) and fills in its properties.
    /// </summary>
    public static class ExportDialog
    {
        public static void Export(Window owner)
        {
            // A non-null error stops the export before any window opens. A warning is shown, and
            // the export continues.
            var manager = new ExportManager(out string error, out string warning);
            if (error != null)
            {
                MainWindow.Message(error);
                return;
            }
            if (warning != null)
                MainWindow.Message(warning);

            var database = new ComboBox { ItemsSource = manager.DatabaseOptions.ToList(), SelectedItem = manager.Database };
            var databaseName = new TextBox { Text = manager.DatabaseName };
            var category = new ComboBox { ItemsSource = manager.CategoryOptions.ToList(), SelectedItem = manager.DatabaseCategory };
            var categoryName = new TextBox { Text = manager.CategoryName };
            var name = new TextBox { Text = manager.ShapeName };
            var type = new ComboBox { ItemsSource = ExportManager.DisplayShapeTypes.ToList(), SelectedItem = manager.ShapeTypeName };
            var inspector = new InspectorControl { NameWidth = 180 };
            var message = new TextBlock { Foreground = System.Windows.Media.Brushes.DarkRed, TextWrapping = TextWrapping.Wrap };

            // Reloads every control from the manager. The inspector is recreated on the manager's
            // current Builder, so its fields match the latest choices.
            void Refresh()
            {
                databaseName.IsEnabled = manager.CreatingNewDatabase;
                databaseName.Text = manager.DatabaseName;
                category.ItemsSource = manager.CategoryOptions.ToList();
                category.SelectedItem = manager.DatabaseCategory;
                categoryName.IsEnabled = manager.CreatingNewCategory;
                categoryName.Text = manager.CategoryName;
                type.IsEnabled = !manager.ShapeTypeFromCategory;
                type.SelectedItem = manager.ShapeTypeName;
                inspector.Inspector = new ExportInspector(manager.Builder);
            }
            // A null from the manager clears the message line.
            void Show(string text) => message.Text = text ?? string.Empty;

            // The inequality tests stop a loop. Refresh sets SelectedItem back to the manager's
            // own value, and without these tests that would raise SelectionChanged and call the
            // setter and Refresh again.
            database.SelectionChanged += (s, e) => { if (database.SelectedItem is SubShapeDatabase d && d != manager.Database) { Show(manager.SetDatabase(d)); Refresh(); } };
            databaseName.LostFocus += (s, e) => Show(manager.SetNewDatabaseName(databaseName.Text));
            // A null selection, as happens when Refresh replaces the category list, fails the type
            // test and is ignored.
            category.SelectionChanged += (s, e) => { if (category.SelectedItem is ShapeCategory c && c != manager.DatabaseCategory) { Show(manager.SetDatabaseCategory(c)); Refresh(); } };
            categoryName.LostFocus += (s, e) => Show(manager.SetNewCategoryName(categoryName.Text));
            name.LostFocus += (s, e) => Show(manager.SetShapeName(name.Text));
            type.SelectionChanged += (s, e) => { if (type.SelectedItem is string t && t != manager.ShapeTypeName) { Show(manager.SetShapeTypeName(t)); Refresh(); } };

            var grid = new Grid { Margin = new Thickness(8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Row(grid, "Database:", database);
            Row(grid, "New database name:", databaseName);
            Row(grid, "Category:", category);
            Row(grid, "New category name:", categoryName);
            Row(grid, "Shape name:", name);
            Row(grid, "Shape type:", type);
            var buttons = Buttons("Export", out Button ok);
            var panel = new DockPanel { Margin = new Thickness(4) };
            DockPanel.SetDock(grid, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            // Docked after the buttons, the message sits just above them. The ScrollViewer, added
            // last, fills the space left between the grid and the message.
            DockPanel.SetDock(message, Dock.Bottom);
            panel.Children.Add(grid);
            panel.Children.Add(buttons);
            panel.Children.Add(message);
            panel.Children.Add(new ScrollViewer { Content = inspector, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            var window = new Window { Title = "Export to Shape Database", Content = panel, Width = 520, Height = 640, Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            DB_Base shape = null;
            ok.Click += (s, e) =>
            {
                // The names are committed again so that each box's current text is used even where
                // LostFocus has not fired.
                manager.SetNewDatabaseName(databaseName.Text);
                manager.SetNewCategoryName(categoryName.Text);
                // The shape is built only after its name is accepted. The first non-null message
                // is shown and keeps the window open.
                string result = manager.SetShapeName(name.Text) ?? manager.ConstructRealShape(out shape);
                if (result != null)
                {
                    Show(result);
                    return;
                }
                manager.SetPreferences();
                window.DialogResult = true;
            };
            Refresh();
            // shape is set only by a successful ConstructRealShape, so a cancelled window adds
            // nothing to the database.
            if (window.ShowDialog() == true && shape != null)
                SB.Controller.AddToDatabase(shape);
        }
    }
}
