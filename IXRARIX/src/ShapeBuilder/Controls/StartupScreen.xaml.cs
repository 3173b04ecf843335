using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Controls;
using IXRARIX.UI.Utilities;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// Interaction logic for StartupScreen.xaml
    /// </summary>
    public partial class StartupScreen : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// This class binds to the list box items
        /// </summary>
        private readonly ObservableCollection<RecentFileItem> mRecentFileList;
        /// <summary>
        /// Built once in the constructor. The recent list, by contrast, is refilled on every
        /// Loaded.
        /// </summary>
        private readonly ObservableCollection<RecentFileItem> mExampleFileList;

        /// <summary>
        /// Preference for whether to show the start up screen
        /// </summary>
        private bool? mShowStartupScreenPreference;

        /// <summary>
        /// Used for event fire for preference chagnes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public StartupScreen()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this control's
            // properties.
            DataContext = this;

            // Initialize members
            mRecentFileList = new ObservableCollection<RecentFileItem>();
            // The example list must exist before InitializeComponent binds to ExampleFileList.
            mExampleFileList = SetupExampleFiles();

            InitializeComponent();

            // To update the properties to the current preference
            Loaded += StartupScreen_Loaded;
        }

        /// <summary>
        /// The list of recent files
        /// </summary>
        public ObservableCollection<RecentFileItem> RecentFileList
        {
            get { return mRecentFileList; }
        }

        /// <summary>
        /// The list of example files
        /// </summary>
        public ObservableCollection<RecentFileItem> ExampleFileList
        {
            get { return mExampleFileList; }
        }

        /// <summary>
        /// Preference for whether to show the start up screen
        /// </summary>
        public bool? ShowStartupScreenPreference
        {
            get { return mShowStartupScreenPreference; }

            // Raises no change notification. StartupScreen_Loaded raises it explicitly after
            // assigning.
            set { mShowStartupScreenPreference = value; }
        }

        /// <summary>
        /// To update the properties to the current preference
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void StartupScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // Read again on every load so the check box follows preference changes made elsewhere.
            ShowStartupScreenPreference = SB.Controller.Preferences.ShowStartup;
            OnPropertyChanged("ShowStartupScreenPreference");

            // Update the recent file list
            UpdateRecentFileList();
            // Loaded can fire more than once when the control re-enters the visual tree. The Clear
            // calls in both helpers stop duplicate entries.
            SetupExampleProjects();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as ListBox;
            // Clearing the selection below re-enters this handler with no selected item, which
            // returns here.
            if (!(list?.SelectedItem is RecentFileItem item))
            {
                return;
            }

            // Open the selected project
            SB.Controller.OpenProject(item.FilePath);

            // This item shouldn't appear to be selected
            list.SelectedItem = null;
        }

        /// <summary>
        /// The preference check boxes change
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            var check = sender as CheckBox;
            if (check == null)
            {
                return;
            }

            // An indeterminate (null) check state leaves the stored preference unchanged.
            if (check.IsChecked != null)
            {
                SB.Controller.Preferences.ShowStartup = (bool)check.IsChecked;
            }
        }

        /// <summary>
        /// The file browse button has been clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void BrowseButtonClick(object sender, RoutedEventArgs e)
        {
            SB.Controller.OpenProject();
        }

        /// <summary>
        /// The blank button has been clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void BlankButtonClick(object sender, RoutedEventArgs e)
        {
            // The wait cursor lasts only until UpdateCursor restores the normal cursor after the
            // project is created.
            Mouse.SetCursor(Cursors.Wait);
            SB.Controller.NewProject();
            Mouse.UpdateCursor();
        }

        /// <summary>
        /// The import button has been clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void ImportDXFButtonClick(object sender, RoutedEventArgs e)
        {
            // Reached through the parent Grid. If the control is hosted elsewhere, a new project
            // is still created but the import is skipped.
            var mainWindow = (Parent as Grid)?.Parent as MainWindow;

            Mouse.SetCursor(Cursors.Wait);
            // The project is created before importing so the drawing goes into a fresh project.
            SB.Controller.NewProject();
            mainWindow?.OnImportDXFDWG(null, null);
            Mouse.UpdateCursor();
        }

        /// <summary>
        /// Opens the ShapeBuilder training videos.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrainingVideoClick(object sender, RoutedEventArgs e)
        {
            UICommands.ViewTraining.Execute(null, this);
        }
        
        /// <summary>
        /// Updates the recent file list.
        /// </summary>
        public void UpdateRecentFileList()
        {
            // The same collection instance is cleared and refilled, so the bound list box keeps
            // its binding and picks up the changes.
            RecentFileList.Clear();
            foreach (RecentFileItem item in SB.Controller.RecentFiles.Items())
            {
                RecentFileList.Add(item);
            }
        }
        /// <summary>
        /// Constructs ExampleFiles list recent file items, last path folder matches .sbf files
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<RecentFileItem> SetupExampleFiles()
        {
            return RecentFileExtensions.SetupExampleFiles(".sbf");
        }
        /// <summary>
        /// Setups the buttons to open example projects from the list of placed example projects in their example folders.
        /// Each corresponds to an Example File in the ExampleFiles list.
        /// </summary>
        private void SetupExampleProjects()
        {
            mExampleProjWrapPanel.Children.Clear();
            foreach (RecentFileItem item in ExampleFileList)
            {
                var button =
                    StartupUtilities.CreateGrid(item, ExampleFileButtonClick);

                mExampleProjWrapPanel.Children.Add(button);
            }
        }
        
        /// <summary>
        /// Open an example project when its button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ExampleFileButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is StartupUtilities.ExampleButton button)
            {
                // Examples open with isTemplate set, unlike recent files, which go through
                // OpenProject with the path alone.
                SB.Controller.OpenProject(button.Item.FilePath, isTemplate:true);
            }
        }
        
        /// <summary>
        /// The property has changed
        /// </summary>
        /// <param name="propertyName">The property's name</param>
        private void OnPropertyChanged(string propertyName = null)
        {
            // A null name tells WPF bindings that every property may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
