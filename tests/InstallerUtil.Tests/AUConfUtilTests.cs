/*
 * Checks that AUConfUtil.WriteVersionNumber rewrites the productVersion element of an XML file. It
 * must return false for a missing or empty path and throw for a version that doesn't parse, and a
 * failed call must leave the file's version unchanged.
 */
using System;
using System.IO;
using Xunit;

namespace InstallerUtil.Tests
{
    public class AUConfUtilTests
    {
        [Fact]
        public void WriteVersionNumberWritesTheVersionElement()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                string path = dir.File("app.config", "<configuration><productVersion>1.0.0.0</productVersion></configuration>");

                Assert.True(new AUConfUtil().WriteVersionNumber(path, "2.3.4.5"));
                Assert.Contains("<productVersion>2.3.4.5</productVersion>", File.ReadAllText(path));
            }
        }

        [Fact]
        public void WriteVersionNumberRefusesAMissingFileAndThrowsOnABadVersion()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                string path = dir.File("app.config", "<configuration><productVersion>1.0.0.0</productVersion></configuration>");
                AUConfUtil util = new AUConfUtil();

                Assert.False(util.WriteVersionNumber(Path.Combine(dir.Path, "missing.config"), "2.0"));
                Assert.False(util.WriteVersionNumber("", "2.0"));
                // ThrowsAny accepts ArgumentException or any subclass of it, so the test doesn't
                // depend on which parsing exception is raised.
                Assert.ThrowsAny<ArgumentException>(() => util.WriteVersionNumber(path, "two"));
                Assert.Contains("1.0.0.0", File.ReadAllText(path));
            }
        }
    }
}
