// Stand-in for the Cinchoo framework's assembly loader: loads the assemblies of a plug-ins folder.
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Cinchoo.Core.Reflection
{
    public class ChoGlobalAssemblyFactory
    {
        public static readonly ChoGlobalAssemblyFactory Me = new ChoGlobalAssemblyFactory();

        private readonly List<Assembly> _assemblies = new List<Assembly>();

        /// <summary>
        /// What LoadAssemblies has loaded, which compiled scripts reference.
        /// </summary>
        public Assembly[] Assemblies
        {
            get { lock (_assemblies) return _assemblies.ToArray(); }
        }

        public void LoadAssemblies(string folder)
        {
            foreach (string filePath in Directory.GetFiles(folder, "*.dll"))
            {
                Assembly assembly = Assembly.LoadFrom(filePath);
                lock (_assemblies)
                {
                    if (!_assemblies.Contains(assembly))
                        _assemblies.Add(assembly);
                }
            }
        }
    }
}
