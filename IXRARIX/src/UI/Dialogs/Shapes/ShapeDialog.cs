using System.Windows.Controls;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.UI.Dialogs.Shapes
{
    /// <summary>
    /// Lets the user pick a shape of the shape database: databases, their categories, their shapes.
    /// </summary>
    public static class ShapeDialog
    {
        /// <summary>
        /// The chosen shape; null when cancelled or when no shape (a database or category) was chosen.
        /// </summary>
        public static DB_Base Show(DB_Base current)
        {
            var tree = new TreeView();
            foreach (var database in ShapeDatabase.DB.ShapeTree())
            {
                var databaseItem = new TreeViewItem { Header = database.DatabaseName };
                foreach (var category in database.Categories)
                {
                    var categoryItem = new TreeViewItem { Header = category.DatabaseShapeCategory };
                    foreach (var shape in category)
                    {
                        var shapeItem = new TreeViewItem { Header = shape.Name, Tag = shape };
                        if (shape == current)
                        {
                            categoryItem.IsExpanded = databaseItem.IsExpanded = true;
                            shapeItem.IsSelected = true;
                        }
                        categoryItem.Items.Add(shapeItem);
                    }
                    databaseItem.Items.Add(categoryItem);
                }
                tree.Items.Add(databaseItem);
            }
            return PickDialog.Show("Database Shape", tree) ? (tree.SelectedItem as TreeViewItem)?.Tag as DB_Base : null;
        }
    }
}
