// Stand-in for the Cinchoo framework's script plug-ins: a definition XML of named groups of scripts, and the runner
// that runs a script with its arguments.
using Cinchoo.Core.Compiler;
using Cinchoo.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Cinchoo.Core
{
    public enum ChoScriptType
    {
        CSharp,
        VBNet,
        DOS,
        JavaScript,
        VBScript
    }

    public interface IChoScriptExtensionObject
    {
        bool IsScriptReadonly { get; }
        string ScriptText { get; set; }
    }

    /// <summary>
    /// The plug-ins definition, e.g.
    /// &lt;plugInsDefinition&gt;&lt;plugInGroup name="matchFileOps"&gt;&lt;plugIn name="PlugIn1" scriptType="CSharp"&gt;return true;&lt;/plugIn&gt;&lt;/plugInGroup&gt;&lt;/plugInsDefinition&gt;
    /// </summary>
    [XmlRoot("plugInsDefinition")]
    public class ChoPlugInsDefinition
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(ChoPlugInsDefinition));

        [XmlElement("plugInGroup")]
        public List<ChoPlugInsGroup> Groups = new List<ChoPlugInsGroup>();

        /// <summary>
        /// A blank text is a definition without plug-ins; a text that is not a definition throws.
        /// </summary>
        public static ChoPlugInsDefinition Parse(string xml)
        {
            if (xml.IsNullOrWhiteSpace())
                return new ChoPlugInsDefinition();

            using (StringReader reader = new StringReader(xml))
                return (ChoPlugInsDefinition)_serializer.Deserialize(reader);
        }

        public string ToXml()
        {
            using (StringWriter writer = new StringWriter())
            {
                _serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        public IEnumerable<ChoPlugInBuilderProperty> GetPlugIns(string groupName)
        {
            return Groups.Where(group => group.Name == groupName).SelectMany(group => group.PlugIns);
        }
    }

    public class ChoPlugInsGroup
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("plugIn")]
        public List<ChoPlugInBuilderProperty> PlugIns = new List<ChoPlugInBuilderProperty>();
    }

    /// <summary>
    /// One script plug-in. C# and VB.NET scripts are method bodies that read args and return the result; DOS,
    /// JavaScript and VBScript scripts get the args on their command line and write the result to standard output.
    /// </summary>
    public class ChoPlugInBuilderProperty : IChoScriptExtensionObject
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("scriptType")]
        public ChoScriptType ScriptType { get; set; }

        [XmlAttribute("readonly")]
        public bool IsScriptReadonly { get; set; }

        [XmlText]
        public string ScriptText { get; set; }

        public object Run(params object[] args)
        {
            if (ScriptType == ChoScriptType.CSharp || ScriptType == ChoScriptType.VBNet)
                return new ChoCodeDomProvider(ScriptText, ScriptType).ExecuteFunc(args);

            string scriptFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + (ScriptType == ChoScriptType.DOS ? ".bat" : ScriptType == ChoScriptType.JavaScript ? ".js" : ".vbs"));
            File.WriteAllText(scriptFilePath, ScriptText);
            try
            {
                string arguments = String.Join(" ", args.Select(arg => "\"{0}\"".FormatString(arg)));
                ProcessStartInfo startInfo = ScriptType == ChoScriptType.DOS
                    ? new ProcessStartInfo("cmd.exe", "/c \"\"{0}\" {1}\"".FormatString(scriptFilePath, arguments))
                    : new ProcessStartInfo("cscript.exe", "//nologo \"{0}\" {1}".FormatString(scriptFilePath, arguments));
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                using (Process process = Process.Start(startInfo))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // cmd echoes the commands that have no @ as well, so the result is the last line written.
                    return output.Split('\n').Select(line => line.Trim()).LastOrDefault(line => line.Length > 0);
                }
            }
            finally
            {
                File.Delete(scriptFilePath);
            }
        }
    }

    public class ChoPlugInBuilder
    {
        public ChoPlugInBuilder(ChoPlugInBuilderProperty plugInBuilderProperty)
        {
            PlugInBuilderProperty = plugInBuilderProperty;
        }

        public ChoPlugInBuilderProperty PlugInBuilderProperty { get; private set; }
    }

    public class ChoPlugInEventArgs : EventArgs
    {
        public ChoPlugInEventArgs(string plugInGroupName, ChoPlugInBuilder plugInBuilder)
        {
            PlugInGroupName = plugInGroupName;
            PlugInBuilder = plugInBuilder;
        }

        public string PlugInGroupName { get; private set; }
        public ChoPlugInBuilder PlugInBuilder { get; private set; }
    }

    /// <summary>
    /// What the plug-in editor offers. The stand-in editor has no file or group commands, so these flags are
    /// loaded, and may be set, but hide nothing.
    /// </summary>
    [ChoNameValueConfigurationSection("plugInEditorSettings")]
    public class ChoPlugInEditorSettings : ChoConfigurableObject
    {
        [ChoPropertyInfo("newPlugInDefFileVisible", DefaultValue = "True")]
        public bool NewPlugInDefFileVisible { get; set; }

        [ChoPropertyInfo("openPlugInDefFileVisible", DefaultValue = "True")]
        public bool OpenPlugInDefFileVisible { get; set; }

        [ChoPropertyInfo("saveAsPlugInDefFileVisible", DefaultValue = "True")]
        public bool SaveAsPlugInDefFileVisible { get; set; }

        [ChoPropertyInfo("savePlugInDefFileVisible", DefaultValue = "True")]
        public bool SavePlugInDefFileVisible { get; set; }

        [ChoPropertyInfo("addNewPlugInsGroupEnabled", DefaultValue = "True")]
        public bool AddNewPlugInsGroupEnabled { get; set; }

        [ChoPropertyInfo("renamePlugInsGroupEnabled", DefaultValue = "True")]
        public bool RenamePlugInsGroupEnabled { get; set; }

        [ChoPropertyInfo("deletePlugInsGroupEnabled", DefaultValue = "True")]
        public bool DeletePlugInsGroupEnabled { get; set; }
    }
}
