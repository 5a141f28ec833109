/*
 * Supplies the default bulk-operation script templates, one per language, as keys of the
 * name-value configuration section bulkFileOpsDefaultScriptSection. Each template takes a preview
 * flag first and a folder path second. It reports its outcome as true, optionally followed by a
 * status message after a semicolon. The C# and VB.NET templates return that value, while the
 * batch, JScript and VBScript templates write it to standard output.
 */
using Cinchoo.Core;
using Cinchoo.Core.Configuration;
using Cinchoo.Core.Xml.Serialization;
using System;
using System.Linq;

namespace ChoBulkFileProcessor
{
    [ChoNameValueConfigurationSection("bulkFileOpsDefaultScriptSection", Silent = false)]
    public class ChoBulkFileOpsDefaultScriptsSettings : ChoConfigurableObject, IChoDefaultScriptSettings
    {
        /// <summary>
        /// The body runs only when args is non-null and holds two or more entries. args[0] is cast
        /// to bool and args[1] to string, so other types in those positions throw
        /// InvalidCastException. Shorter input falls through to return true.
        /// </summary>
        [ChoPropertyInfo("csScript", DefaultValue = @"if (args != null && args.Length >= 2)
{
    bool isPreview = (bool)args[0];
    string folderPath = (string)args[1];

    //TODO: Write custom code, return true/false
    if (isPreview)
    {
        //TODO: Do something when preview is ON
    }
    else
    {
        //TODO: Do something when preview is OFF

    }
}

//TODO: return true/false with optional status message seperated by ;
return true;
")]
        public ChoCDATA CSharpScript { get; set; }

        /// <summary>
        /// CBool converts rather than casts, so args(0) may also arrive as a convertible value such
        /// as the string "True".
        /// </summary>
        [ChoPropertyInfo("vbNetScript", DefaultValue = @"If args IsNot Nothing AndAlso args.Length >= 2 Then
    Dim isPreview As Boolean = CBool(args(0))
    Dim folderPath As String = DirectCast(args(1), String)

    'TODO: Write custom code, return true/false
    If isPreview Then
        'TODO: Do something when preview is ON

    Else
        'TODO: Do something when preview is OFF
    End If
End If

'TODO: return true/false with optional status message seperated by ;
Return True
")]
        public ChoCDATA VBNetScript { get; set; }

        /// <summary>
        /// %~1 and %~2 strip surrounding quotes. If either is empty, the script skips to endparse
        /// and still echoes True.
        /// </summary>
        [ChoPropertyInfo("dosScript", DefaultValue = @"@IF ""%~1""=="""" GOTO endparse
@IF ""%~2""=="""" GOTO endparse

@SET IS_PREVIEW=%~1
@SET FOLDER_PATH=%~2

@REM Write custom code, return true/false

@IF /I ""%IS_PREVIEW%""==""True"" (
@REM TODO: Do something when preview is ON

@GOTO endparse
)

@IF /I ""%IS_PREVIEW""==""False"" (
@REM TODO: Do something when preview is OFF

@GOTO endparse
)

:endparse

REM TODO: return true/false with optional status message seperated by ;
@ECHO True
")]
        public ChoCDATA DOSScript { get; set; }

        /// <summary>
        /// Windows Script Host arguments are strings, so the preview flag comes from a
        /// case-insensitive compare with "true": "TRUE" gives true and anything else gives false.
        /// </summary>
        [ChoPropertyInfo("javaScript", DefaultValue = @"if (WScript.Arguments.Count() >= 2)
{
    var isPreview = ""true"".toLowerCase() == WScript.Arguments(0).toLowerCase();
    var folderPath = WScript.Arguments(1);

    //TODO: Write custom code, return true/false
    if (isPreview)
    {
       //TODO: Do something when preview is ON
    }
    else
    {
       //TODO: Do something when preview is OFF
	}       
}

//TODO: return true/false with optional status message seperated by ;
WScript.Echo(""True"");
")]
        public ChoCDATA JavaScript { get; set; }

        /// <summary>
        /// Both arguments are kept as the raw strings passed in, with no conversion.
        /// </summary>
        [ChoPropertyInfo("vbScript", DefaultValue = @"If WScript.Arguments.Count >= 2 Then
    isPreview = WScript.Arguments.Item(0)
    folderPath = WScript.Arguments.Item(1)

    'TODO: Write custom code, return true/false
    If (isPreview) Then
       'TODO: Do something when preview is ON
    Else
       'TODO: Do something when preview is OFF
    End If
End If

'TODO: return true/false with optional status message seperated by ;
WScript.Echo ""true""
")]
        public ChoCDATA VBScript { get; set; }
    }
}
