/*
 * Checks that transform text renames files, and that a transform that fails to compile keeps the
 * name and fails the run.
 */
using Xunit;

namespace ChoBulkFileProcessor.Tests
{
    public class ChoTransformTests : ChoTestFolder
    {
        [Fact]
        public void Transform_expressions_rename_the_files()
        {
            CreateFiles(" a.txt ", "b.txt");
            // The expressions are separated by ';' and each is expected to apply, so ' a.txt ' is
            // trimmed and upper-cased to 'A.TXT'.
            Settings.TransText = "Trim();ToUpper()";

            Run();

            Assert.Equal(new[] { "A.TXT", "B.TXT" }, Names());
        }

        [Fact]
        public void Transform_that_does_not_compile_is_reported_and_the_file_keeps_its_name()
        {
            CreateFiles("a.txt");
            Settings.TransText = "NoSuchMember()";

            Assert.Equal(ChoFileProcessStatus.FAILED, Run());

            Assert.Equal(new[] { "a.txt" }, Names());
            Assert.Contains(Messages, message => message.Contains("NoSuchMember"));
        }
    }
}
