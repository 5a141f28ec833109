/*
 * Records file and folder operations so a later run can reverse them. Callers add entries to an
 * in-memory list, and Save writes that list as XML under the undo scripts folder and then empties
 * it. Undo reads such a file back and turns each entry into a C# statement that moves the
 * destination back to its source or deletes it. It then compiles and runs those statements.
 * Default lazily provides one shared manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cinchoo.Core;
using System.IO;
using Cinchoo.Core.Xml;
using Cinchoo.Core.Diagnostics;
using Cinchoo.Core.Compiler;
using Cinchoo.Core.IO;
using Cinchoo.Core.Configuration;

namespace ChoBulkFileProcessor
{
    /// <summary>
    /// One reversible step; the public fields are what XmlSerialize writes and
    /// XmlDeserializeFromFile reads back. DoDelete makes Undo delete DestFilePath instead of moving
    /// it back to SourceFilePath.
    /// </summary>
    [Serializable]
    public class ChoUndoFileProcessState
    {
        public string SourceFilePath;
        public string DestFilePath;
        public bool IsFolder;
        public bool DoDelete;
    }

    public class ChoUndoFileProcessManager
    {
        private readonly ChoAppSettings _appSettings = null;
        private readonly string _undoScriptsFolder = null;

        /// <summary>
        /// Set by any added entry and cleared only by Initialize. Save empties the list but leaves
        /// this true.
        /// </summary>
        private bool _canUndo = false;
        /// <summary>
        /// Undo emits statements in list order, so the order here is the order of reversal.
        /// </summary>
        private readonly List<ChoUndoFileProcessState> _fileList = new List<ChoUndoFileProcessState>();

        public ChoUndoFileProcessManager()
        {
            _appSettings = new ChoAppSettings();

            // A blank setting falls back to the relative name UndoScripts, which GetFullPath then
            // turns into an absolute path.
            _undoScriptsFolder = _appSettings.UndoScriptsFolder;
            if (_undoScriptsFolder.IsNullOrWhiteSpace())
                _undoScriptsFolder = @"UndoScripts";

            _undoScriptsFolder = ChoPath.GetFullPath(_undoScriptsFolder);

            Initialize();
        }

        public void Initialize()
        {
            _canUndo = false;
            _fileList.Clear();
        }

        /// <summary>
        /// destFilePath may be null or blank; such entries are kept and saved, but Undo generates
        /// nothing for them.
        /// </summary>
        public void AddUndoEntry(string sourceFilePath, string destFilePath, bool isFolder = false, bool doDelete = false)
        {
            ChoGuard.ArgumentNotNullOrEmpty(sourceFilePath, "SourceFilePath");
            _canUndo = true;
            _fileList.Add(new ChoUndoFileProcessState() { SourceFilePath = sourceFilePath, DestFilePath = destFilePath, IsFolder = isFolder, DoDelete = doDelete });
        }

        /// <summary>
        /// Inserting at index 0 makes this entry undo before all current entries; calling it for A
        /// and then B yields the order B, A.
        /// </summary>
        public void AddUndoEntryAtBegin(string sourceFilePath, string destFilePath, bool isFolder = false, bool doDelete = false)
        {
            ChoGuard.ArgumentNotNullOrEmpty(sourceFilePath, "SourceFilePath");
            _canUndo = true;
            _fileList.Insert(0, new ChoUndoFileProcessState() { SourceFilePath = sourceFilePath, DestFilePath = destFilePath, IsFolder = isFolder, DoDelete = doDelete });
        }

        public string Save()
        {
            // The name has millisecond resolution, so a run saved within the same second as the
            // one before it does not overwrite that run's undo file.
            return Save("Undo_{0}.{1}".FormatString(DateTime.Now.ToString("yyyyMMdd_HH_mm_ss_fff"), "xml"));
        }

        /// <summary>
        /// An empty list returns the path unchanged without writing a file. Relative names go under
        /// the undo scripts folder and rooted paths are used as given. The list is cleared after
        /// writing, so the next Save starts fresh.
        /// </summary>
        public string Save(string filePath)
        {
            ChoGuard.ArgumentNotNullOrEmpty(filePath, "UndoFilePath");

            if (_fileList.Count == 0)
                return filePath;

            if (!Path.IsPathRooted(filePath))
                filePath = Path.Combine(_undoScriptsFolder, filePath);

            ChoDirectory.CreateDirectoryFromFilePath(filePath);
            ChoObject.XmlSerialize(filePath, _fileList);
            _fileList.Clear();

            return filePath;
        }

        public void Undo(string filePath)
        {
            ChoGuard.ArgumentNotNullOrEmpty(filePath, "UndoFilePath");

            StringBuilder sb = new StringBuilder();
            List<ChoUndoFileProcessState> fileList = ChoObject.XmlDeserializeFromFile<List<ChoUndoFileProcessState>>(filePath);
            foreach (ChoUndoFileProcessState fileProcess in fileList)
            {
                if (!fileProcess.DestFilePath.IsNullOrWhiteSpace())
                {
                    if (fileProcess.IsFolder)
                    {
                        if (!fileProcess.DoDelete)
                            sb.AppendLine(@"System.IO.Directory.Move(@""{0}"", @""{1}"");".FormatString(EscapeVerbatim(fileProcess.DestFilePath), EscapeVerbatim(fileProcess.SourceFilePath)));
                        else
                            sb.AppendLine(@"System.IO.Directory.Delete(@""{0}"", true);".FormatString(EscapeVerbatim(fileProcess.DestFilePath)));
                    }
                    else
                    {
                        if (!fileProcess.DoDelete)
                            sb.AppendLine(@"Cinchoo.Core.IO.ChoFile.Move(@""{0}"", @""{1}"");".FormatString(EscapeVerbatim(fileProcess.DestFilePath), EscapeVerbatim(fileProcess.SourceFilePath)));
                        else
                            sb.AppendLine(@"System.IO.File.Delete(@""{0}"");".FormatString(EscapeVerbatim(fileProcess.DestFilePath)));
                    }
                }
            }

            ChoTrace.WriteLineIf(ChoTraceSwitch.Switch.TraceVerbose, sb.ToString());
            // All statements run as one compiled block in list order, so a statement that throws
            // leaves the entries after it not undone.
            new ChoCodeDomProvider(sb.ToString()).ExecuteAction();
        }

        /// <summary>
        /// Paths are placed inside verbatim @"..." literals, where a quote must be doubled and
        /// backslashes need no escaping; the value a"b becomes a""b.
        /// </summary>
        private static string EscapeVerbatim(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        public bool CanUndo { get { return _canUndo; } }

        /// <summary>
        /// Lazy&lt;T&gt; builds the manager on the first access to Value, using its default
        /// thread-safe mode.
        /// </summary>
        public static readonly Lazy<ChoUndoFileProcessManager> Default = new Lazy<ChoUndoFileProcessManager>(() => new ChoUndoFileProcessManager());

    }
}
