/*
 * Tests how DolphinUtil finds a Dolphin install, reads its registry uninstall entries and edits
 * the toolbar section of the install's Dolphin.ini. SetUpInstall writes C:\Dolphin\Dolphin.ini
 * with an environment entry sys that points at a folder inst inside the temp folder. It can also
 * give inst a Dolphin.ini of its own. The registry test adds three uninstall keys under
 * LocalMachine and removes them in a finally. The file tests rely on TempDirectory being the
 * current directory, so the relative C:\Dolphin names land inside it.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;
using static InstallerUtil.DolphinUtil;

namespace InstallerUtil.Tests
{
    // There is no Windows folder under Mono, so the install is found through the folder C:\Dolphin:
    // on Linux, a folder and a file of those literal names in the current directory.
    public class DolphinUtilTests
    {
        private const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// The whole toolbar line expected after adding the button for the portal path
        /// /opt/portal/portal.exe.
        /// </summary>
        private const string BUTTON = "Syvoto=Syvoto,Launch Syvoto(TM) Treatment Management Portal,Buttons\\SyvotoDigitalModels.bmp,/opt/portal/portal.exe "
            + "-LavaLink:/first:{PatientFirstName},/last:{PatientLastName},/dob:{PatientBirthday},/pid:{PatientID}";

        // Points C:\Dolphin\Dolphin.ini at the folder "inst", which holds the given Dolphin.ini.
        private static string SetUpInstall(TempDirectory dir, string installIni)
        {
            string install = Path.Combine(dir.Path, "inst");
            Directory.CreateDirectory(@"C:\Dolphin");
            // The value of sys is the absolute path of inst, so the install resolves however the
            // lookup is reached.
            dir.File(@"C:\Dolphin\Dolphin.ini", "[environment]\r\nsys = " + install + "\r\n");
            Directory.CreateDirectory(install);
            // Passing null leaves inst without a Dolphin.ini, the case in which the button writes
            // must report ININotFound.
            if (installIni != null)
            {
                File.WriteAllText(Path.Combine(install, "Dolphin.ini"), installIni);
            }
            return install;
        }

        [Fact]
        public void FindsTheInstallThroughTheDolphinFolder()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                string install = SetUpInstall(dir, "");
                DolphinUtil util = new DolphinUtil();

                Assert.Equal(install, util.GetPathToDolphinInstallDir());
                Assert.Equal(install, util.ReadDolphinInstallPathFromINI(@"C:\Dolphin"));
                // The Dolphin.ini inside inst is empty here, so it names no install and the read
                // gives null.
                Assert.Null(util.ReadDolphinInstallPathFromINI("inst"));
                Assert.Null(util.GetPathToDolphinINIFileWindowsDir());
            }
        }

        [Fact]
        public void RegistryKeysAreSearchedInOrder()
        {
            string[] keys = { UNINSTALL + "{FBC51784-0430-4D7B-BCE5-22A0D5D0A290}", UNINSTALL + "{DF0ACD11-0CC3-4EED-9E68-D30ED1F97426}",
                UNINSTALL + "InstallShield_{BCE50871-EDF1-49DE-A75C-6AAED781BEB8}" };
            try
            {
                // The first key has an empty InstallLocation, which the test expects to be passed
                // over.
                Registry.LocalMachine.CreateSubKey(keys[0]).SetValue("InstallLocation", "");
                Registry.LocalMachine.CreateSubKey(keys[2]).SetValue("InstallLocation", "/opt/dolphin-old");
                // With the first value empty and the second key absent, the third key supplies the
                // answer.
                Assert.Equal("/opt/dolphin-old", new DolphinUtil().ReadDolphinRegistrySetting());

                // Once the second key exists its value wins over the third's, so the keys are
                // tried in the order listed.
                Registry.LocalMachine.CreateSubKey(keys[1]).SetValue("InstallLocation", "/opt/dolphin");
                Assert.Equal("/opt/dolphin", new DolphinUtil().ReadDolphinRegistrySetting());
            }
            finally
            {
                foreach (string key in keys)
                {
                    // Passing false makes deleting a key that was never created a no-op instead of
                    // an exception.
                    Registry.LocalMachine.DeleteSubKeyTree(key, false);
                }
            }
            // With all three keys gone, no install location is found.
            Assert.Null(new DolphinUtil().ReadDolphinRegistrySetting());
        }

        [Fact]
        public void IsDolphinImagingInstalledLooksOnlyInTheWindowsFolder()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                SetUpInstall(dir, "");
                // The install is reachable through C:\Dolphin, yet -1 is expected because this
                // check looks only in the Windows folder.
                Assert.Equal(-1, new DolphinUtil().IsDolphinImagingInstalled());
            }
        }

        [Fact]
        public void WriteDolphinINIIncludeLavaTMPAddsTheButton()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                // The toolbar section is upper case and holds an old lower-case syvoto entry
                // followed by a blank line; the other section must survive untouched.
                string install = SetUpInstall(dir, "[TOOLBAR]\r\nOther=1\r\nsyvoto=old\r\n\r\n[Environment]\r\nSYS=x\r\n");

                Assert.Equal(DolphinINIResult.Success, new DolphinUtil().WriteDolphinINIIncludeLavaTMP("/opt/portal/portal.exe"));
                // The old entry is expected to be replaced in place by the full button line,
                // keeping the blank line and the following section.
                Assert.Equal(new[] { "[TOOLBAR]", "Other=1", BUTTON, "", "[Environment]", "SYS=x" }, File.ReadAllLines(Path.Combine(install, "Dolphin.ini")));
            }
        }

        [Fact]
        public void WriteDolphinINIDeleteLavaTMPRemovesTheButton()
        {
            using (TempDirectory dir = new TempDirectory())
            {
                string install = SetUpInstall(dir, "[Toolbar]\r\nOther=1\r\n" + BUTTON + "\r\n");

                Assert.Equal(DolphinINIResult.Success, new DolphinUtil().WriteDolphinINIDeleteLavaTMP());
                // Only the button line goes; ReadAllLines drops the final line break, so two lines
                // remain.
                Assert.Equal(new[] { "[Toolbar]", "Other=1" }, File.ReadAllLines(Path.Combine(install, "Dolphin.ini")));
            }
        }

        [Fact]
        public void ButtonWritesReportAMissingIniOrInstall()
        {
            DolphinUtil util = new DolphinUtil();
            using (TempDirectory dir = new TempDirectory())
            {
                // This temp folder has no C:\Dolphin yet, so no install path can be found for
                // either call.
                Assert.Equal(DolphinINIResult.DolphInstallPathNOtFound, util.WriteDolphinINIIncludeLavaTMP("/opt/portal/portal.exe"));
                Assert.Equal(DolphinINIResult.DolphInstallPathNOtFound, util.WriteDolphinINIDeleteLavaTMP());

                string install = SetUpInstall(dir, null);
                Assert.Equal(DolphinINIResult.ININotFound, util.WriteDolphinINIIncludeLavaTMP("/opt/portal/portal.exe"));
                Assert.Equal(DolphinINIResult.ININotFound, util.WriteDolphinINIDeleteLavaTMP());
                // A failed include must not create the missing file.
                Assert.False(File.Exists(Path.Combine(install, "Dolphin.ini")));
            }
        }

        [Fact]
        public void OSVersionIsNotAWindowsOneHere()
        {
            DolphinUtil util = new DolphinUtil();
            // Expected when the OS is not a recognised Windows version: NotSupported, and not
            // Vista or later.
            Assert.Equal(WinOSVer.NotSupported, util.GetOSVersion());
            Assert.False(util.IsOSVistaOrLater());
        }
    }
}
