/*
 * Checks the file-system wrapper's recursive copy inside a randomly named temp folder. Nested
 * files land at matching paths under the destination. Copying a second time onto files that
 * already exist throws IOException instead of overwriting them. The finally block deletes the
 * whole tree even when an assertion fails.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZalriLio.Shared.OSAbstractions.File;

namespace Backend.Tests
{
    public class FileSystemTests
    {
        [Fact]
        public void CopyAllFiles_CopiesNestedFoldersAndRefusesToOverwrite()
        {
            var fileSystem = new FileSystem();
            var root = Path.Combine(Path.GetTempPath(), fileSystem.GetRandomFileName());
            var source = Path.Combine(root, "src");
            var destination = Path.Combine(root, "dst");
            // Creating the nested "sub" path also creates the root and "src" folders above it.
            fileSystem.CreateDirectory(Path.Combine(source, "sub"));
            fileSystem.WriteAllText(Path.Combine(source, "a.sql"), "select 1", Encoding.UTF8);
            fileSystem.WriteAllText(Path.Combine(source, "sub", "b.sql"), "select 2", Encoding.UTF8);
            try
            {
                fileSystem.CopyAllFiles(source, destination);

                Assert.Equal("select 2", fileSystem.ReadAllText(Path.Combine(destination, "sub", "b.sql"), Encoding.UTF8));
                Assert.False(fileSystem.DirectoryIsAbsentOrEmpty(destination));
                Assert.Throws<IOException>(() => fileSystem.CopyAllFiles(source, destination));
            }
            finally
            {
                fileSystem.DeleteDirectory(root, true);
            }
        }
    }
}
