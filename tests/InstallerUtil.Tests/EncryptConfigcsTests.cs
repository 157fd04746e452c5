/*
 * Checks that EncryptConfigcs returns false and leaves the configuration text unchanged whenever a
 * named section group or section is missing or no names are given. Only calls that fail before
 * saving are tried.
 */
using System.IO;
using Xunit;

namespace InstallerUtil.Tests
{
    // Protecting a section can't be saved under Mono, so only the calls that return false before
    // saving run here.
    public class EncryptConfigcsTests
    {
        /// <summary>
        /// Declares group grp with section s1 as an AppSettingsSection and includes an empty s1
        /// element, so the file loads and one real target exists.
        /// </summary>
        private const string CONFIG = "<?xml version=\"1.0\"?><configuration><configSections><sectionGroup name=\"grp\">"
            + "<section name=\"s1\" type=\"System.Configuration.AppSettingsSection, System.Configuration\"/>"
            + "</sectionGroup></configSections><grp><s1/></grp></configuration>";

        [Fact]
        public void SectionGroupNamesAreFalseForAMissingSection()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                // The methods are given the exe path, and the test writes the matching .config
                // beside it.
                string exe = dir.File("app.exe", "");
                string config = dir.File("app.exe.config", CONFIG);
                EncryptConfigcs encrypt = new EncryptConfigcs();

                Assert.False(encrypt.EncryptSingleSectionGroupName(exe, "missing"));
                // One missing name is enough to make the whole call false, even though grp/s1
                // exists.
                Assert.False(encrypt.EncryptSectionGroupNames(exe, new[] { "missing", "grp/s1" }));
                // An empty list counts as failure too.
                Assert.False(encrypt.EncryptSectionGroupNames(exe, new string[0]));
                // The file must match the original text exactly, so nothing was saved.
                Assert.Equal(CONFIG, File.ReadAllText(config));
            }
        }

        [Fact]
        public void SectionNamesAreFalseForAMissingGroupOrSection()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                string exe = dir.File("app.exe", "");
                string config = dir.File("app.exe.config", CONFIG);
                EncryptConfigcs encrypt = new EncryptConfigcs();

                Assert.False(encrypt.EncryptSingleSectionNames(exe, "missing", "s1"));
                Assert.False(encrypt.EncryptSingleSectionNames(exe, "grp", "missing"));
                Assert.False(encrypt.EncryptSectionNames(exe, "missing", new[] { "s1" }));
                // A missing first name fails the call before s1 is reached.
                Assert.False(encrypt.EncryptSectionNames(exe, "grp", new[] { "missing", "s1" }));
                Assert.Equal(CONFIG, File.ReadAllText(config));
            }
        }
    }
}
