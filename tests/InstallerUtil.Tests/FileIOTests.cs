/*
 * Checks FileIO's delete and move helpers and the integer codes or messages they return. Each test
 * works inside its own TempDirectory, using relative names. The Program Files test points the
 * ProgramFiles(x86) variable at the temp folder and restores it afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace InstallerUtil.Tests
{
    public class FileIOTests
    {
        /// <summary>
        /// Relative to ProgramFiles(x86); the backslash makes it one folder name on Linux.
        /// </summary>
        private const string LAVA = @"PELDERIO Syvoto\Lava Treatment Management Portal";

        [Fact]
        public void DeleteDirectoryAndRecursiveFolderDelete()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                FileIO io = new FileIO();
                // On Linux a folder's own name must end in "\old" to match.
                Directory.CreateDirectory(Path.Combine(dir.Path, "root", "a", @"x\old", "inner"));
                Directory.CreateDirectory(Path.Combine(dir.Path, "root", "b", "old"));

                // Expected to remove the folder named x\old under a, together with its contents.
                io.RecursiveFolderDelete("root", "old");
                Assert.False(Directory.Exists(Path.Combine(dir.Path, "root", "a", @"x\old")));
                // A folder named just old survives, so the match includes the backslash.
                Assert.True(Directory.Exists(Path.Combine(dir.Path, "root", "b", "old")));

                // 1 means deleted; the second call finds nothing and gives -1.
                Assert.Equal(1, io.DeleteDirectory("root", true));
                Assert.False(Directory.Exists("root"));
                Assert.Equal(-1, io.DeleteDirectory("root", true));
            }
        }

        [Fact]
        public void FileMoveAndDirectoryMoveReturnTheirCodes()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                FileIO io = new FileIO();
                dir.File("a.txt", "a");
                dir.File("b.txt", "b");
                Directory.CreateDirectory("d1");
                Directory.CreateDirectory("d2");

                Assert.Equal(1, io.FileMove("a.txt", "c.txt"));
                Assert.Equal("a", File.ReadAllText("c.txt"));
                // The move codes are 1 for success, -1 for a null source, -3 for an empty source
                // and -4 when the destination exists.
                Assert.Equal(-1, io.FileMove(null, "x.txt"));
                Assert.Equal(-3, io.FileMove("", "x.txt"));
                Assert.Equal(-4, io.FileMove("b.txt", "c.txt"));

                Assert.Equal(1, io.DirectoryMove("d1", "d3"));
                Assert.True(Directory.Exists("d3"));
                Assert.Equal(-1, io.DirectoryMove(null, "d4"));
                Assert.Equal(-3, io.DirectoryMove("", "d4"));
                // d3 exists from the earlier move, so moving d2 onto it gives -4.
                Assert.Equal(-4, io.DirectoryMove("d2", "d3"));
            }
        }

        [Fact]
        public void DeletesThePortalFolderUnderProgramFiles()
        {
            // The environment is shared by the whole process, so the old value is restored in the
            // finally.
            string previous = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            using (TempDirectory dir = new TempDirectory())
            {
                try
                {
                    // Makes the Program Files folder resolve inside the temp folder, so the
                    // deletes touch only test files.
                    Environment.SetEnvironmentVariable("ProgramFiles(x86)", dir.Path);
                    string lava = Path.Combine(dir.Path, LAVA);
                    FileIO io = new FileIO();

                    Directory.CreateDirectory(Path.Combine(lava, "bin"));
                    // The folder still holds bin, so a non-empty folder is expected to go as well.
                    io.DeleteLavaProgramFilesDirectory();
                    Assert.False(Directory.Exists(lava));

                    Directory.CreateDirectory(lava);
                    Assert.Equal("Successfully deleted " + lava, io.DeleteLavaTMPProgramFilesDirectory());
                    Assert.False(Directory.Exists(lava));
                    // A second delete reports that the folder is missing rather than throwing.
                    Assert.Equal(lava + " folder does not exist.", io.DeleteLavaTMPProgramFilesDirectory());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ProgramFiles(x86)", previous);
                }
            }
        }
    }
}
