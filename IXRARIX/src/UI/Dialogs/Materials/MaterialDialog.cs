using System.Linq;
using System.Windows.Controls;
using IXRARIX.Data.Materials;

namespace IXRARIX.UI.Dialogs.Materials
{
    /// <summary>
    /// Lets the user pick a material of the material database.
    /// </summary>
    public static class MaterialDialog
    {
        /// <summary>
        /// The chosen material (current selected at the start); null when cancelled.
        /// </summary>
        public static Material Show(Material current)
        {
            var list = new ListBox
            {
                ItemsSource = MaterialDatabase.DB.Materials.OrderBy(m => m.Database).ThenBy(m => m.Kind).ThenBy(m => m.Name).ToList(),
                DisplayMemberPath = nameof(Material.Path),
                SelectedItem = current
            };
            list.ScrollIntoView(current);
            return PickDialog.Show("Material", list) ? list.SelectedItem as Material : null;
        }
    }
}
