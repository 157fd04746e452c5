/*
 * Wraps deletes and moves of files and directories, turning exceptions into numeric codes or
 * console messages. It also removes one fixed folder under the 32-bit Program Files directory
 * chosen by ProgramFilesx86. The methods share no state and can be called in any order.
 */
using System;
using System.IO;

namespace InstallerUtil
{
    public class FileIO
    {
        public int DeleteDirectory(string directory, bool recursive)
        {
            try
            {
                // Returns 1 on success and -1 for any exception, including a non-empty directory
                // when recursive is false.
                Directory.Delete(directory, recursive);
                return 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("The delete directory process failed: {0}", e.ToString());
                return -1;
            }
        }

        public void RecursiveFolderDelete(string rootPath, string folderToDelete)
        {
            foreach (string folderPath in Directory.GetDirectories(rootPath))
            {
                // A match is deleted with all its contents and is not descended into; e.g. "bin"
                // matches C:\a\bin but not C:\a\mybin because of the leading backslash. rootPath
                // itself is never tested, and exceptions are not caught, so the first failure
                // stops the walk.
                if (folderPath.EndsWith(@"\" + folderToDelete))
                {
                    Directory.Delete(folderPath, true);
                }
                else
                {
                    RecursiveFolderDelete(folderPath, folderToDelete);
                }

            }
        }

        public int FileMove(string sourceFilePath, string destFilePath)
        {
            // ArgumentNullException is caught before its base ArgumentException so the two keep
            // distinct codes, -1 and -3. IOException, including a missing source file, gives -4,
            // and exceptions of other types propagate.
            try
            {
                System.IO.File.Move(sourceFilePath, destFilePath);
                Console.WriteLine("The file move is complete.");
                return 1;
            }
            catch(ArgumentNullException)
            {
                Console.WriteLine("Path is a null reference.");
                return -1;
            }
            catch(System.Security.SecurityException)
            {
                Console.WriteLine("The caller does not have the required permission.");
                return -2;
            }
            catch(ArgumentException)
            {
                Console.WriteLine("Path is an empty string, contains only white spaces, or contains invalid characters.");
                return -3;
            }
            catch(IOException)
            {
                Console.WriteLine("An attempt was made to move a directory to a different volume, or destDirName already exists.");
                return -4;
            }
        }

        public int DirectoryMove(string sourceDirName, string destDirName)
        {
            try
            {
                // Uses the same codes as FileMove; a move across volumes or onto an existing name
                // raises IOException and returns -4.
                Directory.Move(sourceDirName, destDirName);
                Console.WriteLine("The directory move is complete.");
                return 1;
            }
            catch (ArgumentNullException)
            {
                Console.WriteLine("Path is a null reference.");
                return -1;
            }
            catch (System.Security.SecurityException)
            {
                Console.WriteLine("The caller does not have the required permission.");
                return -2;
            }
            catch (ArgumentException)
            {
                Console.WriteLine("Path is an empty string, contains only white spaces, or contains invalid characters.");
                return -3;
            }
            catch (IOException)
            {
                Console.WriteLine("An attempt was made to move a directory to a different volume, or destDirName already exists.");
                return -4;
            }
        }

        public void DeleteLavaProgramFilesDirectory()
        {
            // Any failure is swallowed, so callers get no signal.
            // DeleteLavaTMPProgramFilesDirectory does the same delete but reports the outcome as a
            // message.
            try
            {
                string lavaPath = System.IO.Path.Combine(ProgramFilesx86(), @"PELDERIO Syvoto\Lava Treatment Management Portal");

                if (Directory.Exists(lavaPath) == true)
                {
                    Directory.Delete(lavaPath, true);
                }
            }
            catch (Exception)
            {
            }
        }

        public string DeleteLavaTMPProgramFilesDirectory()
        {
            // Computed outside the try so it can appear in every returned message.
            string lavaPath = System.IO.Path.Combine(ProgramFilesx86(), @"PELDERIO Syvoto\Lava Treatment Management Portal");

            try
            {
                if (Directory.Exists(lavaPath) == true)
                {
                    Directory.Delete(lavaPath, true);
                    return "Successfully deleted " + lavaPath;
                }
                else
                {
                    return lavaPath + " folder does not exist.";
                }
            }
            catch (Exception e)
            {
                return "Failed to delete " + lavaPath + ".  " + e.Message;
            }
        }

        private string ProgramFilesx86()
        {
            // A 64-bit process, or a 32-bit process under WOW64 where PROCESSOR_ARCHITEW6432 is
            // set, uses ProgramFiles(x86). A 32-bit process on 32-bit Windows falls back to
            // ProgramFiles.
            if ((8 == IntPtr.Size) 
                || (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles");
        }
    }
}
