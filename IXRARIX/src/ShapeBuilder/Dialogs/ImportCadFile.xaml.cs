/*
 * Shows a modal window where the user picks CAD layers and sets import options, then returns the
 * chosen layer names with an immutable options snapshot. The constructor fills the bound layer
 * collection and puts a mutable option builder inside a single-object inspector. The OK handler
 * closes the window only when at least one layer is selected and the built options pass IsValid.
 * ShowDlg reads the selection and options after ShowDialog returns, and returns (null, null) for
 * any other way of closing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Ab3d.Utilities;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.UI.Inspector;
using IXRARIX.UI.Utilities;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.Core.Licensing;
using IXRARIX.Data;

namespace IXRARIX.ShapeBuilder.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportCadFile.xaml
    /// </summary>
    public partial class ImportCadFile : Window
    {

        /// <summary>
        /// The result is read from the window's controls after ShowDialog returns, so the list box
        /// selection and the inspector still hold what the user chose.
        /// </summary>
        public static (IEnumerable<string>, CadImportOptions) ShowDlg(Window owner, IBox3D bounds, IEnumerable<CadLayer> layers)
        {
            var dlg = new ImportCadFile(owner, bounds, layers);
            bool? result = dlg.ShowDialog();
            if (result != true) return (null, null);

            return dlg.GetResult();
        }

        private readonly ObservableCollection<CadLayer> mCadLayers = new ObservableCollection<CadLayer>();
        private ImportCadFile(Window owner, IBox3D bounds, IEnumerable<CadLayer> layers)
        {
            // DataContext points at this window so XAML bindings, such as the one to CadLayers,
            // resolve against it.
            DataContext = this;
            Owner = owner;
            InitializeComponent();
            // GetCadOptions casts back through exactly these two types, so swapping either the
            // inspector or the builder here breaks that cast.
            mGeneralOptionsInsp.Inspector = new SingleInspector(new CadImportOptionBuilder(bounds, StructuralSection.ParametricMaterial.Text));
            foreach (var layer in layers) CadLayers.Add(layer);
            mLayerListBox.Focus();
        }

        public ObservableCollection<CadLayer> CadLayers
        {
            get { return mCadLayers; }
        }

        private CadImportOptions GetCadOptions() => ((CadImportOptionBuilder)((SingleInspector)mGeneralOptionsInsp.Inspector).Single).ToImmutable();



        private (IEnumerable<string> names, CadImportOptions options) GetResult()
        {
            // This is a deferred query over SelectedItems, so the names are read only when the
            // caller enumerates them.
            var names = mLayerListBox.SelectedItems.OfType<CadLayer>().Select(l => l.LayerName);
            var builder = GetCadOptions();
            return (names, builder);
        }

        /// <summary>
        /// Returns null when the settings are acceptable and otherwise a warning text; IsValid
        /// follows the same convention, since OnOkayClick treats null as a pass.
        /// </summary>
        private string CheckDialogSetting()
        {
            if (mLayerListBox.SelectedItems.Count < 1) return "Please select one or more layer to import.";

            return GetCadOptions().IsValid();
        }

        private void OnOkayClick(object sender, RoutedEventArgs e)
        {
            string check = CheckDialogSetting();
            if (check != null)
            {
                Core.Utility.MessageBoxLink.ShowWarning(check, Product.Information.Name);
                return;
            }
            // Setting DialogResult closes the modal window, and ShowDialog then returns this
            // value.
            DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
