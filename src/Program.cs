using Cinchoo.Core;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace ChoBulkFileProcessor
{
    public static class Program
    {
        /// <summary>
        /// ChoBulkFileProcessor.exe [settings.blk] [/d:folder]: the first argument that names an existing file is
        /// the settings file to open.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            new Application().Run(new MainWindow(args.FirstOrDefault(File.Exists)));
        }
    }

    /// <summary>
    /// The shell extension starts the program with /d:&lt;folder&gt; for the folder it was invoked on.
    /// </summary>
    public class ChoShellExtCmdLineArgs
    {
        public ChoShellExtCmdLineArgs()
        {
            Directory = Environment.GetCommandLineArgs().Skip(1).Where(arg => arg.StartsWithEx("/d:")).Select(arg => arg.Substring(3)).FirstOrDefault();
        }

        public string Directory { get; private set; }
    }
}
