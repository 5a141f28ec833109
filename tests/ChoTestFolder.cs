/*
 * Base class for the processor tests. Each instance gets its own temporary folder named by a new
 * GUID, and resets the shared settings and undo manager both on creation and on disposal. It also
 * offers helpers to create files, list names, run a processor while collecting its messages and
 * status, and install one plug-in script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinchoo.Core;

namespace ChoBulkFileProcessor.Tests
{
    /// <summary>
    /// A temporary folder to process, the default settings, and a processor's messages.
    /// </summary>
    public abstract class ChoTestFolder : IDisposable
    {
        protected readonly string FolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        protected readonly ChoAppSettings Settings = new ChoAppSettings();
        protected readonly List<string> Messages = new List<string>();

        protected ChoTestFolder()
        {
            Directory.CreateDirectory(FolderPath);
            Settings.Reset();
            ChoUndoFileProcessManager.Default.Value.Initialize();
        }

        protected string[] CreateFiles(params string[] relativePaths)
        {
            string[] paths = relativePaths.Select(relativePath => Path.Combine(FolderPath, relativePath)).ToArray();
            foreach (string path in paths)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Parent folders are made first, so nested paths such as sub/a.txt work. Writing
                // each file's own name as its content lets a test tell afterwards which file ended
                // up at a path.
                File.WriteAllText(path, Path.GetFileName(path));
            }
            return paths;
        }

        protected string[] Names()
        {
            // Takes only the folder's direct entries, sorted ordinally so that expected arrays can
            // be written in one fixed order whatever the file system returns.
            return Directory.GetFileSystemEntries(FolderPath).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Processes the folder as a Run does, and gives the folder's AppStatus.
        /// </summary>
        protected ChoFileProcessStatus? Run()
        {
            // Stays null unless AppStatus is raised before Process returns.
            ChoFileProcessStatus? status = null;
            ChoFileFolderProcessor processor = new ChoFileFolderProcessor();
            processor.Status += (sender, e) => Messages.Add(e.Message);
            processor.AppStatus += (sender, e) => status = e.CleanupStatus;
            processor.Process(FolderPath);
            return status;
        }

        protected void SetPlugIn(string groupName, string scriptText)
        {
            ChoPlugInsDefinition definition = new ChoPlugInsDefinition();
            ChoPlugInsGroup group = new ChoPlugInsGroup { Name = groupName };
            group.PlugIns.Add(new ChoPlugInBuilderProperty { Name = "Test", ScriptType = ChoScriptType.CSharp, ScriptText = scriptText });
            definition.Groups.Add(group);
            // Assigning the XML replaces any earlier definition, leaving exactly one group that
            // holds one plug-in.
            Settings.PlugInsDef = definition.ToXml();
        }

        public void Dispose()
        {
            Settings.Reset();
            ChoUndoFileProcessManager.Default.Value.Initialize();
            Directory.Delete(FolderPath, true);
        }
    }
}
