// Stand-in for the Cinchoo framework's code runner: compiles statements with the framework's CodeDom providers and
// runs them.
using Cinchoo.Core.Reflection;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cinchoo.Core.Compiler
{
    public class ChoCodeDomProvider
    {
        private const string CSharpTemplate = @"using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class ChoScript
{{
    public static object Run(object[] args)
    {{
{0}
        return null;
    }}
}}";

        private const string VBNetTemplate = @"Imports System
Imports System.Collections.Generic
Imports System.IO
Imports System.Linq

Public Module ChoScript
    Public Function Run(ByVal args As Object()) As Object
{0}
        Return Nothing
    End Function
End Module";

        // Compiling is slow, so a text that runs once per file is compiled only once.
        private static readonly Dictionary<string, MethodInfo> _compiled = new Dictionary<string, MethodInfo>();

        private readonly string _statements;
        private readonly ChoScriptType _scriptType;

        /// <param name="scriptType">CSharp or VBNet; the statements may read args and return a value.</param>
        public ChoCodeDomProvider(string statements, ChoScriptType scriptType = ChoScriptType.CSharp)
        {
            _statements = statements;
            _scriptType = scriptType;
        }

        public void ExecuteAction()
        {
            ExecuteFunc();
        }

        public object ExecuteFunc(params object[] args)
        {
            try
            {
                return Compile().Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        private MethodInfo Compile()
        {
            string source = (_scriptType == ChoScriptType.VBNet ? VBNetTemplate : CSharpTemplate).FormatString(_statements);
            lock (_compiled)
            {
                MethodInfo method;
                if (_compiled.TryGetValue(source, out method))
                    return method;

                CodeDomProvider provider = _scriptType == ChoScriptType.VBNet ? (CodeDomProvider)new VBCodeProvider() : new CSharpCodeProvider();
                CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
                parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", typeof(ChoCodeDomProvider).Assembly.Location });
                // Assemblies loaded from the plug-ins folders are there for the scripts to use.
                parameters.ReferencedAssemblies.AddRange(ChoGlobalAssemblyFactory.Me.Assemblies.Select(assembly => assembly.Location).ToArray());

                CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
                if (results.Errors.HasErrors)
                    throw new ApplicationException(String.Join(Environment.NewLine, results.Errors.Cast<CompilerError>().Where(error => !error.IsWarning).Select(error => error.ToString())));

                method = results.CompiledAssembly.GetType("ChoScript").GetMethod("Run");
                _compiled.Add(source, method);
                return method;
            }
        }
    }
}
