// Stand-in for the Cinchoo framework's tracing and file helpers, over System.Diagnostics and System.IO.
using System.Diagnostics;
using System.IO;

namespace Cinchoo.Core.Diagnostics
{
    public static class ChoTrace
    {
        public static void Debug(string message)
        {
            Trace.WriteLine(message);
        }

        public static void WriteLineIf(bool condition, string message)
        {
            Trace.WriteLineIf(condition, message);
        }
    }

    public static class ChoTraceSwitch
    {
        /// <summary>
        /// Its level is set by the "ChoSwitch" switch of the program's configuration file.
        /// </summary>
        public static readonly TraceSwitch Switch = new TraceSwitch("ChoSwitch", "Cinchoo trace switch");
    }
}

namespace Cinchoo.Core.IO
{
    public static class ChoDirectory
    {
        public static void CreateDirectoryFromFilePath(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
        }
    }

    public static class ChoFile
    {
        public static void Move(string sourceFilePath, string destFilePath)
        {
            File.Move(sourceFilePath, destFilePath);
        }
    }
}
