/*
 * Supplies the default per-match script templates, one per language, under the configuration
 * section matchFileOpsDefaultScriptSection. Each template takes four positional values: preview
 * flag, folder flag, file name and file path, in that order. Every template reports true,
 * optionally with a status message after a semicolon. The C# and VB.NET templates return it, and
 * the batch, JScript and VBScript templates write it to standard output.
 */
using Cinchoo.Core;
using Cinchoo.Core.Configuration;
using Cinchoo.Core.Xml.Serialization;
using System;
using System.Linq;

namespace ChoBulkFileProcessor
{
    [ChoNameValueConfigurationSection("matchFileOpsDefaultScriptSection", Silent = false)]
    public class ChoMatchFileOpsDefaultScriptsSettings : ChoConfigurableObject, IChoDefaultScriptSettings
    {
        /// <summary>
        /// The body needs at least four args; with fewer it is skipped and true is still returned.
        /// args[0] and args[1] must be boxed bools and args[2] and args[3] strings, or the casts
        /// throw.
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
}

//TODO: return true/false with optional status message seperated by ;
return true;
")]
        public ChoCDATA CSharpScript { get; set; }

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
End If

'TODO: return true/false with optional status message seperated by ;
Return True
")]
        public ChoCDATA VBNetScript { get; set; }

        /// <summary>
        /// All four batch arguments are required. Any empty one jumps to endparse, so the script
        /// echoes True without setting IS_PREVIEW, IS_FOLDER, FILE_NAME or FILE_PATH.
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

REM return true/false with optional status message seperated by ;
@ECHO True
")]
        public ChoCDATA DOSScript { get; set; }

        /// <summary>
        /// Both flags arrive as strings and become booleans through a case-insensitive compare with
        /// "true". With fewer than four arguments, only the final echo runs.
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
}

//TODO: return true/false with optional status message seperated by ;
WScript.Echo(""True"");
")]
        public ChoCDATA JavaScript { get; set; }

        /// <summary>
        /// Assigns the four arguments by position as raw strings, without converting them.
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
End If

'TODO: return true/false with optional status message seperated by ;
WScript.Echo ""true""
")]
        public ChoCDATA VBScript { get; set; }
    }
}
