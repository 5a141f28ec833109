/*
 * Hosts a WPF window that edits one set of bulk file processing settings, keeps a list of folders,
 * and runs ChoFileFolderProcessor over each listed folder on a background thread, with an undo
 * pass afterwards. The settings object is wrapped in a bindable config object that serves as the
 * DataContext, and its events keep the IsDirty flag in step with edits and reloads. Worker threads
 * only flip shared fields such as _isRunning, _isUndoRunning, _cancelOps and _undoFilePath. A
 * one-second DispatcherTimer polls those fields to enable or disable the controls. Settings are
 * saved to and loaded from .blk XML files, and New, Open and Close first ask about unsaved changes
 * through SaveSettings().
 */
using Cinchoo.Core;
using Cinchoo.Core.Configuration;
using Cinchoo.Core.Diagnostics;
using Cinchoo.Core.Reflection;
using Cinchoo.Core.WPF;
using Cinchoo.Core.Win32.Dialogs;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;

using MahApps.Metro.Controls;

namespace ChoBulkFileProcessor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region Instance Members (Private)
        /// <summary>
        /// Holds the window title before the version suffix is added, so message boxes show the
        /// plain title.
        /// </summary>
        private readonly string Caption;
        /// <summary>
        /// Set from the undo manager when a run ends, and cleared when a new run starts or an undo
        /// succeeds. The timer enables Undo only while this names an existing file.
        /// </summary>
        private string _undoFilePath;
        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Captured in MyWindow_Loaded; SetStatusMsg compares the current thread with it to decide
        /// whether to marshal to the dispatcher.
        /// </summary>
        private Thread _mainUIThread;
        private Thread _fileNameProcessThread;
        private Thread _undoProcessThread;
        private ChoAppSettings _appSettings;
        /// <summary>
        /// Set by both the run thread and the undo thread, and read by the timer and Window_Closing
        /// to lock the UI or warn on close.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Tells btnStop_Click whether the undo thread or the run thread is the one to abort.
        /// </summary>
        private bool _isUndoRunning;
        private bool _isDirty;
        private string _settingsFilePath;
        private bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>
        /// Assigning a path also clears IsDirty, so choosing a file counts as being in sync with
        /// it. The constructor, Open and Save As all rely on this.
        /// </summary>
        public string SettingsFilePath
        {
            get { return _settingsFilePath; }
            private set
            {
                _settingsFilePath = value;
                IsDirty = false;
            }
        }

        private ChoFileFolderProcessor _undoFileProcessor;
        private ChoFileFolderProcessor _fileProcessor;

        /// <summary>
        /// Becomes true only in ContentRendered, which keeps txtPlugInsFolder_LostFocus from
        /// prompting while the window is still being set up.
        /// </summary>
        private bool _wndLoaded = false;
        /// <summary>
        /// Plug-ins folder value as loaded at startup; LostFocus compares the text box with it to
        /// detect a change.
        /// </summary>
        private string _plugInsFolder;
        /// <summary>
        /// Checked by ProcessFiles between folders only. Stop sets it, and Run clears it.
        /// </summary>
        private bool _cancelOps;
        #endregion Instance Members (Private)

        #region Constructors
        /// <summary>
        /// The optional path is stored before InitializeComponent, but the file is read later, in
        /// MyWindow_Loaded.
        /// </summary>
        public MainWindow(string settingsFilePath = null)
        {
            SettingsFilePath = settingsFilePath;
            InitializeComponent();

            Caption = this.Title;
            this.Title = ChoStringEx.FormatString("{0} (v{1})", this.Title, System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
        }

        private ChoWPFBindableConfigObject<ChoAppSettings> _bindObj;
        /// <summary>
        /// Fills the settings from the given file, or from defaults, before the change handlers are
        /// attached, so this first load neither prompts nor counts as an edit. It then loads
        /// plug-in assemblies, fills the folder list, and finally clears IsDirty.
        /// </summary>
        private void MyWindow_Loaded(object sender1, RoutedEventArgs e1)
        {
            _bindObj = new ChoWPFBindableConfigObject<ChoAppSettings>();
            _appSettings = _bindObj.UnderlyingSource;

            if (!ChoStringEx.IsNullOrWhiteSpace(SettingsFilePath) && File.Exists(SettingsFilePath))
            {
                _appSettings.LoadXml(File.ReadAllText(SettingsFilePath));
            }
            else
                _appSettings.Reset();

            this.DataContext = _bindObj;

            // The handler uses Dispatcher.Invoke because it may be raised off the UI thread. When
            // there are unsaved edits it asks the user, and setting e.Cancel to true keeps the
            // tool's values instead of reloading. With no edits, the reload always goes ahead.
            _appSettings.BeforeConfigurationObjectLoaded += (o, e) =>
            {
                e.Cancel = (bool)this.Dispatcher.Invoke(DispatcherPriority.Normal, new Func<bool>(() =>
                {
                    if (IsDirty)
                    {
                        if (MessageBox.Show("Configuration settings has been modified outside of the tool. {0}Do you want to reload it and lose the changes made in the tool?".FormatString(Environment.NewLine),
                            this.Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            return false;
                        }
                        else
                            return true;
                    }
                    else
                        return false;
                }));
            };

            // Every member set, including one made through a binding, marks the settings as
            // unsaved.
            _appSettings.AfterConfigurationObjectMemberSet += (o, e) =>
            {
                IsDirty = true;
            };

            _appSettings.ConfigurationObjectMemberLoadError += new EventHandler<ChoConfigurationObjectMemberErrorEventArgs>(_appSettings_ConfigurationObjectMemberLoadError);
            _appSettings.AfterConfigurationObjectPersisted += new EventHandler<ChoConfigurationObjectEventArgs>(_appSettings_AfterConfigurationObjectPersisted);
            // After any completed reload the settings match their source again, so the flag is
            // cleared on the UI thread.
            _appSettings.AfterConfigurationObjectLoaded += (o, e) =>
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            IsDirty = false;
                        }));
                };

            _mainUIThread = Thread.CurrentThread;
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Interval of 1000 ms, so control states lag a run starting or stopping by up to one
            // second.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            _dispatcherTimer.Start();

            // Remembered before the loop so a later edit of the text box can be compared against
            // the value in effect.
            _plugInsFolder = _appSettings.PlugInsFolders;
            if (!ChoStringEx.IsNullOrWhiteSpace(_appSettings.PlugInsFolders))
            {
                // Blank entries and folders that do not exist are skipped silently. Assemblies are
                // loaded from each folder that exists.
                foreach (string folder in ChoStringEx.SplitNTrim(_appSettings.PlugInsFolders))
                {
                    if (ChoStringEx.IsNullOrWhiteSpace(folder))
                    {
                        continue;
                    }

                    if (Directory.Exists(folder))
                        ChoGlobalAssemblyFactory.Me.LoadAssemblies(folder);
                }
            }

            // A directory passed through the shell extension takes precedence, and the saved
            // Directories are then not loaded at all.
            var extCmdLineArgs = new ChoShellExtCmdLineArgs();
            if (!ChoStringEx.IsNullOrWhiteSpace(extCmdLineArgs.Directory))
            {
                AddToFilesListBox(extCmdLineArgs.Directory);
            }
            else if (!ChoStringEx.IsNullOrWhiteSpace(_appSettings.Directories))
            {
                AddToFilesListBox(_appSettings.Directories);
            }
            // Whatever the setup steps above flagged, the window starts out in the clean state.
            IsDirty = false;
        }

        /// <summary>
        /// Joins the list items with ';', so items C:\a and C:\b become "C:\a;C:\b", and an empty
        /// list gives an empty string. It runs at the start of every save, so the written XML
        /// carries the current list, which AddToFilesListBox splits again on load.
        /// </summary>
        private void SaveDirectories()
        {
            StringBuilder content = new StringBuilder();
            foreach (var text in lstFolders.Items)
            {
                if (content.Length == 0)
                    content.Append(text);
                else
                    content.AppendFormat(";{0}", text);
            }
            _appSettings.Directories = content.ToString();
        }
        void _appSettings_AfterConfigurationObjectPersisted(object sender, ChoConfigurationObjectEventArgs e)
        {
        }
        /// <summary>
        /// Shows each member load error as a warning and marks it handled, so loading continues
        /// past the bad member.
        /// </summary>
        void _appSettings_ConfigurationObjectMemberLoadError(object sender, ChoConfigurationObjectMemberErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            e.Handled = true;
        }
        #endregion Constructors

        #region Window Event Handlers
        /// <summary>
        /// Recomputes every control state from the shared fields on each tick instead of reacting
        /// to events, because the worker threads never touch the controls directly.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            lstFolders.IsEnabled = !_isRunning;
            grpMove.IsEnabled = !_isRunning;
            grpFolders.IsEnabled = !_isRunning;

            btnRun.IsEnabled = !_isRunning;
            btnStop.IsEnabled = _isRunning;
            btnAddFolder.IsEnabled = !_isRunning && !ChoStringEx.IsNullOrWhiteSpace(txtFolder.Text);
            // Delete needs focus inside the list as well as a selection, so a selection left over
            // in an unfocused list does not enable it.
            btnDeleteFolder.IsEnabled = lstFolders.IsKeyboardFocusWithin && !_isRunning && lstFolders.SelectedItems.Count > 0;
            btnNewFile.IsEnabled = !_isRunning;
            btnOpenFile.IsEnabled = !_isRunning;
            btnSaveFile.IsEnabled = !_isRunning && IsDirty;
            btnSaveAsFile.IsEnabled = !_isRunning;
            if (ChoStringEx.IsNullOrWhiteSpace(SettingsFilePath))
            {
                this.ToolTip = null;
                tbSettingsName.Text = null;
            }
            else
            {
                this.ToolTip = SettingsFilePath;
                tbSettingsName.Text = Path.GetFileNameWithoutExtension(SettingsFilePath);
            }
            btnClear.IsEnabled = !_isRunning && txtStatus.Text.Length > 0;
            btnMoveCopyBrowse.IsEnabled = !_isRunning;
            txtCopyMoveToFolder.IsEnabled = !_isRunning;
            if (_isRunning)
            {
                btnUndo.IsEnabled = false;
            }
            else
            {
                // Undo is offered only when the saved undo file is still on disk.
                btnUndo.IsEnabled = !ChoStringEx.IsNullOrWhiteSpace(_undoFilePath) && File.Exists(_undoFilePath);
            }
            // These groups follow the run thread itself rather than _isRunning, so an undo in
            // progress does not lock them.
            if (_fileNameProcessThread != null &&
                _fileNameProcessThread.IsAlive)
            {
                grpValidFileExts.IsEnabled = false;

                grpOptions.IsEnabled = false;
                grpMatch.IsEnabled = false;
            }
            else
            {
                grpValidFileExts.IsEnabled = true;

                grpOptions.IsEnabled = true;
                grpMatch.IsEnabled = true;
            }

            // Asks WPF to re-query CanExecute on commands, since the state changes above raise no
            // command events.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// If the dialog returns a path that is not a directory, for example text typed into the
        /// edit box, its parent directory is used instead. The two other browse handlers follow the
        /// same pattern.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg1 = new ChoFolderBrowserDialog
            {
                Description = "Choose folder(s) to process...",
                ShowNewFolderButton = true,
                ShowEditBox = true,
                ShowBothFilesAndFolders = false,
                NewStyle = true,
                SelectedPath = Directory.Exists(txtFolder.Text) ? txtFolder.Text : "",
                ShowFullPathInEditBox = false,
            };
            dlg1.RootFolder = Environment.SpecialFolder.MyComputer;

            if (dlg1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (Directory.Exists(dlg1.SelectedPath))
                {
                    txtFolder.Text = dlg1.SelectedPath;
                }
                else
                {
                    txtFolder.Text = Path.GetDirectoryName(dlg1.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Same pattern as btnBrowse_Click, for the plug-ins folder box.
        /// </summary>
        private void btnPlugsBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg1 = new ChoFolderBrowserDialog
            {
                Description = "Choose plug-ins folder...",
                ShowNewFolderButton = true,
                ShowEditBox = true,
                ShowBothFilesAndFolders = false,
                NewStyle = true,
                SelectedPath = Directory.Exists(txtPlugInsFolder.Text) ? txtPlugInsFolder.Text : "",
                ShowFullPathInEditBox = false,
            };
            dlg1.RootFolder = Environment.SpecialFolder.MyComputer;

            if (dlg1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (Directory.Exists(dlg1.SelectedPath))
                {
                    txtPlugInsFolder.Text = dlg1.SelectedPath;
                }
                else
                {
                    txtPlugInsFolder.Text = Path.GetDirectoryName(dlg1.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Same pattern as btnBrowse_Click, for the copy or move target folder.
        /// </summary>
        private void btnMoveCopyBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg1 = new ChoFolderBrowserDialog
            {
                Description = "Choose copy/move folder to...",
                ShowNewFolderButton = true,
                ShowEditBox = true,
                ShowBothFilesAndFolders = false,
                NewStyle = true,
                SelectedPath = Directory.Exists(txtCopyMoveToFolder.Text) ? txtCopyMoveToFolder.Text : "",
                ShowFullPathInEditBox = false,
            };
            dlg1.RootFolder = Environment.SpecialFolder.MyComputer;

            if (dlg1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (Directory.Exists(dlg1.SelectedPath))
                {
                    txtCopyMoveToFolder.Text = dlg1.SelectedPath;
                }
                else
                {
                    txtCopyMoveToFolder.Text = Path.GetDirectoryName(dlg1.SelectedPath);
                }
            }
        }
        /// <summary>
        /// Each dropped path is passed on; dropped files are then discarded by the Directory.Exists
        /// check.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                foreach (var file in files)
                {
                    AddToFilesListBox(file);
                }
            }
        }
        /// <summary>
        /// Accepts a string that may hold several folders. It adds each existing folder as a full
        /// path, unless the list already has it. It does not touch IsDirty; callers that count the
        /// change as an edit set it themselves.
        /// </summary>
        private void AddToFilesListBox(string folders)
        {
            if (ChoStringEx.IsNullOrWhiteSpace(folders))
            {
                return;
            }

            foreach (var folder in ChoStringEx.SplitNTrim(folders))
            {
                if (ChoStringEx.IsNullOrWhiteSpace(folder))
                {
                    continue;
                }

                // Normalises relative paths to absolute ones, so the duplicate check compares like
                // with like. A text that is no valid path is skipped, as a missing folder is.
                string folderPath;
                try
                {
                    folderPath = Path.GetFullPath(folder.Trim());
                }
                catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
                {
                    continue;
                }

                if (Directory.Exists(folderPath))
                {
                    if (!FindByValue(lstFolders, folderPath))
                    {
                        lstFolders.Items.Add(folderPath);
                    }
                }
            }
        }
        /// <summary>
        /// Case-insensitive linear scan, so "C:\Data" and "c:\data" count as the same folder.
        /// </summary>
        private bool FindByValue(ListBox ddl, string value)
        {
            bool bRet = false;
            foreach (string item in ddl.Items)
            {
                if (String.Compare(value, item, true) == 0)
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }
        /// <summary>
        /// Shuts down the Cinchoo framework once the window has closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ChoFramework.Shutdown();
        }
        #endregion Window Event Handlers

        #region Main UI Handlers
        /// <summary>
        /// Runs on the background thread started by btnRun_Click. Before processing each folder, it
        /// selects that folder in the list through Dispatcher.Invoke, so the selection shows which
        /// folder is being processed. _cancelOps is checked only between folders, so a Stop during
        /// a folder ends through the thread abort instead.
        /// </summary>
        private void ProcessFiles()
        {
            try
            {
                _isRunning = true;
                _fileProcessor = new ChoFileFolderProcessor();
                // Status messages are appended to the log box, while AppStatus messages go to the
                // status bar and raise a balloon only when CleanupStatus is SUCCESS.
                _fileProcessor.Status += (sender, e) =>
                    {
                        SetStatusMsg(e.Message);
                    };
                _fileProcessor.AppStatus += (sender, e) =>
                {
                    UpdateStatus(e.Message, e.CleanupStatus == ChoFileProcessStatus.SUCCESS);
                };

                foreach (string folder in lstFolders.Items)
                {
                    if (_cancelOps)
                        break;

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>((text) =>
                    {
                        lstFolders.SelectedItem = text;
                        UpdateStatus("Ready", false);
                    }), folder);
                    _fileProcessor.Process(folder);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                SetStatusMsg(ex.ToString());
            }
            finally
            {
                // Runs after completion, failure or abort alike. A stopped run therefore still
                // clears the flags and saves an undo file covering whatever was done.
                _isRunning = false;
                _fileProcessor = null;
                // The returned path is picked up by the timer, which enables Undo when the file
                // exists.
                _undoFilePath = ChoUndoFileProcessManager.Default.Value.Save();
            }
        }

        /// <summary>
        /// Blank messages are dropped. Off the UI thread the method posts itself with BeginInvoke
        /// and returns, so the worker does not wait. On the UI thread it traces the message and
        /// appends it as a new line to the log box.
        /// </summary>
        private void SetStatusMsg(string msg)
        {
            if (ChoStringEx.IsNullOrWhiteSpace(msg))
                return;

            if (Thread.CurrentThread != _mainUIThread)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    SetStatusMsg(msg);
                }));
                return;
            }

            ChoTrace.Debug(msg);
            txtStatus.Text += msg + Environment.NewLine;
            txtStatus.ScrollToEnd();
        }

        /// <summary>
        /// Always queued, even from the UI thread, at Background priority, so it runs after pending
        /// normal-priority dispatcher work.
        /// </summary>
        private void UpdateStatus(string text, bool setTooltipStatus)
        {
            this.sbAppStatus.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(() =>
                {
                    this.sbAppStatus.Text = text;
                    if (setTooltipStatus)
                        ShowBalloonTipText(text);
                }));
        }

        private void ShowBalloonTipText(string msg)
        {
            if (ChoApplication.NotifyIcon != null)
            {
                ChoApplication.NotifyIcon.BalloonTipText = msg;
                // Shows the balloon with a 500 ms timeout, and does so only when the application
                // has a notify icon.
                ChoApplication.NotifyIcon.ShowBalloonTip(500);
            }
        }

        /// <summary>
        /// Verifies the definition first and aborts if that fails. It then opens the editor on the
        /// plug-ins definition file for the "matchFileOps" group. When the dialog closes, the
        /// editor's XML is stored into PlugInsDef whichever way it was closed.
        /// </summary>
        private void btnPlugIns_Click(object sender, RoutedEventArgs e)
        {
            if (!VerifyPlugInsDef())
                return;

            var settings = new ChoPlugInEditorSettings();
            settings.AfterConfigurationObjectLoaded += new EventHandler<ChoConfigurationObjectEventArgs>(plugInEditorSettings_AfterConfigurationObjectLoaded);
            System.Windows.Forms.Application.EnableVisualStyles();
            var form = new ChoPlugInEditor(_appSettings.GetPlugInsDefFile(), "matchFileOps");
            form.BeforeAddNewPlugIn += new EventHandler<ChoPlugInEventArgs>(BeforeAddNewPlugIn);
            form.ShowInTaskbar = false;
            form.ShowDialog();
            SavePlugInDef(form.ToXml());
            form.Dispose();
        }

        private void SavePlugInDef(string xml)
        {
            _appSettings.PlugInsDef = xml;
        }

        /// <summary>
        /// Any exception from verification is shown with its message, and the method returns false.
        /// </summary>
        private bool VerifyPlugInsDef()
        {
            try
            {
                _appSettings.VerifyPlugInsDef();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error verifying PlugIn definition file.\n{0}".FormatString(ex.Message), Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// With these flags off, the editor offers no file commands and no group add, rename or
        /// delete, so only plug-ins inside existing groups can be edited.
        /// </summary>
        void plugInEditorSettings_AfterConfigurationObjectLoaded(object sender, ChoConfigurationObjectEventArgs e)
        {
            ChoPlugInEditorSettings settings = sender as ChoPlugInEditorSettings;
            if (settings == null)
                return;

            settings.NewPlugInDefFileVisible = false;
            settings.OpenPlugInDefFileVisible = false;
            settings.SaveAsPlugInDefFileVisible = false;
            settings.SavePlugInDefFileVisible = false;
            settings.AddNewPlugInsGroupEnabled = false;
            settings.RenamePlugInsGroupEnabled = false;
            settings.DeletePlugInsGroupEnabled = false;
        }

        /// <summary>
        /// Resets the plug-in definitions only after a Yes to the confirmation prompt.
        /// </summary>
        private void OnPlugInDefFileReset(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to reset the definitions?", Caption,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
            {
                return;
            }
            _appSettings.ResetPlugInsDef();
        }
        #endregion Main UI Handlers

        /// <summary>
        /// Finds template parts by name. It hides the overflow grid and zeroes the main border
        /// margin, and skips either part if the template lacks it.
        /// </summary>
        private void tbrMain_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }

            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
        }

        /// <summary>
        /// Clears the cancel flag and the old undo path before starting. The thread is a background
        /// thread, so it does not keep the process alive after the window closes.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            _cancelOps = false;
            _undoFilePath = null;

            _fileNameProcessThread = new Thread(new ThreadStart(ProcessFiles));
            _fileNameProcessThread.IsBackground = true;
            _fileNameProcessThread.Start();
        }

        /// <summary>
        /// After a confirmation, sets the cancel flag and waits one second so the worker can stop
        /// at a folder boundary. It then aborts the undo thread or the run thread, as
        /// _isUndoRunning indicates, with a wait cursor shown meanwhile.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to stop the operation?", Caption,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Stop, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.No)
            {
                return;
            }

            using (new ChoWPFWaitCursor())
            {
                _cancelOps = true;
                Thread.Sleep(1000);

                if (_isUndoRunning)
                {
                    if (_undoProcessThread != null)
                    {
                        try { _undoProcessThread.Abort(); }
                        catch (System.Threading.ThreadAbortException) { Thread.ResetAbort(); }
                        _undoProcessThread = null;
                    }
                }
                else
                {
                    if (_fileNameProcessThread != null)
                    {
                        try { _fileNameProcessThread.Abort(); }
                        catch (System.Threading.ThreadAbortException) { Thread.ResetAbort(); }
                        _fileNameProcessThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the selection into an array first, because removing items while enumerating
        /// SelectedItems would change the collection under the loop.
        /// </summary>
        private void btnDeleteFolder_Click(object sender, RoutedEventArgs e)
        {
            var selFolders = new string[lstFolders.SelectedItems.Count];
            lstFolders.SelectedItems.CopyTo(selFolders, 0);
            IsDirty = true;
            foreach (string item in selFolders)
                lstFolders.Items.Remove(item);
        }

        /// <summary>
        /// Marks the settings unsaved, adds the typed folders, and clears the box. Text naming no
        /// existing folder is dropped without notice.
        /// </summary>
        private void btnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            if (ChoStringEx.IsNullOrWhiteSpace(txtFolder.Text))
                return;

            IsDirty = true;
            AddToFilesListBox(txtFolder.Text);
            txtFolder.Text = "";
        }
        #region File route methods

        private void btnSaveAsFile_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings(true);
        }

        private void btnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings(false);
        }
        /// <summary>
        /// The return value means "abort the caller's action". It returns false when nothing is
        /// unsaved, and also on No, which discards the changes. It returns true on Cancel. On Yes
        /// it returns the inverse of the save result, so if the save dialog is cancelled or the
        /// write fails, SaveSettings(false) gives false, this returns true, and Open, New or Close
        /// stops.
        /// </summary>
        private bool SaveSettings()
        {
            if (IsDirty)
            {
                string mesg;
                if (ChoStringEx.IsNullOrWhiteSpace(SettingsFilePath))
                    mesg = "Do you want to save settings changes to untitled?";
                else
                    mesg = "Do you want to save settings changes to '{0}'?".FormatString(Path.GetFileName(SettingsFilePath));

                MessageBoxResult result = MessageBox.Show(mesg, Caption,
                    System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                    return true;
                else if (result == MessageBoxResult.No)
                {
                    IsDirty = false;
                    return false;
                }
                else
                    return !SaveSettings(false);
            }
            return false;
        }

        /// <summary>
        /// Returns true once the XML is written, and false if the file dialog is cancelled or the
        /// write throws. Save As, or a first save with no path, asks for a .blk file. Setting
        /// SettingsFilePath through its setter clears IsDirty even before the write.
        /// </summary>
        private bool SaveSettings(bool newFile)
        {
            SaveDirectories();

            if (newFile || ChoStringEx.IsNullOrWhiteSpace(SettingsFilePath))
            {
                Microsoft.Win32.SaveFileDialog dlg1 = new Microsoft.Win32.SaveFileDialog() { DefaultExt = ".blk", Filter = "Settings files|*{0}".FormatString(".blk") };
                if (dlg1.ShowDialog() == true)
                {
                    SettingsFilePath = dlg1.FileName;
                }
                else
                    return false;
            }

            try
            {
                if (ChoStringEx.IsNullOrWhiteSpace(SettingsFilePath))
                    return true;

                File.WriteAllText(SettingsFilePath, _appSettings.ToXml());
                IsDirty = false;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed saving settings to file. {0}".FormatString(ex.Message), Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Aborts if the unsaved-changes prompt says so. Otherwise it loads the chosen file,
        /// rebuilds the folder list from its Directories, and clears IsDirty last, after the steps
        /// that may have set it.
        /// </summary>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            if (SaveSettings())
                return;

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog()
            {
                DefaultExt = ".blk",
                Filter = "Settings files|*{0}".FormatString(".blk"),
            };
            if (dlg.ShowDialog() == true)
            {
                SettingsFilePath = dlg.FileName;
                _appSettings.LoadXml(File.ReadAllText(SettingsFilePath));

                lstFolders.Items.Clear();
                if (!ChoStringEx.IsNullOrWhiteSpace(_appSettings.Directories))
                {
                    AddToFilesListBox(_appSettings.Directories);
                }
                IsDirty = false;
            }
        }

        /// <summary>
        /// Setting DataContext to null and back makes every binding re-read the reset settings.
        /// </summary>
        private void btnNewFile_Click(object sender, RoutedEventArgs e)
        {
            if (SaveSettings())
                return;

            SettingsFilePath = null;
            lstFolders.Items.Clear();
            _appSettings.Reset();
            this.DataContext = null;
            this.DataContext = _bindObj;
            IsDirty = false;
        }
        #endregion File route methods

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtStatus.Text = string.Empty;
        }

        /// <summary>
        /// While a run is in progress, Yes lets the window close without the save prompt.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_isRunning)
            {
                if (MessageBox.Show("File operation is in progress. Are you sure want to close the application?", Caption,
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
                // No keeps the window open and the run going.
                e.Cancel = true;
                return;
            }

            // Otherwise the close is cancelled only when SaveSettings reports an abort. The early
            // return above skips this prompt when the user confirms closing during a run.
            e.Cancel = SaveSettings();
        }

        /// <summary>
        /// Runs the undo on its own background thread. It sets both flags so the timer locks the UI
        /// and Stop aborts this thread. On success the undo path is cleared, which disables Undo.
        /// On failure the path is kept, so the undo can be tried again.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            if (ChoStringEx.IsNullOrWhiteSpace(_undoFilePath) || !File.Exists(_undoFilePath))
                return;

            if (MessageBox.Show("Are you sure want to undo the file operations?", Caption,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
            {
                return;
            }

            _undoProcessThread = new Thread(new ThreadStart(() =>
            {
                _isUndoRunning = _isRunning = true;
                SetStatusMsg("Undoing the file processing [Undo FilePath: {0}]...".FormatString(_undoFilePath));
                try
                {
                    _undoFileProcessor = new ChoFileFolderProcessor();
                    string msg = _undoFileProcessor.Undo(_undoFilePath);
                    if (!ChoStringEx.IsNullOrWhiteSpace(msg))
                        SetStatusMsg(msg);
                    SetStatusMsg("Undoing the file processing successfully completed.");
                    _undoFilePath = null;
                }
                catch (Exception ex)
                {
                    SetStatusMsg("Undoing the file processing failed. \n{0}.".FormatString(ex.Message));
                }
                finally
                {
                    _undoFileProcessor = null;
                    _isUndoRunning = _isRunning = false;
                }
            }));
            _undoProcessThread.IsBackground = true;
            _undoProcessThread.Start();
        }

        /// <summary>
        /// Lets the Transform text be tried in an expression editor against sample text, with the
        /// editor's evaluation handled here.
        /// </summary>
        private void btnOpenExprEditor_Click(object sender, RoutedEventArgs e)
        {
            ChoExprEvaluatorFrm form = new ChoExprEvaluatorFrm();
            form.Evaluate += (o1, e1) =>
            {
                if (e1.SingleExpr)
                {
                    string expr = e1.ExprText;
                    // Text starting with "%%" or "{{" is expanded as it is. Any other text is
                    // wrapped as a member call on the sample string, so "ToUpper()" becomes
                    // "~((string)@this).ToUpper()~".
                    if (expr.StartsWithEx("%%") || expr.StartsWithEx("{{"))
                        e1.ContextText = ChoStringEx.ExpandProperties(expr, e1.ContextText);
                    else
                        e1.ContextText = ChoStringEx.ExpandProperties("~((string)@this).{0}~".FormatString(expr), e1.ContextText);
                }
                else
                {
                    // In multi-expression mode each ';'-separated part is applied to the result of
                    // the previous one, as a run applies the Transform text to each new name.
                    e1.ContextText = ChoFileFolderProcessor.Transform(e1.ContextText, e1.ExprText);
                }
                e1.Handled = true;
            };
            form.ExpressionText = txtTransText.Text;
            // The edited expression replaces the Transform text only when the editor closes with OK.
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                txtTransText.Text = form.ExpressionText;
        }

        private void txtPlugInsFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Offers a restart only after the window has been rendered, and only for non-blank text
        /// that differs from the folder in effect since startup.
        /// </summary>
        private void txtPlugInsFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!_wndLoaded)
                return;

            if (ChoStringEx.IsNullOrWhiteSpace(txtPlugInsFolder.Text))
                return;

            if (_plugInsFolder == txtPlugInsFolder.Text)
                return;

            if (MessageBox.Show("PlugIns Folder changed, this will require restart of the application. Do you want to continue?", Caption,
                MessageBoxButton.YesNo, MessageBoxImage.Stop, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }

            ChoApplication.Restart();
        }

        private void MyWindow_ContentRendered(object sender, EventArgs e)
        {
            _wndLoaded = true;
        }

        /// <summary>
        /// Fills a new, editable script plug-in with default script text. The settings class is
        /// chosen by group name, and the three begin, success and failed groups share one class. An
        /// unknown group or script type leaves the text unchanged.
        /// </summary>
        private void BeforeAddNewPlugIn(object sender, ChoPlugInEventArgs e)
        {
            if (ChoStringEx.IsNullOrWhiteSpace(e.PlugInGroupName))
                return;

            var plugInBuilder = e.PlugInBuilder;
            if (plugInBuilder == null)
                return;

            var scriptPlugInBuilderProperty = plugInBuilder.PlugInBuilderProperty as IChoScriptExtensionObject;
            if (scriptPlugInBuilderProperty == null)
                return;

            if (scriptPlugInBuilderProperty.IsScriptReadonly)
                return;

            IChoDefaultScriptSettings scriptSettings = null;
            if (e.PlugInGroupName == "beginFileOps" || e.PlugInGroupName == "successFileOps" || e.PlugInGroupName == "failedFileOps")
                scriptSettings = new ChoBulkFileOpsDefaultScriptsSettings();
            else if (e.PlugInGroupName == "matchFileOps")
                scriptSettings = new ChoMatchFileOpsDefaultScriptsSettings();
            else if (e.PlugInGroupName == "processFileOps")
                scriptSettings = new ChoProcessFileOpsDefaultScriptsSettings();
            else if (e.PlugInGroupName == "undoFileOps")
                scriptSettings = new ChoUndoFileOpsDefaultScriptsSettings();

            if (scriptSettings == null)
                return;

            var scriptType = plugInBuilder.PlugInBuilderProperty.ScriptType;
            if (scriptType == ChoScriptType.CSharp)
                scriptPlugInBuilderProperty.ScriptText = (string)scriptSettings.CSharpScript;
            else if (scriptType == ChoScriptType.VBNet)
                scriptPlugInBuilderProperty.ScriptText = (string)scriptSettings.VBNetScript;
            else if (scriptType == ChoScriptType.DOS)
                scriptPlugInBuilderProperty.ScriptText = (string)scriptSettings.DOSScript;
            else if (scriptType == ChoScriptType.JavaScript)
                scriptPlugInBuilderProperty.ScriptText = (string)scriptSettings.JavaScript;
            else if (scriptType == ChoScriptType.VBScript)
                scriptPlugInBuilderProperty.ScriptText = (string)scriptSettings.VBScript;
        }

        /// <summary>
        /// Enter in the folder box acts like the Add button.
        /// </summary>
        private void txtFolder_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnAddFolder_Click(sender, e);
            }
        }

        /// <summary>
        /// Opens the regular-expression help page through the shell, which uses the default
        /// browser.
        /// </summary>
        private void btnRegexHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://msdn.microsoft.com/en-us/library/az24scfc%28v=vs.110%29.aspx");
        }

        /// <summary>
        /// The Delete key acts like the delete button; null is passed for the event args, which
        /// that handler does not read.
        /// </summary>
        private void lstFolders_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                btnDeleteFolder_Click(sender, null);
            }
        }
    }
}
