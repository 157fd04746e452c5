using System;
using System.IO;
using Xunit;

// The tests change the current directory, environment variables and the registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallerUtil.Tests
{
    /// <summary>
    /// A new temporary folder made the current directory; Dispose puts the old one back.
    /// </summary>
    public sealed class TempDirectory : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();

        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TempDirectory()
        {
            Directory.CreateDirectory(Path);
            Directory.SetCurrentDirectory(Path);
        }

        public string File(string name, string text)
        {
            string path = System.IO.Path.Combine(Path, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(Path, true);
        }
    }
}
