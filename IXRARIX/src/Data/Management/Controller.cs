using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRARIX.Core.Licensing;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Preferences;
using IXRARIX.Data.Shapes.Database;

namespace IXRARIX.Data.Management
{
    /// <summary>
    /// The application shell: the life of the open project (new, open, save, close), the commands that
    /// change it with their undo and redo, selection, and the messages to the UI. A product derives from
    /// it and supplies its project, changes, file format and settings.
    /// </summary>
    public abstract class Controller<TProject, TChange>
        where TProject : class, IProject<TChange>
        where TChange : class, IChange
    {
        private const int MaxUndoSteps = 100;

        protected TProject mCurrentProject;
        protected IMessageBroadcaster<TChange> mUI;
        protected readonly ProjectFile mProjectFile;
        protected readonly UserMetrics mUserMetrics = new UserMetrics();

        private RecentFileList mRecentFiles;
        private bool mIsModified;
        private volatile bool mDatabasesLoaded;

        /// <summary>
        /// Each step holds the title of a command and the project as it was on the other side of it.
        /// </summary>
        private readonly List<KeyValuePair<string, byte[]>> mUndoSteps = new List<KeyValuePair<string, byte[]>>();
        private readonly List<KeyValuePair<string, byte[]>> mRedoSteps = new List<KeyValuePair<string, byte[]>>();

        /// <summary>
        /// A null description gives "(product) Project".
        /// </summary>
        protected Controller(string fileExtension, string fileDescription)
        {
            mProjectFile = new ProjectFile(fileExtension, fileDescription ?? ProductName + " Project");
        }

        #region Product

        public static string ProductName => Product.Information.Name;

        public static string MajorVersion => Product.Information.Major.ToString();

        #endregion

        #region Overrides

        protected abstract TProject MakeProject();

        protected abstract TChange MakeProjectChange();

        protected abstract TChange MakeDataChange();

        protected abstract TChange MakeSaveChange();

        /// <summary>
        /// Loads what the program needs before any project; false stops the start.
        /// </summary>
        protected abstract bool InitializeData();

        protected abstract LaunchAction ProcessCommandLine(string[] args);

        /// <summary>
        /// Reads the file into mCurrentProject; null on success, else the reason.
        /// </summary>
        protected abstract string Read(BinaryReader stream);

        protected abstract void Write(BinaryWriter stream, bool writeLayout, int filter = -1);

        protected abstract void Write(TProject project, BinaryWriter stream, bool writeLayout);

        protected abstract void LoadSettings();

        protected abstract void SaveSettings();

        protected abstract string GetLastOpenPath();

        protected abstract void SetLastOpenPath(string defaultPath);

        #endregion

        #region Start-up

        public void SetUI(IMessageBroadcaster<TChange> ui)
        {
            Debugging.AssertObject(ui, "ui sent to SetUI");
            mUI = ui;
        }

        /// <summary>
        /// Initialises the program's data, then acts on the command line; Exit when the data failed.
        /// </summary>
        public LaunchAction Startup(string[] args)
        {
            Debugging.AssertObject(mUI, "SetUI must come before Startup");
            Log.Information("Starting " + Product.Information.ProductBuild);
            if (!InitializeData())
            {
                return LaunchAction.Exit;
            }
            mRecentFiles = new RecentFileList(ProductName, MajorVersion);
            mRecentFiles.Load();
            return ProcessCommandLine(args);
        }

        /// <summary>
        /// True when there is no error; an error is logged and shown.
        /// </summary>
        protected bool CheckErrors(string error)
        {
            if (error == null)
            {
                return true;
            }
            BroadcastFailure(error);
            return false;
        }

        public bool DatabasesLoaded => mDatabasesLoaded;

        /// <summary>
        /// Loads the shape databases in the background; the UI hears a data change when they are in.
        /// </summary>
        protected Task LoadShapesAsync()
        {
            return ShapeDatabase.LoadDatabaseAsync().ContinueWith(task =>
            {
                string error = task.IsFaulted ? task.Exception.InnerException.Message : task.Result;
                mDatabasesLoaded = error == null;
                if (CheckErrors(error))
                {
                    BroadcastChangeMessage(MakeDataChange());
                }
            });
        }

        /// <summary>
        /// An unhandled exception: the open project goes to the crash-recovery file and the report is
        /// written.
        /// </summary>
        public void ReportCrash(Exception exception)
        {
            if (IsProjectOpen)
            {
                RecoveryFile.Instance.Save(mProjectFile.FileExtension, stream => Write(mCurrentProject, stream, false));
            }
            CrashHandler.SilentCrashReport(Product.Information.ProductBuild + " crashed", exception);
        }

        public RecentFileList RecentFiles => mRecentFiles;

        #endregion

        #region Project file

        public bool IsProjectOpen => mCurrentProject != null;

        /// <summary>
        /// The file name of the open project; null while it is untitled.
        /// </summary>
        public string CurrentFileName => mProjectFile.CurrentName;

        /// <summary>
        /// Empty while the project is untitled.
        /// </summary>
        public string FullFileNameAndPath => mProjectFile.FullPath ?? string.Empty;

        public bool NewProject()
        {
            if (IsProjectOpen && !CloseProject())
            {
                return false;
            }
            Log.Information("New project");
            mCurrentProject = MakeProject();
            mProjectFile.SetFile(null);
            ResetHistory();
            BroadcastChangeMessage(MakeProjectChange());
            return true;
        }

        /// <summary>
        /// Opens a project file, after closing the open project; with no file name the user picks one.
        /// loadUILayout false leaves out the window layout stored in the file; a silent open asks nothing
        /// (the open project is closed unsaved) and only logs a failure; a template opens untitled and
        /// stays out of the recent files.
        /// </summary>
        public bool OpenProject(string fileName = null, bool loadUILayout = true, bool addToRecentFiles = true, bool silent = false, bool isTemplate = false)
        {
            fileName = fileName ?? AskFileName(false);
            if (fileName == null)
            {
                return false;
            }
            Log.Information("Open project " + fileName);
            byte[] data;
            try
            {
                data = File.ReadAllBytes(fileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return OpenFailed(fileName, e.Message, silent);
            }
            if (!CloseProject(silent ? ProjectFile.CloseOption.SilentForceClose : ProjectFile.CloseOption.AskToSave))
            {
                return false;
            }
            mCurrentProject = MakeProject();
            string error = ReadProject(data, loadUILayout);
            if (error != null)
            {
                mCurrentProject.BlastAllWork();
                mCurrentProject = null;
                mProjectFile.SetFile(null);
                BroadcastChangeMessage(MakeProjectChange());
                return OpenFailed(fileName, error, silent);
            }
            mProjectFile.SetFile(isTemplate ? null : fileName);
            if (!isTemplate)
            {
                Remember(fileName, addToRecentFiles);
            }
            ResetHistory();
            mCurrentProject.RestartAllWork();
            BroadcastChangeMessage(MakeProjectChange());
            return true;
        }

        private bool OpenFailed(string fileName, string error, bool silent)
        {
            error = "Unable to open " + fileName + ": " + error;
            Log.Warning(error);
            if (!silent)
            {
                mUI.BroadcastFailure(error);
            }
            return false;
        }

        /// <summary>
        /// Saves to the project's file, or asks for one while the project is untitled.
        /// </summary>
        public bool SaveProject()
        {
            return SaveProjectAs(mProjectFile.FullPath);
        }

        /// <summary>
        /// Saves the project, with its window layout, under a new name; with no name the user picks one.
        /// </summary>
        public bool SaveProjectAs(string fileName = null)
        {
            if (!IsProjectOpen)
            {
                return false;
            }
            fileName = fileName ?? AskFileName(true);
            if (fileName == null)
            {
                return false;
            }
            fileName = mProjectFile.WithExtension(fileName);
            Log.Information("Save project " + fileName);
            try
            {
                using (var stream = new BinaryWriter(File.Create(fileName)))
                {
                    Write(stream, true);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                BroadcastFailure("Unable to save " + fileName + ": " + e.Message);
                return false;
            }
            mProjectFile.SetFile(fileName);
            mIsModified = false;
            Remember(fileName, true);
            BroadcastChangeMessage(MakeSaveChange());
            return true;
        }

        /// <summary>
        /// False when the user cancelled, or the save they asked for failed; the project then stays open.
        /// </summary>
        public bool CloseProject(ProjectFile.CloseOption option = ProjectFile.CloseOption.AskToSave)
        {
            if (!IsProjectOpen)
            {
                return true;
            }
            if (option == ProjectFile.CloseOption.AskToSave && mIsModified)
            {
                int? answer = mUI.AskMultipleChoice("Save the changes to " + (CurrentFileName ?? "Untitled") + "?", new[] { "Save", "Don't Save" });
                if (answer == null || (answer == 0 && !SaveProject()))
                {
                    return false;
                }
            }
            Log.Information("Close project");
            mCurrentProject.BlastAllWork();
            mCurrentProject = null;
            mProjectFile.SetFile(null);
            ResetHistory();
            BroadcastChangeMessage(MakeProjectChange());
            return true;
        }

        private void Remember(string fileName, bool addToRecentFiles)
        {
            if (addToRecentFiles)
            {
                mRecentFiles?.Add(fileName);
            }
            SetLastOpenPath(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            SaveSettings();
        }

        /// <summary>
        /// The file the user picks in the open or save dialog, starting in the last folder used; null
        /// when cancelled.
        /// </summary>
        private string AskFileName(bool save)
        {
            LoadSettings();
            mProjectFile.DefaultPath = GetLastOpenPath();
            Microsoft.Win32.FileDialog dialog = save ? new Microsoft.Win32.SaveFileDialog() : new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = mProjectFile.Filter;
            dialog.DefaultExt = mProjectFile.FileExtension;
            dialog.InitialDirectory = mProjectFile.DefaultPath;
            dialog.FileName = CurrentFileName ?? string.Empty;
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// Reads a whole project file into mCurrentProject; a file that does not read is an error, not a
        /// crash.
        /// </summary>
        private string ReadProject(byte[] data, bool loadUILayout)
        {
            IMessageBroadcaster<TChange> ui = mUI;
            try
            {
                if (!loadUILayout)
                {
                    mUI = new LayoutlessUI(ui);
                }
                using (var stream = new BinaryReader(new MemoryStream(data)))
                {
                    return Read(stream);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e.ToString());
                return e.Message;
            }
            finally
            {
                mUI = ui;
            }
        }

        private byte[] Snapshot()
        {
            using (var memory = new MemoryStream())
            {
                using (var stream = new BinaryWriter(memory))
                {
                    Write(mCurrentProject, stream, false);
                }
                return memory.ToArray();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs a change of the project: the UI is busy meanwhile (expectLong for a long one), a change
        /// with an error is shown and undone by restarting the analysis, and a good one is broadcast and
        /// can be undone unless its level is Reporting.
        /// </summary>
        protected bool Command(UndoRedoLevel level, string title, Func<TChange> operation, bool expectLong = false)
        {
            Debugging.AssertObject(mCurrentProject, "no project for " + title);
            Log.Information("Start Command: " + title);
            byte[] before = level == UndoRedoLevel.Reporting ? null : Snapshot();
            TChange change;
            mUI.BroadcastBusy(expectLong);
            try
            {
                change = operation();
            }
            finally
            {
                mUI.BroadcastReady();
            }
            mUserMetrics.CountCommand(title);
            if (change.HasError)
            {
                if (before != null)
                {
                    mCurrentProject.RestartAllWork();
                }
                BroadcastFailure(title + ": " + change.ErrorMsg);
                return false;
            }
            if (before != null)
            {
                Push(mUndoSteps, title, before);
                mRedoSteps.Clear();
            }
            mIsModified = true;
            BroadcastChangeMessage(change);
            return true;
        }

        protected bool Command<T1>(UndoRedoLevel level, string title, Func<T1, TChange> operation, T1 a1, bool expectLong = false)
        {
            return Command(level, title, () => operation(a1), expectLong);
        }

        protected bool Command<T1, T2>(UndoRedoLevel level, string title, Func<T1, T2, TChange> operation, T1 a1, T2 a2, bool expectLong = false)
        {
            return Command(level, title, () => operation(a1, a2), expectLong);
        }

        protected bool Command<T1, T2, T3>(UndoRedoLevel level, string title, Func<T1, T2, T3, TChange> operation, T1 a1, T2 a2, T3 a3, bool expectLong = false)
        {
            return Command(level, title, () => operation(a1, a2, a3), expectLong);
        }

        protected bool Command(string title, Func<TChange> operation, bool expectLong = false)
        {
            return Command(UndoRedoLevel.Analysis, title, operation, expectLong);
        }

        protected bool Command<T1>(string title, Func<T1, TChange> operation, T1 a1, bool expectLong = false)
        {
            return Command(UndoRedoLevel.Analysis, title, () => operation(a1), expectLong);
        }

        protected bool Command<T1, T2>(string title, Func<T1, T2, TChange> operation, T1 a1, T2 a2, bool expectLong = false)
        {
            return Command(UndoRedoLevel.Analysis, title, () => operation(a1, a2), expectLong);
        }

        #endregion

        #region Undo and redo

        /// <summary>
        /// Titles of the commands that can be undone, newest first.
        /// </summary>
        public IEnumerable<string> UndoItems => mUndoSteps.Select(s => s.Key).Reverse().ToList();

        public IEnumerable<string> RedoItems => mRedoSteps.Select(s => s.Key).Reverse().ToList();

        /// <summary>
        /// Undoes the newest count commands.
        /// </summary>
        public bool Undo(int count = 1)
        {
            return Step(mUndoSteps, mRedoSteps, count, "Undo");
        }

        public bool Redo(int count = 1)
        {
            return Step(mRedoSteps, mUndoSteps, count, "Redo");
        }

        /// <summary>
        /// Takes count steps off from, putting the state each one leaves onto to, and puts the project
        /// back as the last step held it.
        /// </summary>
        private bool Step(List<KeyValuePair<string, byte[]>> from, List<KeyValuePair<string, byte[]>> to, int count, string what)
        {
            if (!IsProjectOpen || count < 1 || from.Count < count)
            {
                return false;
            }
            byte[] state = Snapshot();
            for (int i = 0; i < count; i++)
            {
                var step = from[from.Count - 1];
                from.RemoveAt(from.Count - 1);
                Log.Information(what + ": " + step.Key);
                Push(to, step.Key, state);
                state = step.Value;
            }
            TProject previous = mCurrentProject;
            previous.StopAllWork();
            mCurrentProject = MakeProject();
            string error = ReadProject(state, false);
            Debugging.AssertCondition(error == null, what + " read back its own project: " + error);
            previous.BlastAllWork();
            mCurrentProject.RestartAllWork();
            mIsModified = true;
            BroadcastChangeMessage(MakeDataChange());
            return true;
        }

        private static void Push(List<KeyValuePair<string, byte[]>> steps, string title, byte[] state)
        {
            steps.Add(new KeyValuePair<string, byte[]>(title, state));
            if (steps.Count > MaxUndoSteps)
            {
                steps.RemoveAt(0);
            }
        }

        private void ResetHistory()
        {
            mUndoSteps.Clear();
            mRedoSteps.Clear();
            mIsModified = false;
        }

        #endregion

        #region Selection

        public void ChangeSelection(BaseData item)
        {
            BroadcastChangeMessage(mCurrentProject.ChangeSelection(item, mUI.IsControlKeyDown, mUI.IsShiftKeyDown));
        }

        public void ChangeSelection(IEnumerable<BaseData> items)
        {
            BroadcastChangeMessage(mCurrentProject.ChangeSelection(items, mUI.IsControlKeyDown));
        }

        public void UnselectAll()
        {
            BroadcastChangeMessage(mCurrentProject.UnselectAllData());
        }

        #endregion

        #region Messages

        protected void BroadcastChangeMessage(TChange change)
        {
            mUI.BroadcastChangeMessage(change);
        }

        protected void BroadcastBusy(bool expectLong = false)
        {
            mUI.BroadcastBusy(expectLong);
        }

        protected void BroadcastReady()
        {
            mUI.BroadcastReady();
        }

        protected void BroadcastFailure(string message)
        {
            Log.Warning(message);
            mUI.BroadcastFailure(message);
        }

        /// <summary>
        /// The UI while a project is read without its window layout: the layout is left unread (it is
        /// the last thing in a file), everything else goes to the real UI.
        /// </summary>
        private class LayoutlessUI : IMessageBroadcaster<TChange>
        {
            private readonly IMessageBroadcaster<TChange> mUI;

            public LayoutlessUI(IMessageBroadcaster<TChange> ui)
            {
                mUI = ui;
            }

            public void ReadUI(BinaryReader stream)
            {
            }

            public void WriteUI(BinaryWriter stream) => mUI.WriteUI(stream);
            public void BroadcastChangeMessage(TChange change) => mUI.BroadcastChangeMessage(change);
            public void BroadcastFailure(string message) => mUI.BroadcastFailure(message);
            public void BroadcastBusy(bool expectLong) => mUI.BroadcastBusy(expectLong);
            public void BroadcastReady() => mUI.BroadcastReady();
            public bool IsControlKeyDown => mUI.IsControlKeyDown;
            public bool IsShiftKeyDown => mUI.IsShiftKeyDown;
            public bool IsVisibleForDelete(BaseData dataItem) => mUI.IsVisibleForDelete(dataItem);
            public void ShowPreferencesUI(UserPreferences prefs, UserPreferences settings) => mUI.ShowPreferencesUI(prefs, settings);
            public void BroadcastMessage(string format, params object[] args) => mUI.BroadcastMessage(format, args);
            public bool AskQuestion(string format, params object[] args) => mUI.AskQuestion(format, args);
            public int? AskMultipleChoice(string question, string[] options) => mUI.AskMultipleChoice(question, options);
        }

        #endregion
    }
}
