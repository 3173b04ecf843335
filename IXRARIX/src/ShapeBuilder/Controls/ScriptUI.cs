/*
 * Connects the scripting engine to the main window. Launch opens one modeless window hosting a
 * ScriptConsole bound to an SBScript that holds this object. The explicit IScriptUI members route
 * script requests to dialogs, UI commands and the main window's views. mWindow tracks the open
 * console: it is cleared on closing so a later Launch can open a new one, and a project change
 * closes it when no project is open.
 */
using System.ComponentModel;
using System.Windows;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.Materials;
using IXRARIX.Data.Shapes.Database;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.UI.Dialogs.Materials;
using IXRARIX.UI.Dialogs.Shapes;
using IXRARIX.UI.Scripting;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// The AddIn to the ParentController to get Scripting support
    /// </summary>
    public class ScriptUI : IScriptUI
    {
        /// <summary>
        /// Serves as owner of the console window and as the target for the UI commands.
        /// </summary>
        private readonly MainWindow mParent;

        /// <summary>
        /// Null whenever no console window is open.
        /// </summary>
        private Window mWindow;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent"></param>
        public ScriptUI(MainWindow parent)
        {
            mParent = parent;
            mWindow = null;
        }

        #region Public Methods

        /// <summary>
        /// Handles project changes.
        /// </summary>
        /// <param name="change"></param>
        public void OnChange(Change change)
        {
            // Closes any open console once the project has been closed.
            if (!SB.Controller.IsProjectOpen)
            {
                mWindow?.Close();
            }
        }

        /// <summary>
        /// Handles script errors.
        /// </summary>
        public void OnError()
        {
            (mWindow?.Content as ScriptConsole)?.OnError();
        }

        /// <summary>
        /// Launches the script window.
        /// </summary>
        public void Launch()
        {
            // Allows only one console at a time; a second Launch does nothing.
            if (mWindow != null)
            {
                return;
            }

            mWindow = new Window
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = mParent,
                Height = 600,
                Width = 800,
                Content = new ScriptConsole(new SBScript(this))
            };

            // Handle closings.
            mWindow.Closing += W_Closing;

            // Show the window.
            mWindow.Show();
        }

        private void W_Closing(object sender, CancelEventArgs e)
        {
            // Unhooks the handler and clears the field so that the next Launch creates a fresh
            // window.
            mWindow.Closing -= W_Closing;
            mWindow = null;
        }

        #endregion

        #region  IScriptUI Methods

        string IScriptUI.ImportDXF(string path, CadImportOptions options,
            string layer)
        {
            // A non-null layer is wrapped with SequenceOne; a null layer is passed on as null.
            return SBCadUtility.ImportDxf(path, options,
                layer != null ? layer.SequenceOne() : null);
        }

        string IScriptUI.PickMaterial()
        {
            // Returns null when the dialog yields no material.
            Material material = MaterialDialog.Show(null);
            return material?.Path;
        }

        void IScriptUI.ZoomExtents()
        {
            mParent.TabbedWindowFrame?.ZoomWindowToAll();
        }

        void IScriptUI.GenerateDimensions()
        {
            UICommands.GenerateDimensions.Execute(null, mParent);
        }

        void IScriptUI.AddBasicReport()
        {
            UICommands.ReportBasicProject.Execute(null, mParent);
        }

        string IScriptUI.ExportReport(string path)
        {
            return mParent.TabbedWindowFrame.mReportView.SaveAsPDF(path);
        }

        string IScriptUI.PickDatabaseSection()
        {
            var section = ShapeDialog.Show(null);
            return section?.Path;
        }

        string IScriptUI.QuickResults()
        {
            return QuickReport.TextResults;
        }

        void IScriptUI.ExportResults(string path)
        {
            // Targets Application.Current.MainWindow, not mParent, and passes the path as the
            // command parameter.
            UICommands.ExportResultsText.Execute(path, Application.Current.MainWindow);
        }

        #endregion
    }
}
