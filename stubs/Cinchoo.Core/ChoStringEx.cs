// Stand-in for the Cinchoo framework's string helpers: only the members the program calls.
using Cinchoo.Core.Compiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cinchoo.Core
{
    public static class ChoStringEx
    {
        // ~~expr~~ is tried before ~expr~, so a doubled tilde is never read as an empty ~~ pair.
        private static readonly Regex _propertyRegex = new Regex(@"~~(?<expr>.+?)~~|~(?<expr>.+?)~|\{\{(?<expr>.+?)\}\}|%%(?<env>.+?)%%");

        public static string FormatString(this string format, params object[] args)
        {
            return String.Format(format, args);
        }

        public static bool IsNullOrWhiteSpace(this string text)
        {
            return String.IsNullOrWhiteSpace(text);
        }

        public static string[] SplitNTrim(this string text)
        {
            return SplitNTrim(text, ';');
        }

        /// <summary>
        /// Blank parts are dropped, so "a; ;b;" gives "a" and "b".
        /// </summary>
        public static string[] SplitNTrim(this string text, char separator)
        {
            if (text == null)
                return new string[0];

            return text.Split(separator).Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
        }

        public static bool StartsWithEx(this string text, string value)
        {
            return text != null && text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces each ~expr~, ~~expr~~ and {{expr}} by the value of the C# expression, in which @this is the
        /// context, and each %%NAME%% by that environment variable (kept as written when it is not set). The rest
        /// of the text is kept. An expression that does not compile throws with the compiler's message.
        /// </summary>
        public static string ExpandProperties(this string text, object context)
        {
            if (text == null)
                return null;

            return _propertyRegex.Replace(text, match =>
            {
                if (match.Groups["env"].Success)
                    return Environment.GetEnvironmentVariable(match.Groups["env"].Value) ?? match.Value;

                string statements = "object @this = args[0];{0}return {1};".FormatString(Environment.NewLine, match.Groups["expr"].Value);
                return Convert.ToString(new ChoCodeDomProvider(statements).ExecuteFunc(context));
            });
        }
    }
}
