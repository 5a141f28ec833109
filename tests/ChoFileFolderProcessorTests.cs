/*
 * Runs the folder processor end to end against a fresh temporary folder. Each test creates files,
 * adjusts the shared settings, runs through the base class's Run and checks the resulting names,
 * messages or status. Undo cases replay the file that the undo manager's Save writes, through a
 * new processor's Undo.
 */
using System.IO;
using Cinchoo.Core;
using Xunit;

namespace ChoBulkFileProcessor.Tests
{
    public class ChoFileFolderProcessorTests : ChoTestFolder
    {
        /// <summary>
        /// Runs after the base constructor has reset the settings, so every test here starts from
        /// this pair, where '*.txt' to '*.bak' turns a.txt into a.bak.
        /// </summary>
        public ChoFileFolderProcessorTests()
        {
            Settings.FileFindMatchingExpr = "*.txt";
            Settings.FileReplaceMatchingExpr = "*.bak";
        }

        [Fact]
        public void Run_renames_matching_files_in_place()
        {
            CreateFiles("a.txt", "b.txt", "c.log");

            Assert.Equal(ChoFileProcessStatus.SUCCESS, Run());
            Assert.Equal(new[] { "a.bak", "b.bak", "c.log" }, Names());
        }

        [Fact]
        public void Undo_of_the_saved_run_brings_the_names_back()
        {
            CreateFiles("a.txt", "b.txt");
            Run();
            string undoFilePath = ChoUndoFileProcessManager.Default.Value.Save();

            new ChoFileFolderProcessor().Undo(undoFilePath);

            Assert.Equal(new[] { "a.txt", "b.txt" }, Names());
        }

        [Fact]
        public void Preview_changes_nothing_and_reports_source_and_destination()
        {
            string[] paths = CreateFiles("a.txt");
            Settings.PreviewMode = true;

            Run();

            Assert.Equal(new[] { "a.txt" }, Names());
            // Preview reports the full source and destination paths joined by ' -> '. Since
            // nothing moved, the undo manager is expected to have nothing to undo.
            Assert.Contains("{0} -> {1}".FormatString(paths[0], Path.Combine(FolderPath, "a.bak")), Messages);
            Assert.False(ChoUndoFileProcessManager.Default.Value.CanUndo);
        }

        [Fact]
        public void Regex_replace_takes_group_references()
        {
            CreateFiles("IMG_0001.jpg", "notes.txt");
            Settings.WildcardMatch = false;
            Settings.RegexMatch = true;
            // $1 refers to the digits the pattern captures, so IMG_0001.jpg is expected to become
            // photo-0001.jpg, while notes.txt fails the pattern and stays.
            Settings.FileFindMatchingExpr = @"^IMG_(\d+)\.jpg$";
            Settings.FileReplaceMatchingExpr = "photo-$1.jpg";

            Run();

            Assert.Equal(new[] { "notes.txt", "photo-0001.jpg" }, Names());
        }

        [Fact]
        public void Copy_under_CopyMoveTo_keeps_the_sub_folder()
        {
            CreateFiles(Path.Combine("sub", "a.txt"));
            string copyMoveToFolder = Path.Combine(FolderPath, "out");
            Settings.MoveFiles = false;
            Settings.CopyFiles = true;
            Settings.IncludeSubDir = true;
            Settings.CopyMoveToFolder = copyMoveToFolder;

            Run();

            Assert.True(File.Exists(Path.Combine(FolderPath, "sub", "a.txt")));
            Assert.True(File.Exists(Path.Combine(copyMoveToFolder, "sub", "a.bak")));
        }

        [Fact]
        public void Existing_destination_is_skipped_overwritten_or_given_a_free_name()
        {
            // a.bak already exists, so the first run skips a.txt. With ResolveCollision on, the
            // second run expects 'a (1).bak', which sorts before 'a.bak' because a space is lower
            // than a dot in ordinal order.
            CreateFiles("a.txt", "a.bak");
            Run();
            Assert.Equal(new[] { "a.bak", "a.txt" }, Names());
            Assert.Contains(Messages, message => message.Contains("already exists"));

            Settings.ResolveCollision = true;
            Run();
            Assert.Equal(new[] { "a (1).bak", "a.bak" }, Names());

            CreateFiles("b.txt", "b.bak");
            // ResolveCollision is still on, yet the test expects b.bak to be replaced. Its content
            // 'b.txt' shows that the renamed file won, since CreateFiles writes each file's own
            // name into it.
            Settings.Overwrite = true;
            Run();
            Assert.Equal(new[] { "a (1).bak", "a.bak", "b.bak" }, Names());
            Assert.Equal("b.txt", File.ReadAllText(Path.Combine(FolderPath, "b.bak")));
        }

        [Fact]
        public void Matched_folders_are_renamed_after_their_children_and_undone()
        {
            CreateFiles(Path.Combine("docs_old", "a_old"));
            Settings.FileFindMatchingExpr = "*_old";
            Settings.FileReplaceMatchingExpr = "*_new";
            Settings.IncludeSubDir = true;
            Settings.MatchDir = true;

            Run();
            Assert.True(File.Exists(Path.Combine(FolderPath, "docs_new", "a_new")));

            new ChoFileFolderProcessor().Undo(ChoUndoFileProcessManager.Default.Value.Save());
            Assert.True(File.Exists(Path.Combine(FolderPath, "docs_old", "a_old")));
        }
    }
}
