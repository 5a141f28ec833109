using Cinchoo.Core;
using Cinchoo.Core.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ChoBulkFileProcessor
{
    public enum ChoFileProcessStatus
    {
        SUCCESS,
        FAILED
    }

    public class ChoFileProcessEventArgs : EventArgs
    {
        public ChoFileProcessEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class ChoFileProcessStatusEventArgs : ChoFileProcessEventArgs
    {
        public ChoFileProcessStatusEventArgs(string message, ChoFileProcessStatus cleanupStatus)
            : base(message)
        {
            CleanupStatus = cleanupStatus;
        }

        public ChoFileProcessStatus CleanupStatus { get; private set; }
    }

    /// <summary>
    /// Renames, moves or copies the files and folders of a folder whose names match the Find expression, as the
    /// settings say, running the script plug-ins of each step and recording every change for undo.
    /// </summary>
    public class ChoFileFolderProcessor
    {
        #region Instance Members (Private)
        private readonly ChoAppSettings _appSettings = new ChoAppSettings();
        private readonly ChoPlugInsDefinition _plugIns;
        #endregion Instance Members (Private)

        public event EventHandler<ChoFileProcessEventArgs> Status;
        public event EventHandler<ChoFileProcessStatusEventArgs> AppStatus;

        public ChoFileFolderProcessor()
        {
            _plugIns = ChoPlugInsDefinition.Parse(_appSettings.PlugInsDef);
        }

        #region Process
        public void Process(string folder)
        {
            folder = Path.GetFullPath(folder);
            bool isPreview = _appSettings.PreviewMode;
            bool failed = false;

            RaiseStatus("Processing '{0}'...".FormatString(folder));
            if (!RunPlugIns("beginFileOps", isPreview, folder))
            {
                RaiseStatus("Skipped '{0}'.".FormatString(folder));
                return;
            }

            try
            {
                // A blank Find matches every name.
                string find = _appSettings.FileFindMatchingExpr;
                if (find.IsNullOrWhiteSpace())
                    find = _appSettings.RegexMatch ? "^.*$" : "*";
                // A wildcard becomes a regex whose groups hold what each * and ? matched, for the Replace text.
                Regex findRegex = _appSettings.RegexMatch ? new Regex(find)
                    : new Regex("^" + Regex.Escape(find).Replace(@"\*", "(.*)").Replace(@"\?", "(.)") + "$", RegexOptions.IgnoreCase);

                // Taken before anything moves; children come before their folder, so a folder is renamed last.
                foreach (string path in GetEntries(folder))
                {
                    try
                    {
                        ProcessEntry(folder, path, findRegex, isPreview);
                    }
                    catch (Exception ex)
                    {
                        failed = true;
                        RaiseStatus("Failed processing '{0}'. {1}".FormatString(path, ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                failed = true;
                RaiseStatus("Failed processing '{0}'. {1}".FormatString(folder, ex.Message));
            }

            RunPlugIns(failed ? "failedFileOps" : "successFileOps", isPreview, folder);
            AppStatus?.Invoke(this, new ChoFileProcessStatusEventArgs("Processing '{0}' {1}.".FormatString(folder, failed ? "failed" : "completed"),
                failed ? ChoFileProcessStatus.FAILED : ChoFileProcessStatus.SUCCESS));
        }

        private List<string> GetEntries(string folder)
        {
            List<string> entries = new List<string>();
            if (_appSettings.MatchFile)
                entries.AddRange(Directory.GetFiles(folder));
            foreach (string subFolder in Directory.GetDirectories(folder))
            {
                if (_appSettings.IncludeSubDir)
                    entries.AddRange(GetEntries(subFolder));
                if (_appSettings.MatchDir)
                    entries.Add(subFolder);
            }
            return entries;
        }

        private void ProcessEntry(string folder, string path, Regex findRegex, bool isPreview)
        {
            bool isFolder = Directory.Exists(path);
            string name = Path.GetFileName(path);
            Match match = findRegex.Match(name);
            if (!match.Success)
                return;

            if (!RunPlugIns("matchFileOps", isPreview, isFolder, name, path))
                return;

            // Under Copy/Move To an entry keeps its folder relative to the one processed.
            string destFolder = Path.GetDirectoryName(path);
            if (!_appSettings.CopyMoveToFolder.IsNullOrWhiteSpace())
                destFolder = Path.Combine(_appSettings.CopyMoveToFolder, destFolder.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar));
            string destPath = Path.GetFullPath(Path.Combine(destFolder, Transform(GetReplacedName(name, findRegex, match), _appSettings.TransText)));

            foreach (ChoPlugInBuilderProperty plugIn in _plugIns.GetPlugIns("processFileOps"))
            {
                string plugInDestPath = RunPlugIn("processFileOps", plugIn, isPreview, isFolder, name, destPath);
                if (!plugInDestPath.IsNullOrWhiteSpace())
                    destPath = plugInDestPath;
            }

            if (destPath == path)
                return;

            // A name that differs only in case is the entry itself on a case-insensitive file system.
            if (Exists(destPath) && !String.Equals(destPath, path, StringComparison.OrdinalIgnoreCase))
            {
                if (_appSettings.Overwrite)
                {
                    if (!isPreview)
                        Delete(destPath);
                }
                else if (_appSettings.ResolveCollision)
                    destPath = GetFreePath(destPath);
                else
                {
                    RaiseStatus("Skipped '{0}', '{1}' already exists.".FormatString(path, destPath));
                    return;
                }
            }

            if (isPreview)
            {
                RaiseStatus("{0} -> {1}".FormatString(path, destPath));
                return;
            }

            bool isCopy = _appSettings.CopyFiles;
            ChoDirectory.CreateDirectoryFromFilePath(destPath);
            if (isCopy && isFolder)
                CopyDirectory(path, destPath);
            else if (isCopy)
                File.Copy(path, destPath);
            else if (isFolder)
                Directory.Move(path, destPath);
            else
                File.Move(path, destPath);

            // A folder is undone before the entries recorded earlier, which may lie inside it; a copy is undone by
            // deleting it.
            if (isFolder)
                ChoUndoFileProcessManager.Default.Value.AddUndoEntryAtBegin(path, destPath, true, isCopy);
            else
                ChoUndoFileProcessManager.Default.Value.AddUndoEntry(path, destPath, false, isCopy);
            RaiseStatus("{0} {1} -> {2}".FormatString(isCopy ? "Copied" : "Moved", path, destPath));
        }

        /// <summary>
        /// A blank Replace keeps the name. With wildcards each * and ? of Replace takes the text that the next * or
        /// ? of Find matched, e.g. Find "*.txt" and Replace "*.bak" turn "a.txt" into "a.bak".
        /// </summary>
        private string GetReplacedName(string name, Regex findRegex, Match match)
        {
            string replace = _appSettings.FileReplaceMatchingExpr;
            if (replace.IsNullOrWhiteSpace())
                return name;
            if (_appSettings.RegexMatch)
                return findRegex.Replace(name, replace);

            int group = 1;
            return Regex.Replace(replace, @"[*?]", wildcard => group < match.Groups.Count ? match.Groups[group++].Value : String.Empty);
        }

        /// <summary>
        /// Applies each ';'-separated expression to the result of the one before. For example, "Trim();ToUpper()"
        /// turns " ab " into "AB". Expressions starting with "%%" or "{{" are expanded as written; anything else is a
        /// member call on the current text.
        /// </summary>
        public static string Transform(string text, string exprText)
        {
            foreach (var expr in ChoStringEx.SplitNTrim(exprText, ';'))
            {
                if (expr.StartsWithEx("%%") || expr.StartsWithEx("{{"))
                    text = ChoStringEx.ExpandProperties(expr, text);
                else
                    text = ChoStringEx.ExpandProperties("~~((string)@this).{0}~~".FormatString(expr), text);
            }
            return text;
        }

        private static bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        private static void Delete(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else
                File.Delete(path);
        }

        /// <summary>
        /// The first of "name (1).ext", "name (2).ext", ... that does not exist.
        /// </summary>
        private static string GetFreePath(string path)
        {
            for (int index = 1; ; index++)
            {
                string freePath = Path.Combine(Path.GetDirectoryName(path), "{0} ({1}){2}".FormatString(Path.GetFileNameWithoutExtension(path), index, Path.GetExtension(path)));
                if (!Exists(freePath))
                    return freePath;
            }
        }

        private static void CopyDirectory(string sourcePath, string destPath)
        {
            Directory.CreateDirectory(destPath);
            foreach (string filePath in Directory.GetFiles(sourcePath))
                File.Copy(filePath, Path.Combine(destPath, Path.GetFileName(filePath)));
            foreach (string folderPath in Directory.GetDirectories(sourcePath))
                CopyDirectory(folderPath, Path.Combine(destPath, Path.GetFileName(folderPath)));
        }
        #endregion Process

        #region Undo
        /// <summary>
        /// Reverses the changes recorded in an undo file, unless an undoFileOps plug-in answers false, and returns
        /// the plug-ins' messages.
        /// </summary>
        public string Undo(string undoFilePath)
        {
            bool isPreview = _appSettings.PreviewMode;
            StringBuilder messages = new StringBuilder();
            EventHandler<ChoFileProcessEventArgs> addMessage = (sender, e) => messages.AppendLine(e.Message);
            Status += addMessage;
            try
            {
                List<ChoUndoFileProcessState> entries = ChoObject.XmlDeserializeFromFile<List<ChoUndoFileProcessState>>(undoFilePath);
                if (RunPlugIns("undoFileOps", isPreview)
                    && entries.All(entry => RunPlugIns("undoFileOps", isPreview, entry.IsFolder, entry.SourceFilePath, entry.DestFilePath)))
                {
                    ChoUndoFileProcessManager.Default.Value.Undo(undoFilePath);
                }
            }
            finally
            {
                Status -= addMessage;
            }
            return messages.ToString().Trim();
        }
        #endregion Undo

        #region PlugIns
        /// <summary>
        /// Runs every plug-in of the group; false when one of them answers false.
        /// </summary>
        private bool RunPlugIns(string groupName, params object[] args)
        {
            bool answer = true;
            foreach (ChoPlugInBuilderProperty plugIn in _plugIns.GetPlugIns(groupName))
            {
                bool value;
                if (Boolean.TryParse(RunPlugIn(groupName, plugIn, args), out value) && !value)
                    answer = false;
            }
            return answer;
        }

        /// <summary>
        /// Gives the plug-in's result before any ';', and reports the message after it. A plug-in that fails is
        /// reported and gives null, so the run goes on without it.
        /// </summary>
        private string RunPlugIn(string groupName, ChoPlugInBuilderProperty plugIn, params object[] args)
        {
            try
            {
                string result = Convert.ToString(plugIn.Run(args));
                int separatorIndex = result.IndexOf(';');
                if (separatorIndex < 0)
                    return result;

                RaiseStatus(result.Substring(separatorIndex + 1));
                return result.Substring(0, separatorIndex);
            }
            catch (Exception ex)
            {
                RaiseStatus("PlugIn '{0}' of {1} failed. {2}".FormatString(plugIn.Name, groupName, ex.Message));
                return null;
            }
        }
        #endregion PlugIns

        private void RaiseStatus(string message)
        {
            Status?.Invoke(this, new ChoFileProcessEventArgs(message));
        }
    }
}
