/*
 * Supplies the default undo script templates under undoFileOpsDefaultScriptSection. They accept
 * either the preview flag alone or the preview flag followed by a folder flag, a source path and a
 * destination path, and they branch on which form arrived. Each reports true, optionally with a
 * status message after a semicolon. The C# and VB.NET templates return it and the other templates
 * write it to standard output.
 */
using System;
using Cinchoo.Core;
using Cinchoo.Core.Configuration;
using Cinchoo.Core.Xml.Serialization;

namespace ChoBulkFileProcessor
{
    [ChoNameValueConfigurationSection("undoFileOpsDefaultScriptSection", Silent = false)]
    public class ChoUndoFileOpsDefaultScriptsSettings : ChoConfigurableObject, IChoDefaultScriptSettings
    {
        /// <summary>
        /// Reads args by count. With one to three entries only args[0] is used, so isFolder stays
        /// null and both paths stay null; with four or more, all four are cast. For example, args
        /// {true} takes the short branch with isPreview true. A null args skips everything and
        /// returns true.
        /// </summary>
        [ChoPropertyInfo("csScript", DefaultValue = @"if (args != null)
{
    bool isPreview = false;
    bool? isFolder = null;
    string srcFilePath = null;
    string destFilePath = null;

    if (args.Length >= 1)
        isPreview = (bool)args[0];
    if (args.Length >= 4)
    {
        isFolder = (bool)args[1];
        srcFilePath = (string)args[2];
        destFilePath = (string)args[3];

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
    else
    {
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
}

//TODO: return true/false with optional status message seperated by ;
return true;
")]
        public ChoCDATA CSharpScript { get; set; }

        /// <summary>
        /// Dim isFolder As Boolean = Nothing yields False, so in the short form isFolder is False
        /// here rather than null as in the C# template.
        /// </summary>
        [ChoPropertyInfo("vbNetScript", DefaultValue = @"If args IsNot Nothing Then
	Dim isPreview As Boolean = False
	Dim isFolder As Boolean = Nothing
	Dim srcFilePath As String = Nothing
	Dim destFilePath As String = Nothing

	If args.Length >= 1 Then
		isPreview = CBool(args(0))
	End If
	If args.Length >= 4 Then
		isFolder = CBool(args(1))
		srcFilePath = DirectCast(args(2), String)
		destFilePath = DirectCast(args(3), String)

	    'TODO: Write custom code, return true/false
	    If isPreview Then
		    'TODO: Do something when preview is ON

	    Else
		    'TODO: Do something when preview is OFF

	    End If
    Else
	    'TODO: Write custom code, return true/false
	    If isPreview Then
		    'TODO: Do something when preview is ON

	    Else
		    'TODO: Do something when preview is OFF

	    End If
    End If

End If

'TODO: return true/false with optional status message seperated by ;
Return True
")]
        public ChoCDATA VBNetScript { get; set; }

        /// <summary>
        /// Only the preview flag is required. %~2 to %~4 may be empty, and SET with an empty value
        /// leaves IS_FOLDER, SRC_FILE_PATH and DEST_FILE_PATH undefined.
        /// </summary>
        [ChoPropertyInfo("dosScript", DefaultValue = @"@IF ""%~1""=="""" GOTO endparse

@SET IS_PREVIEW=%~1
@SET IS_FOLDER=%~2
@SET SRC_FILE_PATH=%~3
@SET DEST_FILE_PATH=%~4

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
        /// Positions 2 and 3 land in fileName and filePath, which the C# template calls srcFilePath
        /// and destFilePath. With one to three arguments, those variables stay undefined.
        /// </summary>
        [ChoPropertyInfo("javaScript", DefaultValue = @"if (WScript.Arguments.Count() >= 1)
{
    var isPreview = ""true"".toLowerCase() == WScript.Arguments(0).toLowerCase();

    var isFolder;
    var fileName;
    var filePath;
    if (WScript.Arguments.Count() >= 4)
    {
        isFolder = ""true"".toLowerCase() == WScript.Arguments(1).toLowerCase();
        fileName = WScript.Arguments(2);
        filePath = WScript.Arguments(3);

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
    else
    {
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
}

//TODO: return true/false with optional status message seperated by ;
WScript.Echo(""True"");
")]
        public ChoCDATA JavaScript { get; set; }

        /// <summary>
        /// Follows the JScript template's nesting: the preview flag is read once, and the other
        /// three values are read only when four arguments exist.
        /// </summary>
        [ChoPropertyInfo("vbScript", DefaultValue = @"If WScript.Arguments.Count >= 1 Then
    isPreview = WScript.Arguments.Item(0)

    If WScript.Arguments.Count >= 4 Then
        isFolder = WScript.Arguments.Item(1)
        fileName = WScript.Arguments.Item(2)
        filePath = WScript.Arguments.Item(3)

        'TODO: Write custom code, return true/false
        If (isPreview) Then
           'TODO: Do something when preview is ON
        Else
           'TODO: Do something when preview is OFF
        End If
    Else
        'TODO: Write custom code, return true/false
        If (isPreview) Then
           'TODO: Do something when preview is ON
        Else
           'TODO: Do something when preview is OFF
        End If
    End If

End If

'TODO: return true/false with optional status message seperated by ;
WScript.Echo ""true""
")]
        public ChoCDATA VBScript { get; set; }
    }
}
