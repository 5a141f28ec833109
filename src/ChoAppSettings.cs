using Cinchoo.Core;
using Cinchoo.Core.Configuration;
using System;
using System.IO;
using System.Linq;

namespace ChoBulkFileProcessor
{
    /// <summary>
    /// The settings of the window, which a .blk file holds. Every instance shares the values, so the processor
    /// and the undo manager read what the window set.
    /// </summary>
    [ChoNameValueConfigurationSection("bulkFileProcessorSettings")]
    public class ChoAppSettings : ChoConfigurableObject
    {
        private static readonly string[] PlugInsGroupNames = { "beginFileOps", "matchFileOps", "processFileOps", "successFileOps", "failedFileOps", "undoFileOps" };

        #region Settings
        /// <summary>
        /// ';'-joined folders to process.
        /// </summary>
        [ChoPropertyInfo("directories")]
        public string Directories
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// ';'-joined folders whose assemblies are loaded at start, for the script plug-ins.
        /// </summary>
        [ChoPropertyInfo("plugInsFolders")]
        public string PlugInsFolders
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// The plug-ins definition XML; blank runs no plug-ins.
        /// </summary>
        [ChoPropertyInfo("plugInsDef")]
        public string PlugInsDef
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Where undo files are saved; blank means UndoScripts in the program's folder.
        /// </summary>
        [ChoPropertyInfo("undoScriptsFolder")]
        public string UndoScriptsFolder
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Blank renames in place; else each entry goes to the same relative folder under this one.
        /// </summary>
        [ChoPropertyInfo("copyMoveToFolder")]
        public string CopyMoveToFolder
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("moveFiles", DefaultValue = "True")]
        public bool MoveFiles
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("copyFiles", DefaultValue = "False")]
        public bool CopyFiles
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("previewMode", DefaultValue = "False")]
        public bool PreviewMode
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("includeSubDir", DefaultValue = "False")]
        public bool IncludeSubDir
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("overwrite", DefaultValue = "False")]
        public bool Overwrite
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("resolveCollision", DefaultValue = "False")]
        public bool ResolveCollision
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("matchFile", DefaultValue = "True")]
        public bool MatchFile
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("matchDir", DefaultValue = "False")]
        public bool MatchDir
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("fileFindMatchingExpr")]
        public string FileFindMatchingExpr
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("fileReplaceMatchingExpr")]
        public string FileReplaceMatchingExpr
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// ';'-separated expressions applied in turn to each new name.
        /// </summary>
        [ChoPropertyInfo("transText")]
        public string TransText
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("wildcardMatch", DefaultValue = "True")]
        public bool WildcardMatch
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        [ChoPropertyInfo("regexMatch", DefaultValue = "False")]
        public bool RegexMatch
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }
        #endregion Settings

        #region PlugIns Definition
        private static string DefaultPlugInsDef
        {
            get
            {
                ChoPlugInsDefinition definition = new ChoPlugInsDefinition();
                definition.Groups.AddRange(PlugInsGroupNames.Select(name => new ChoPlugInsGroup { Name = name }));
                return definition.ToXml();
            }
        }

        /// <summary>
        /// Writes the definition, or an empty one of each group when there is none, to a file for the plug-in editor.
        /// </summary>
        public string GetPlugInsDefFile()
        {
            string filePath = Path.Combine(Path.GetTempPath(), "ChoBulkFileProcessor.PlugIns.xml");
            File.WriteAllText(filePath, PlugInsDef.IsNullOrWhiteSpace() ? DefaultPlugInsDef : PlugInsDef);
            return filePath;
        }

        public void VerifyPlugInsDef()
        {
            ChoPlugInsDefinition.Parse(PlugInsDef);
        }

        public void ResetPlugInsDef()
        {
            PlugInsDef = DefaultPlugInsDef;
        }
        #endregion PlugIns Definition
    }
}
