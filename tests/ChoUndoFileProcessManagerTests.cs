using System.IO;
using Xunit;

// The settings and the undo manager are shared by the whole program, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChoBulkFileProcessor.Tests
{
    public class ChoUndoFileProcessManagerTests : ChoTestFolder
    {
        [Fact]
        public void Undo_moves_a_saved_entry_back()
        {
            string sourcePath = CreateFiles("say \"hi\".txt")[0];
            string destPath = Path.Combine(FolderPath, "renamed.txt");
            File.Move(sourcePath, destPath);

            ChoUndoFileProcessManager manager = new ChoUndoFileProcessManager();
            manager.AddUndoEntry(sourcePath, destPath);
            manager.Undo(manager.Save());

            Assert.True(File.Exists(sourcePath));
            Assert.False(File.Exists(destPath));
        }
    }
}
