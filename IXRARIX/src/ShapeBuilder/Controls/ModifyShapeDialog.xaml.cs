using System.Linq;
using System.Windows;
using System.Collections.Generic;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.Data.Shapes.Database.Builders;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Inspector;

using static
IXRARIX.Core.Utility.MessageBoxLink;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// A dialog which allows the user to select dimension properties for a shape.
    /// </summary>
    public partial class ModifyShapeDialog : Window
    {
        /// <summary>
        /// Displays a dialog as a modal window which allows the user to enter the dimensions
        /// for a new database shape.
        /// </summary>
        /// <param name="initial">The default values.</param>
        /// <returns>null if the user canceled or some database shape.</returns>
        public static DB_Base GetShape(DB_BaseBuilder initial)
        {
            var dlg = new ModifyShapeDialog(initial);

            // Return the shape if the user confirmed.  Else return null if canceled.
            return (dlg.ShowDialog() == true) ? dlg.GetShape().Item : null;
        }

        /// <summary>
        /// Sets up the dialog with the initial values.
        /// </summary>
        /// <param name="initial">The initial values for the dim properties.</param>
        private ModifyShapeDialog(DB_BaseBuilder initial) : base()
        {
            // Set up the window properties.
            this.Owner = Application.Current.MainWindow;
            this.Title = "Modify Shape Properties";
            this.InitializeComponent();

            this.mInsp.Inspector = new Insp(builder: initial);
        }

        /// <summary>
        /// Uses the current selection to get the database shape object.
        /// </summary>
        /// <returns>The database shape, or the error.</returns>
        private Return<DB_Base> GetShape()
        {
            // This relies on Insp deriving from SingleInspector<DB_BaseBuilder>.
            return ((SingleInspector<DB_BaseBuilder>) this.mInsp.Inspector).Single.ToShape();
        }

        /// <summary>Event Handler: OK button pressed.</summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">Routed Event Args.</param>
        private void OKClick(object sender, RoutedEventArgs e)
        {
            var shape = this.GetShape();
            // An invalid shape keeps the dialog open and only shows the error.
            if (shape.Error != null)
            {
                ShowWarning(shape.Error, Product.Information.Name);
                return;
            }
            this.DialogResult = true;
        }

        /// <summary> 
        /// Event Handler: Cancel button pressed.</summary>
        /// <param name="sender">The control that triggered the event.</param>
        /// <param name="e">Routed Event Args.</param>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private class Insp : SingleInspector<DB_BaseBuilder>
        {
            public Insp(DB_BaseBuilder builder) : base(builder)
            { }

            protected override List<string> CustomCategoryOrder(IEnumerable<string> categoryNames)
            {
                return categoryNames.OrderBy(x => x, CatOrder.Instance).ToList();
            }

            private class CatOrder : IComparer<string>
            {
                private CatOrder()
                { }

                public static CatOrder Instance { get; } = new CatOrder();

                /// <summary>
                /// Puts "Database Path", "Dimensions" and "Derived Dimensions" first, in that
                /// order. All other names compare equal, and OrderBy is stable, so they keep their
                /// incoming order. Example: [Other, Dimensions, Database Path] gives [Database
                /// Path, Dimensions, Other].
                /// </summary>
                public int Compare(string x, string y)
                {
                    if (x == y) return 0;
                    int? resolve;
                    if ((resolve = Resolve("Database Path")).HasValue) return resolve.Value;
                    if ((resolve = Resolve("Dimensions")).HasValue) return resolve.Value;
                    if ((resolve = Resolve("Derived Dimensions")).HasValue) return resolve.Value;
                    return 0;
                    // A -> -1 if matching
                    // B -> +1 if matching
                    int? Resolve(string cat)
                    {
                        if (x == cat) return -1;
                        if (y == cat) return 1;
                        return null;
                    }
                }
            }

            #region Overrides

            public override void ShowDialog(string propertyName)
            {
                // The "CalculateFromDimensions" action only works for design builders. It derives
                // the properties from the dimensions and reports any error as a message. The base
                // handler is not called.
                if (propertyName == "CalculateFromDimensions")
                    if (this.Single is DB_BaseDesignBuilder p)
                        if (p.CalculateProperties() is string error)
                            MainWindow.Message(error);

                // Refreshes in every case, so the grid shows any values that were recalculated.
                this.Refresh();
            }

            #endregion
        }
    }
}
