/*
 * Checks how plug-in scripts, stored in the shared settings by SetPlugIn, steer a run and an undo.
 * The tests cover letting a file through, rejecting it, choosing another destination, vetoing an
 * undo, and reporting a script that fails to compile.
 */
using System.IO;
using Xunit;

namespace ChoBulkFileProcessor.Tests
{
    public class ChoPlugInsTests : ChoTestFolder
    {
        public ChoPlugInsTests()
        {
            Settings.FileFindMatchingExpr = "*.txt";
            Settings.FileReplaceMatchingExpr = "*.bak";
            CreateFiles("a.txt");
        }

        [Fact]
        public void Match_template_lets_the_file_through()
        {
            SetPlugIn("matchFileOps", (string)new ChoMatchFileOpsDefaultScriptsSettings().CSharpScript);

            Run();

            Assert.Equal(new[] { "a.bak" }, Names());
            // The template casts its arguments, so wrong ones would fail it.
            Assert.DoesNotContain(Messages, message => message.StartsWith("PlugIn"));
        }

        [Fact]
        public void Match_plug_in_answering_false_skips_the_file_with_its_message()
        {
            // An answer of 'false;' followed by text rejects the file, and that text becomes the
            // message. args[2] carries the file name, as 'Not now: a.txt' shows.
            SetPlugIn("matchFileOps", "return \"false;Not now: \" + (string)args[2];");

            Run();

            Assert.Equal(new[] { "a.txt" }, Names());
            Assert.Contains("Not now: a.txt", Messages);
        }

        [Fact]
        public void Process_plug_in_hands_back_another_destination()
        {
            // The returned path keeps args[3]'s folder but takes 'moved_' plus the source name, so
            // a.txt becomes moved_a.txt instead of a.bak.
            SetPlugIn("processFileOps", "return System.IO.Path.Combine(System.IO.Path.GetDirectoryName((string)args[3]), \"moved_\" + (string)args[2]);");

            Run();

            Assert.Equal(new[] { "moved_a.txt" }, Names());
        }

        [Fact]
        public void Undo_plug_in_answering_false_keeps_the_run()
        {
            Run();
            string undoFilePath = ChoUndoFileProcessManager.Default.Value.Save();
            SetPlugIn("undoFileOps", "return args.Length == 1;");

            new ChoFileFolderProcessor().Undo(undoFilePath);

            Assert.Equal(new[] { "a.bak" }, Names());
        }

        [Fact]
        public void Plug_in_that_does_not_compile_is_reported_and_the_run_goes_on()
        {
            SetPlugIn("matchFileOps", "return no such thing;");

            Assert.Equal(ChoFileProcessStatus.SUCCESS, Run());

            Assert.Equal(new[] { "a.bak" }, Names());
            // 'Test' is the plug-in name that SetPlugIn gives.
            Assert.Contains(Messages, message => message.StartsWith("PlugIn 'Test' of matchFileOps failed."));
        }
    }
}
