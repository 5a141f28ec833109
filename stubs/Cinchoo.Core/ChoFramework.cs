// Stand-in for the Cinchoo framework's application helpers: only the members the program calls.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Cinchoo.Core
{
    public static class ChoGuard
    {
        public static void ArgumentNotNullOrEmpty(string argument, string argumentName)
        {
            if (String.IsNullOrEmpty(argument))
                throw new ArgumentException("{0} must not be null or empty.".FormatString(argumentName), argumentName);
        }
    }

    public static class ChoPath
    {
        /// <summary>
        /// A relative path is taken from the program's folder, not from the current directory.
        /// </summary>
        public static string GetFullPath(string path)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
        }
    }

    public static class ChoObject
    {
        public static void XmlSerialize(string filePath, object target)
        {
            using (StreamWriter writer = new StreamWriter(filePath))
                new XmlSerializer(target.GetType()).Serialize(writer, target);
        }

        public static T XmlDeserializeFromFile<T>(string filePath)
        {
            using (StreamReader reader = new StreamReader(filePath))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }

    public static class ChoFramework
    {
        /// <summary>
        /// Removes the tray icon, which would otherwise stay in the tray after the program ends.
        /// </summary>
        public static void Shutdown()
        {
            if (ChoApplication._notifyIcon.IsValueCreated)
                ChoApplication._notifyIcon.Value.Dispose();
            Trace.Flush();
        }
    }

    public static class ChoApplication
    {
        internal static readonly Lazy<NotifyIcon> _notifyIcon = new Lazy<NotifyIcon>(() => new NotifyIcon
        {
            Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location),
            Text = Assembly.GetEntryAssembly().GetName().Name,
            Visible = true,
        });

        public static NotifyIcon NotifyIcon
        {
            get { return _notifyIcon.Value; }
        }

        /// <summary>
        /// Starts the program again with the arguments it was given, then ends this one.
        /// </summary>
        public static void Restart()
        {
            string arguments = String.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(arg => "\"{0}\"".FormatString(arg)));
            Process.Start(Assembly.GetEntryAssembly().Location, arguments);
            System.Windows.Application.Current.Shutdown();
        }
    }
}
