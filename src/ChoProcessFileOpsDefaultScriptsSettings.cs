/*
 * Supplies the default process-file script templates under processFileOpsDefaultScriptSection,
 * with the same four inputs as the match templates: preview flag, folder flag, file name and file
 * path. Their output differs: instead of true they hand back the file path, optionally followed by
 * a status message after a semicolon. A template left as it is therefore returns the same path it
 * was given.
 */
using System;
using Cinchoo.Core;
using Cinchoo.Core.Configuration;
using Cinchoo.Core.Xml.Serialization;

namespace ChoBulkFileProcessor
{
    [ChoNameValueConfigurationSection("processFileOpsDefaultScriptSection", Silent = false)]
    public class ChoProcessFileOpsDefaultScriptsSettings : ChoConfigurableObject, IChoDefaultScriptSettings
    {
        /// <summary>
        /// Returns filePath only when at least four args are present; otherwise the result is null.
        /// For example, args {false, false, "a.txt", "C:\a.txt"} returns "C:\a.txt" unchanged.
        /// </summary>
        [ChoPropertyInfo("csScript", DefaultValue = @"if (args != null && args.Length >= 4)
{
    bool isPreview = (bool)args[0];
    bool isFolder = (bool)args[1];
    string fileName = (string)args[2];
    string filePath = (string)args[3];

    //TODO: Write custom code, return true/false
    if (isPreview)
    {
        //TODO: Do something when preview is ON
    }
    else
    {
        //TODO: Do something when preview is OFF

    }

    //TODO: return filepath with optional status message seperated by ;
    return filePath;
}

return null;
")]
        public ChoCDATA CSharpScript { get; set; }

        /// <summary>
        /// Returns Nothing, the VB.NET null, when args is missing or holds fewer than four entries,
        /// and filePath otherwise.
        /// </summary>
        [ChoPropertyInfo("vbNetScript", DefaultValue = @"If args IsNot Nothing AndAlso args.Length >= 4 Then
    Dim isPreview As Boolean = CBool(args(0))
    Dim isFolder As Boolean = CBool(args(1))
    Dim fileName As String = DirectCast(args(2), String)
    Dim filePath As String = DirectCast(args(3), String)

    'TODO: Write custom code, return true/false
    If isPreview Then
        'TODO: Do something when preview is ON

    Else
        'TODO: Do something when preview is OFF

    End If

    'TODO: return filepath with optional status message seperated by ;
    Return filePath
End If

Return Nothing
")]
        public ChoCDATA VBNetScript { get; set; }

        /// <summary>
        /// %~4 strips quotes from the path, so the echoed FILE_PATH is unquoted. An empty argument
        /// skips to endparse before any variable is set.
        /// </summary>
        [ChoPropertyInfo("dosScript", DefaultValue = @"@IF ""%~1""=="""" GOTO endparse
@IF ""%~2""=="""" GOTO endparse
@IF ""%~3""=="""" GOTO endparse
@IF ""%~4""=="""" GOTO endparse

@SET IS_PREVIEW=%~1
@SET IS_FOLDER=%~2
@SET FILE_NAME=%~3
@SET FILE_PATH=%~4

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

REM return filepath with optional status message seperated by ;
@ECHO %FILE_PATH%
")]
        public ChoCDATA DOSScript { get; set; }

        /// <summary>
        /// The echo sits inside the count check, so with fewer than four arguments nothing is
        /// written to standard output.
        /// </summary>
        [ChoPropertyInfo("javaScript", DefaultValue = @"if (WScript.Arguments.Count() >= 4)
{
    var isPreview = ""true"".toLowerCase() == WScript.Arguments(0).toLowerCase();
    var isFolder = ""true"".toLowerCase() == WScript.Arguments(1).toLowerCase();
    var fileName = WScript.Arguments(2);
    var filePath = WScript.Arguments(3);

    //TODO: Write custom code, return true/false
    if (isPreview)
    {
       //TODO: Do something when preview is ON
    }
    else
    {
       //TODO: Do something when preview is OFF
	}       

    //TODO: return filepath with optional status message seperated by ;
    WScript.Echo(filePath);
}
")]
        public ChoCDATA JavaScript { get; set; }

        /// <summary>
        /// As in the JScript template, the path is written only inside the argument check.
        /// </summary>
        [ChoPropertyInfo("vbScript", DefaultValue = @"If WScript.Arguments.Count >= 3 Then
    isPreview = WScript.Arguments.Item(0)
    isFolder = WScript.Arguments.Item(1)
    fileName = WScript.Arguments.Item(2)
    filePath = WScript.Arguments.Item(3)

    'TODO: Write custom code, return true/false
    If (isPreview) Then
       'TODO: Do something when preview is ON
    Else
       'TODO: Do something when preview is OFF
    End If

    'TODO: return filepath with optional status message seperated by ;
    WScript.Echo filePath
End If
")]
        public ChoCDATA VBScript { get; set; }
    }
}
