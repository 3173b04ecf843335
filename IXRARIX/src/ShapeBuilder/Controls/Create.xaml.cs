/*
 * A WPF user control that fills one tree view with parametric shape categories and the shape
 * databases, and handles clicks, drags and context-menu commands on the tree's items. The
 * constructor adds the parametric categories, then adds the database entries once a project is
 * open and databases are loaded; OnChange rebuilds the tree when the database item count has moved
 * or a change reports a database change. Context-menu handlers take the clicked object from the
 * menu item's DataContext and pass the edit to SB.Controller. After a successful edit they expand
 * and select the affected node, polling until WPF has generated its item containers.
 */
using IXRARIX.Data;
using IXRARIX.Data.Grids;
using IXRARIX.Data.Shapes;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Database.Builders;
using IXRARIX.Data.Shapes.Database.LibreOffice;
using IXRARIX.Data.Shapes.Parametric;
using IXRARIX.ShapeBuilder.Management;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// Interaction logic for Create.xaml
    /// </summary>
    public partial class Create : UserControl, INotifyPropertyChanged
    {
        #region fields
        /// <summary>
        /// ShapeDatabase.DB.ItemCount as recorded the last time database entries were added to the
        /// tree; zero means none have been added yet, so the next setup appends without clearing.
        /// </summary>
        private int mDBShapeCount;
        #endregion

        #region constructor
        public Create()
        {
            InitializeComponent();
            // Pointing DataContext at the control itself lets the XAML bindings resolve against
            // this class's members.
            DataContext = this;
            mDBShapeCount = 0;
            LoadParametricTree();
            // A null change leaves the decision to the project, database-loaded and item-count
            // checks alone.
            SetupDatabaseShapeTree(null);
        }
        #endregion

        #region private methods
        /// <summary>
        /// The simple category is always added first; rolled and bent categories follow only while
        /// a project is open, so the order in the tree is simple, rolled, bent, then databases.
        /// </summary>
        private void LoadParametricTree()
        {
            //simple
            var image = ShapeImage.Image(typeof(Parametric_Simple), true);
            SetupParametricShapeTree(
                "Simple Parametric", 
                image,
                true);

            //only allow the other parametrics if we have an open project
            if(!SB.Controller.IsProjectOpen)
            {
                // Without an open project the tree holds only the simple parametric category.
                return;
            }

            //rolled
            image = ShapeImage.Image(typeof(Parametric_Rolled), true);
            SetupParametricShapeTree(
                "Rolled Parametric",
                image,
                false);

            //bent
            image = ShapeImage.Image(typeof(Parametric_Bent), true);
            SetupParametricShapeTree(
                "Bent Parametric",
                image,
                false);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Entry point for outside change notifications; the change is forwarded so a database
        /// change forces a rebuild even when the item count is unchanged.
        /// </summary>
        public void OnChange(IXRARIX.ShapeBuilder.Data.Change c)
        {
            SetupDatabaseShapeTree(c);
        }
        #endregion

        #region private methods
        /// <summary>
        /// With nothing added yet, entries are appended after the parametric categories. Otherwise
        /// the tree is rebuilt when the count differs or the change flags a database change. For
        /// example, a recorded count of 12 against a database now holding 13 triggers a full
        /// rebuild. Equal counts with no database change leave the tree untouched.
        /// </summary>
        private void SetupDatabaseShapeTree(IXRARIX.ShapeBuilder.Data.Change c)
        {
            //if no project is open, no database is loaded
            //then really we cannot have any databases shown
            if (SB.Controller.IsProjectOpen == false ||
                SB.Controller.DatabasesLoaded == false)
            {
                return;
            }

            if (mDBShapeCount == 0)
            {
                SetShapes();
            }
            else if (mDBShapeCount != ShapeDatabase.DB.ItemCount ||
                c?.DatabaseChange == true)
            {
                // Clearing also removes the parametric categories, so they are re-added before the
                // database entries to keep them at the top.
                mTreeView.Items.Clear();
                LoadParametricTree();
                SetShapes();
            }
        }
        private void SetShapes()
        {
            // The count is recorded before adding, so it reflects exactly the database state the
            // tree was built from.
            mDBShapeCount = ShapeDatabase.DB.ItemCount;

            var databases = GetShapeDatabases();

            foreach (var item in databases)
            {
                mTreeView.Items.Add(item);
            }
        }
        List<SubShapeDatabase> GetShapeDatabases()
        {
            // Both predicates accept everything, so every database and category is returned
            // unfiltered.
            return ShapeDatabase.DB.ShapeTree(x => true, c => true);
        }
        /// <summary>
        /// Builds one category node whose children are the parametric shapes listed for that
        /// category name, each with its image from ParametricShapeManager, and appends it to the
        /// tree.
        /// </summary>
        private void SetupParametricShapeTree(string category, string categoryImage, bool startExpanded)
        {
            List<ParaTreeItem> treeItems = new List<ParaTreeItem>();

            var names = ParametricShapeManager.DisplayNames(category);
            foreach(var name in names)
            {
                var image = ParametricShapeManager.Image(name, true);
                var item = new ParaTreeItem(name, image);
                treeItems.Add(item);
            }

            var treeCategory = new ParaTreeCategory(category, categoryImage, treeItems);

            mTreeView.Items.Add(treeCategory);
        }
        #endregion

        #region property changed
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        #endregion

        #region events
        /// <summary>
        /// A drag starts only while the left button is held over a tree item. A parametric item is
        /// dragged as the object itself, while a database shape is wrapped in a DataObject.
        /// </summary>
        private void ItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (!(sender is TreeViewItem item))
            {
                return;
            }

            if (item.Header is ParaTreeItem paraItem)
            {
                DragDrop.DoDragDrop(this, paraItem, DragDropEffects.All);
                // Returning here stops a parametric item from also being tested as a database
                // shape.
                return;
            }

            if (item.Header is DB_Base shape)
            {
                DragDrop.DoDragDrop(this, new DataObject(shape), DragDropEffects.All);
            }
        }
        private void CreateShape(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TreeViewItem item))
            {
                return;
            }

            //if no grid is visible the shape needs one of its own
            bool noGridVisible = !GridManager.Manager.Grids.Any(g => g.IsVisible);

            // Both kinds of shape are created at position 0,0, and the flag tells the creator to
            // supply a grid when no existing grid is visible.
            if (item.Header is ParaTreeItem paraItem)
            {
                paraItem.CreateShape(0, 0, noGridVisible);
                return;
            }

            if (item.Header is DB_Base shape)
            {
                SB.Controller.AddShape(shape, 0, 0, noGridVisible);
            }
        }
        /// <summary>
        /// Imports the clipboard text as shapes into the clicked category; the category is
        /// re-expanded only when the controller reports success.
        /// </summary>
        private async void ImportShapesToCategoryClick(object sender, RoutedEventArgs e)
        {
            var c = GetSource<ShapeCategory>(e);

            if (c == null)
            {
                return;
            }

            //find the parent database
            var db = ShapeDatabase.DB.FindParentDatabase(c);
            // A category with no parent database has nowhere to store shapes, so nothing is
            // imported.
            if (db == null)
            {
                return;
            }

            //get the clipboard contents
            string data = Clipboard.GetText();

            //add the shapes
            if (SB.Controller.AddToDatabase(c, data))
            {
                //refresh the view
                await ExpandCategory(db.DatabaseName, c.DatabaseShapeCategory);
            }
        }
        /// <summary>
        /// Create a new shape in an already exsisting category
        /// </summary>
        private async void AddShape(object sender, System.Windows.RoutedEventArgs e)
        {
            // Builds a default shape of the category's contained type, gives it a unique name and
            // the category's database details, and lets the user edit it in a dialog. The result
            // is stored through the controller, and the new node is then selected.
            var c = GetSource<ShapeCategory>(e);

            if (c == null)
            {
                return;
            }

            //get the database
            var db = ShapeDatabase.DB.FindParentDatabase(c);

            if (db == null)
            {
                return;
            }

            //create a new shape
            var shape = ShapeDatabase.CreateDefaultShape(c.ContainedShapeType).ToBuilder();

            //check we were able to create a valid shape
            if (shape == null)
            {
                return;
            }

            //set the name of the shape
            var name = NameGenerator.Generate("new shape", c.Select(x => x.Name).ToList());
            shape.Name = name;
            // The database and category fields are filled before the dialog so the stored shape
            // lands in the clicked category.
            shape.IsCustom = db.IsCustom;
            shape.Database = db.DatabaseName;
            shape.DbCategory = c.DatabaseShapeCategory;
            //ask the user to modify it
            var newShape = ModifyShapeDialog.GetShape(shape);

            // A null result from the dialog means no shape was produced, so nothing is stored.
            if (newShape == null)
            {
                return;
            }
            //The dialog returns NULL if it failed for some reason
            if (SB.Controller.AddToDatabase(newShape) == false)
            {
                return;
            }

            //refresh the view
            await ExpandAndSelect(db.DatabaseName, c.DatabaseShapeCategory, shape.Name);

        }
        /// <summary>
        /// Asks for a new category description, with a name unique among the database's categories.
        /// It then adds the category through the controller and expands it.
        /// </summary>
        private async void AddCategory(object sender, System.Windows.RoutedEventArgs e)
        {
            var db = GetSource<SubShapeDatabase>(e);

            if (db == null)
            {
                return;
            }

            // The `as` cast yields null if the dialog returns anything other than a
            // CategoryDescription, and that null is handled the same way as a cancel.
            var desc =
                DescriptionDialog.GetCategoryDescription(
                    NameGenerator.Generate(
                        "new category",
                        db.Categories.Select(s => s.DatabaseShapeCategory).ToArray())) as ShapeDatabase.CategoryDescription;

            if (desc == null)
            {
                return;
            }

            var category = new ShapeCategory(
                desc.Name,
                desc.Image,
                desc.ShapeType);

            //add it to the database
            if (SB.Controller.AddToDatabase(db, category) == false)
            {
                return;
            }

            //refresh the item
            await ExpandCategory(db.DatabaseName, category.DatabaseShapeCategory);
        }
        /// <summary>
        /// Asks for a new database description, with a name unique among the existing databases,
        /// and hands it to the controller; this method does not touch the tree itself.
        /// </summary>
        private void AddDatabase(object sender, System.Windows.RoutedEventArgs e)
        {
            var desc = DescriptionDialog.GetDescription(
                NameGenerator.Generate(
                    "new database",
                    GetShapeDatabases().Select(s => s.DatabaseName).ToArray()));

            if (desc == null)
            {
                return;
            }

            SB.Controller.AddToDatabase(desc.Name, desc.Image);
        }
        /// <summary>
        /// Edit a shape in an already exsisting category
        /// </summary>
        private async void EditShape(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the clicked shape's builder in the edit dialog and passes both the old shape
            // and the edited one to the controller. The node is then selected again using the
            // builder's database, category and name.
            var sh = GetSource<DB_Base>(e);

            if (sh == null)
            {
                return;
            }

            //get the builder of the shape
            var builder = sh.ToBuilder();
            //ask the user to modify it
            var shape = ModifyShapeDialog.GetShape(builder);

            if (shape == null)
            {
                return;
            }

            //The dialog returns NULL if it failed for some reason
            if (SB.Controller.EditDatabase(sh, shape) == false)
            {
                return;
            }

            //refresh the item
            await ExpandAndSelect(builder.Database, builder.DbCategory, builder.Name);

        }
        /// <summary>
        /// After the category is edited, its node is looked up by the description's name, so a
        /// renamed category is still found and selected.
        /// </summary>
        private async void EditCategory(object sender, RoutedEventArgs e)
        {
            var c = GetSource<ShapeCategory>(e);

            if (c == null)
            {
                return;
            }

            //find the parent database
            var d = ShapeDatabase.DB.FindParentDatabase(c);
            if (d == null)
            {
                return;
            }

            //get a description from the user
            var desc = DescriptionDialog.GetCategoryDescription(c.DatabaseShapeCategory, c.Image, c.ContainedShapeType, "Edit Database Category");

            //if we have no description, return
            if (desc == null)
            {
                return;
            }

            if (SB.Controller.EditDatabase(c, desc) == false)
            {
                return;
            }

            var item = await ExpandDatabase(d.DatabaseName);

            if (item == null)
            {
                return;
            }

            // The search runs under the database node that ExpandDatabase has just opened.
            var dbItem = await GetCategory(desc.Name, item);

            Select(dbItem);
        }
        /// <summary>
        /// Edit a database item
        /// </summary>
        private async void EditDatabase(object sender, System.Windows.RoutedEventArgs e)
        {
            // Edits a database's name and image and then selects it by its new name. GetDatabase
            // only matches custom databases, so for any other database Select receives null and
            // nothing is selected.
            var db = GetSource<SubShapeDatabase>(e);

            if (db == null)
            {
                return;
            }

            //get a description from the user
            var desc = DescriptionDialog.GetDescription(db.DatabaseName, db.Image, "Edit Database Name");

            //if we have no description, return
            if (desc == null)
            {
                return;
            }

            if (SB.Controller.EditDatabase(db, desc) == false)
            {
                return;
            }

            var dbItem = await GetDatabase(desc.Name);

            Select(dbItem);
        }
        /// <summary>
        /// After a removal, the category the shape belonged to is expanded again so the user stays
        /// at the same place in the tree.
        /// </summary>
        private async void DeleteShape(object sender, System.Windows.RoutedEventArgs e)
        {
            var s = GetSource<DB_Base>(e);

            if (s == null)
            {
                return;
            }

            if (SB.Controller.RemoveFromDatabase(s) == false)
            {
                return;
            }

            //refresh the item
            await ExpandCategory(s.Database, s.DB_ShapeCategory);
        }
        /// <summary>
        /// Category and database removal leave any tree refresh to the controller and its change
        /// notifications.
        /// </summary>
        private void DeleteCategory(object sender, System.Windows.RoutedEventArgs e)
        {
            var c = GetSource<ShapeCategory>(e);

            if (c == null)
            {
                return;
            }

            SB.Controller.RemoveFromDatabase(c);
        }
        private void DeleteDatabase(object sender, System.Windows.RoutedEventArgs e)
        {
            var db = GetSource<SubShapeDatabase>(e);

            if (db == null)
            {
                return;
            }
            SB.Controller.RemoveFromDatabase(db);
        }
        private void ExportCategoryShapesClick(object sender, RoutedEventArgs e)
        {
            var c = GetSource<ShapeCategory>(e);

            if (c == null)
            {
                return;
            }

            //find the parent database
            var d = ShapeDatabase.DB.FindParentDatabase(c);
            if (d == null)
            {
                return;
            }

            // Print returns either the shape text or an error message, and the error flag decides
            // whether it is shown or copied.
            string data = ShapeText.Print(d, c, out bool error);

            if (error == true)
            {
                MainWindow.Message(data);
                return;
            }

            // The text goes onto the clipboard in plain text form, the same form that the import
            // handler reads back with GetText.
            Clipboard.SetData(DataFormats.Text, data);
            MainWindow.Message("The shape data is now on the clipboard, ready to paste.");

        }
        #endregion

        #region changing the menu
        /// <summary>
        /// Used to expand an item, wait for it to be generated, then select it in the view.
        /// It can take a while as it is recursive and the database is bloated
        /// </summary>
        private async Task<TreeViewItem> ExpandAndSelect(string database, string category, string shape)
        {
            //get the category
            var item = await ExpandCategory(database, category);

            if (item == null)
            {
                return null;
            }

            // The shape is found by name among the category's data items; when none matches, no
            // container is found and Select ignores the null.
            var dbItem = await GetTreeViewItem(
                item,
                item.Items.OfType<DB_Base>().Where(x => x.Name == shape).FirstOrDefault());

            Select(dbItem);

            return dbItem;
        }
        /// <summary>
        /// select a treeview item
        /// </summary>
        private static void Select(TreeViewItem item)
        {
            if (item == null)
            {
                return;
            }

            // Scrolling the item into view before selecting it makes sure the selection is
            // visible.
            item.BringIntoView();
            item.IsSelected = true;
        }
        /// <summary>
        /// Used to expand an item, wait for it to be generated. 
        /// It can take a while 
        /// </summary>
        private async Task<TreeViewItem> ExpandDatabase(string database)
        {
            // Setting IsExpanded makes WPF generate the child containers, and GetCategory then
            // waits for them.
            var db = await GetDatabase(database);

            if (db == null)
            {
                return null;
            }

            db.IsExpanded = true;

            return db;
        }
        /// <summary>
        /// Chains database expansion and category lookup; a null at either step ends the chain with
        /// null, which callers treat as nothing to select.
        /// </summary>
        private async Task<TreeViewItem> ExpandCategory(string database, string category)
        {
            //get the database
            var db = await ExpandDatabase(database);

            if (db == null)
            {
                return null;
            }

            //get the category
            var c = await GetCategory(category, db);

            if (c == null)
            {
                return null;
            }

            c.IsExpanded = true;

            return c;
        }
        #endregion

        #region private helpers
        /// <summary>
        /// The menu item's DataContext is the data object of the node that was right-clicked; the
        /// result is null when the source is not a MenuItem or the object is of another type.
        /// </summary>
        private T GetSource<T>(RoutedEventArgs e) where T : class
        {
            return (e.Source as MenuItem)?.DataContext as T;
        }
        private static Task<TreeViewItem> GetCategory(string category, TreeViewItem treeDB)
        {
            return GetTreeViewItem<ShapeCategory>(treeDB, x => x.DatabaseShapeCategory == category);
        }
        private Task<TreeViewItem> GetDatabase(string db)
        {
            // Only databases marked IsCustom are matched, so non-custom databases are never
            // returned here.
            return GetTreeViewItem<SubShapeDatabase>(this.mTreeView, x => x.IsCustom && x.DatabaseName == db);
        }
        /// <summary>
        /// Find a tree view item. Must be async to allow it to be drawn, then found
        /// </summary>
        private static async Task<TreeViewItem> GetTreeViewItem<T>(ItemsControl parent, Func<T, bool> search)
        {
            // The search runs over the parent's data items, not over the containers, and gives
            // null when nothing matches.
            var item = parent.Items.OfType<T>().FirstOrDefault(search);

            return await GetTreeViewItem(parent, item);
        }
        /// <summary>
        /// Find a tree view item. Must be async to allow it to be drawn, then found
        /// </summary>
        private static async Task<TreeViewItem> GetTreeViewItem(ItemsControl parent, object o)
        {
            // Polls every 5 ms until the parent has generated its item containers. Awaiting on the
            // UI thread lets layout run between checks, and there is no timeout, so a parent that
            // never finishes keeps this loop waiting.
            while (parent.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                await Task.Delay(5);
            }

            // ContainerFromItem gives the TreeViewItem that wraps the data object, or null when
            // the object has no container.
            var dbItem = parent.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItem;
            return dbItem;
        }
        #endregion

    }
}
