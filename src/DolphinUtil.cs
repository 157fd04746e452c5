/*
 * Finds where a Dolphin.ini file and its install directory live, checking the Windows directory, a
 * fixed default directory, or an InstallLocation under uninstall registry keys. It then adds or
 * removes a toolbar entry in those INI files, and also reports the Windows version. The two write
 * methods try the INI in the Windows directory first, then the INI under the located install
 * directory, and succeed if either write works. Nothing is kept between calls beyond constants.
 * Errors go to the console and come back as null, -1 or a DolphinINIResult code.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace InstallerUtil
{
    public class DolphinUtil
    {
        /// <summary>
        /// Searched front to back by ReadDolphinRegistrySetting, so the first subkey with a
        /// non-empty InstallLocation wins. All plain-GUID subkeys come before their InstallShield_
        /// counterparts.
        /// </summary>
        private string[] DOLPHIN_VERS_REGKEYS = {
            // These should be sorted in descending order by version
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FBC51784-0430-4D7B-BCE5-22A0D5D0A290}",       // 11.0.0.59
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF0ACD11-0CC3-4EED-9E68-D30ED1F97426}",       // 10.5.xx.xx               
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BD2041A-7354-4A1C-AFA4-3573D4070295}",
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BCE50871-EDF1-49DE-A75C-6AAED781BEB8}",       // 10.1.xx.xx      
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{FBC51784-0430-4D7B-BCE5-22A0D5D0A290}",   // 11.0.0.59 
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{DF0ACD11-0CC3-4EED-9E68-D30ED1F97426}",   // 10.5.xx.xx
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{0BD2041A-7354-4A1C-AFA4-3573D4070295}",
             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{BCE50871-EDF1-49DE-A75C-6AAED781BEB8}",   // 10.1.xx.xx
       };


        private const string DOLPHIN_INI = "Dolphin.ini";
        private const string TEST_DIR = @"C:\Downloads\Dolphin INI\";
        private const string DOLPHIN_DIR = @"C:\Dolphin";
        private const string DOLPHIN_11_0 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FBC51784-0430-4D7B-BCE5-22A0D5D0A290}";
        private const string DOLPHIN_10_5 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF0ACD11-0CC3-4EED-9E68-D30ED1F97426}";
        private const string DOLPHIN_10_5_ALT = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BD2041A-7354-4A1C-AFA4-3573D4070295}";
        private const string DOLPHIN_10_1 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BCE50871-EDF1-49DE-A75C-6AAED781BEB8}";
        private const string DOLPHIN_INST_11_0 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{FBC51784-0430-4D7B-BCE5-22A0D5D0A290}";
        private const string DOLPHIN_INST_10_5 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{DF0ACD11-0CC3-4EED-9E68-D30ED1F97426}";
        private const string DOLPHIN_INST_10_5_ALT = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{0BD2041A-7354-4A1C-AFA4-3573D4070295}";
        private const string DOLPHIN_INST_10_1 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{BCE50871-EDF1-49DE-A75C-6AAED781BEB8}";



        private const string DOLPHIN_INI_APPNAME = @"Toolbar";
        private const string DOLPHIN_INI_KEY_NAME = "Syvoto";
        /// <summary>
        /// {0} is placed directly before Buttons\..., so it must be empty or end with a path
        /// separator. {1} takes the caller's path and is followed by a space that separates it from
        /// the LAVALINK arguments appended later.
        /// </summary>
        private const string DOLPHIN_INI_STRING_VALUE_TEMPLATE = @"Syvoto,Launch Syvoto(TM) Treatment Management Portal,{0}Buttons\SyvotoDigitalModels.bmp,{1} ";
        /// <summary>
        /// Appended after string.Format rather than placed in the template, because its
        /// brace-wrapped placeholders would otherwise be read as format items and make Format throw
        /// FormatException.
        /// </summary>
        private const string DOLPHIN_INI_STRING_VALUE_LAVALINK = @"-LavaLink:/first:{PatientFirstName},/last:{PatientLastName},/dob:{PatientBirthday},/pid:{PatientID}";
        
        /// <summary>
        /// Section and key that hold the install directory inside the INI, as in [Environment]
        /// SYS=...; read by ReadDolphinInstallPathFromINI.
        /// </summary>
        private const string DOLPHIN_INI_INSTALL_SECTION = @"Environment";
        private const string DOLPHIN_INI_INSTALL_KEY_NAME = @"SYS";

        public string GetPathToDolphinINIFileWindowsDir()
        {
            try
            {
                // Reads the machine-level windir variable; if it is unset, DirectoryInfo throws on
                // null and the catch returns null.
                string windowsDirPath = Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine);
                DirectoryInfo dirInfo = new DirectoryInfo(windowsDirPath);
                FileInfo[] finfo;

                // GetFiles searches only the top level of the Windows directory for that exact
                // name; the containing directory is returned, not the file path.
                finfo = dirInfo.GetFiles(DOLPHIN_INI);
                if (finfo != null && finfo.Length > 0)
                {
                    return finfo[0].DirectoryName;
                }

                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }

        public string GetPathToDolphinInstallDir()
        {
            try
            {

                FileInfo[] finfo;

                // First, let's look in the default Dolphin directory
                if (Directory.Exists(DOLPHIN_DIR) == true)
                {
                    // When the default directory exists, its INI SYS value is returned even if
                    // null; the Windows-directory and registry sources are then never tried.
                    return this.ReadDolphinInstallPathFromINI(DOLPHIN_DIR);
                }

                string windowsDirPath = Environment.GetEnvironmentVariable("windir", EnvironmentVariableTarget.Machine);
                DirectoryInfo dirInfo = new DirectoryInfo(windowsDirPath);


                // Second source: an INI in the Windows directory. Finding one ends the search,
                // returning its SYS value or null.
                finfo = dirInfo.GetFiles(DOLPHIN_INI);
                if (finfo != null && finfo.Length > 0)
                {
                    if (Directory.Exists(finfo[0].DirectoryName) == true)
                    {
                        return ReadDolphinInstallPathFromINI(finfo[0].DirectoryName);
                    }

                    // Reached only if the enumerated directory no longer exists; null is returned
                    // without falling through to the registry.
                    return null;
                }

                // Next, check the registry key for the install
                string installDir = ReadDolphinRegistrySetting();
                if (installDir == null)
                {
                    return null;
                }

                // Last source: the registry InstallLocation is accepted only if that directory
                // holds the INI, and the directory itself is returned rather than a SYS value. A
                // directory that does not exist makes GetFiles throw, and the catch returns null.
                DirectoryInfo dirInfo2 = new DirectoryInfo(installDir);
                finfo = dirInfo2.GetFiles(DOLPHIN_INI);
                if (finfo != null && finfo.Length > 0)
                {
                    return finfo[0].DirectoryName;
                }

                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }

        public string ReadDolphinRegistrySetting()
        {
            string sModPath = string.Empty;
            
            try
            {
                // Check the registry for the install path of the Dolphin product
                RegistryUtil key = new RegistryUtil();
                key.BaseRegistryKey = Registry.LocalMachine;    

                // Subkeys are read in array order, and a null or empty InstallLocation moves on to
                // the next. Null is returned only after all eight have been tried.
                for (int i = 0; i < DOLPHIN_VERS_REGKEYS.Length; i++)
                {
                    key.SubKey = DOLPHIN_VERS_REGKEYS[i];
                    sModPath = key.Read("InstallLocation");
                    if ((sModPath != null) && (sModPath.Length > 0))
                    {
                        return sModPath;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }

        }

        public int IsDolphinImagingInstalled()
        {
            try
            {
                // Only the Windows-directory INI counts: returns 0 when it is found and -1
                // otherwise, without consulting the default directory or the registry.
                string dolphinPath = GetPathToDolphinINIFileWindowsDir();
                if (dolphinPath != null && dolphinPath.Length > 0)
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return -1;
            }

            return -1;
        }

        public enum WinOSVer { NotSupported, Win2000, WinXP, WinSvr2003, Vista, Win7 }
        /// <summary>
        /// Underlying values are -1, 0, 2, 3 and 4; no member has the value 1.
        /// </summary>
        public enum DolphinINIResult { UnknownError = -1, Success = 0, ININotFound = 2, UnableToWriteToFile = 3, DolphInstallPathNOtFound = 4 }
        public DolphinINIResult WriteDolphinINIIncludeLavaTMP(string LavaTMPPath)
        {

            bool success = false;
            // The second attempt below always overwrites this when it fails, so any failure code
            // returned comes from the install-directory attempt.
            DolphinINIResult failResult = DolphinINIResult.Success;     // use if unable to write to any Dolphin.ini file

            try
            {
                string installPathDolphin = string.Empty;
                string iniPath = string.Empty;

                string DOLPHIN_INI_STRING_VALUE = string.Format(DOLPHIN_INI_STRING_VALUE_TEMPLATE, installPathDolphin, LavaTMPPath);
                DOLPHIN_INI_STRING_VALUE += DOLPHIN_INI_STRING_VALUE_LAVALINK;




                // Exceptions from the Windows-directory attempt are swallowed here so the
                // install-directory attempt still runs. Exceptions from the second attempt reach
                // the outer catch and give UnknownError.
                try
                {
                    installPathDolphin = GetPathToDolphinINIFileWindowsDir();    // Dolphin.ini in Windows

                    if (installPathDolphin != null && installPathDolphin.Length > 0)
                    {
                        iniPath = System.IO.Path.Combine(installPathDolphin, DOLPHIN_INI);

                                if (System.IO.File.Exists(iniPath))
                                {

                                    if (!IniUtil.WriteINIString(DOLPHIN_INI_APPNAME, DOLPHIN_INI_KEY_NAME, DOLPHIN_INI_STRING_VALUE, iniPath))
                                    {
                                        failResult = DolphinINIResult.UnableToWriteToFile;
                                    }
                                    else
                                    {
                                        success = true;
                                    }
                                }
                                else
                                {
                                    failResult = DolphinINIResult.ININotFound;
                                }
                    }
                    else
                    {
                        failResult = DolphinINIResult.DolphInstallPathNOtFound;
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                // GetPathToDolphinInstallDir can return the SYS value read from an INI, so the INI
                // written here is the one directly inside that reported directory.
                installPathDolphin = GetPathToDolphinInstallDir();    // Dolphin.ini in the dolphin install path.
                if (installPathDolphin != null && installPathDolphin.Length > 0)
                {
                    iniPath = System.IO.Path.Combine(installPathDolphin, DOLPHIN_INI);

                    if (System.IO.File.Exists(iniPath))
                    {

                        if (!IniUtil.WriteINIString(DOLPHIN_INI_APPNAME, DOLPHIN_INI_KEY_NAME, DOLPHIN_INI_STRING_VALUE, iniPath))
                        {
                            failResult = DolphinINIResult.UnableToWriteToFile;
                        }
                        else
                        {
                            success = true;
                        }
                    }
                    else
                    {
                        failResult = DolphinINIResult.ININotFound;
                    }
                }
                else
                {
                    failResult = DolphinINIResult.DolphInstallPathNOtFound;
                }

                // Either write succeeding is enough. For example, if the Windows-directory write
                // succeeds and the second INI is missing, failResult becomes ININotFound but
                // Success is still returned.
                if (success == true)
                {
                    return DolphinINIResult.Success;
                }
                else
                {
                    return failResult;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return DolphinINIResult.UnknownError;
        }


        public DolphinINIResult WriteDolphinINIDeleteLavaTMP()
        {
            string iniPath;
            string installPathDolphin = string.Empty;
            string destIniPath = string.Empty;
            bool success = false;
            DolphinINIResult failResult = DolphinINIResult.Success;     // use if unable to write to any Dolphin.ini file


            try
            {
                try
                {
                    installPathDolphin = GetPathToDolphinINIFileWindowsDir();    // Dolphin.ini in Windows

                    if (installPathDolphin != null && installPathDolphin.Length > 0)
                    {
                        iniPath = System.IO.Path.Combine(installPathDolphin, DOLPHIN_INI);

                                if (System.IO.File.Exists(iniPath) == true)
                                {

                                    // Passes null as the value of the same Toolbar key the include
                                    // method writes, following the same two-location order and
                                    // result rules.
                                    if (!IniUtil.WriteINIString(DOLPHIN_INI_APPNAME, DOLPHIN_INI_KEY_NAME, null, iniPath))
                                    {
                                        failResult = DolphinINIResult.UnableToWriteToFile;
                                    }
                                    else
                                    {
                                        success = true;
                                    }
                                }
                                else
                                {
                                    failResult = DolphinINIResult.ININotFound;
                                }
                    }
                    else
                    {
                        failResult = DolphinINIResult.DolphInstallPathNOtFound;
                    }


                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                // This branch also reads the SYS value of the reported directory, but the INI it
                // writes is still the one directly inside installPathDolphin.
                installPathDolphin = GetPathToDolphinInstallDir();
                if (installPathDolphin != null && installPathDolphin.Length > 0)
                {
                    string instInstallDir = ReadDolphinInstallPathFromINI(installPathDolphin);
                    iniPath = System.IO.Path.Combine(installPathDolphin, DOLPHIN_INI);

                    if (System.IO.File.Exists(iniPath) == true)
                    {
                        if (!IniUtil.WriteINIString(DOLPHIN_INI_APPNAME, DOLPHIN_INI_KEY_NAME, null, iniPath))
                        {
                            failResult = DolphinINIResult.UnableToWriteToFile;
                        }
                        else
                        {
                            success = true;
                        }
                    }
                    else
                    {
                        failResult = DolphinINIResult.ININotFound;
                    }
                }
                else
                {
                    failResult = DolphinINIResult.DolphInstallPathNOtFound;
                }



                if (success == true)
                {
                    return DolphinINIResult.Success;
                }
                else
                {
                    return failResult;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // if we reach here we've had an error...
            return DolphinINIResult.UnknownError;
        }

        public string ReadDolphinInstallPathFromINI(string sINIPath)
        {
            string instDir = string.Empty;
            string fullPathINI;

            try
            {
                // Validate the dir
                if ((sINIPath == null) || (sINIPath.Length == 0))
                {
                    return null;
                }

                if ((sINIPath != null) && (sINIPath.Length > 0))
                {
                    fullPathINI = sINIPath + @"\Dolphin.ini";
                    instDir = IniUtil.GetIniString(fullPathINI, DOLPHIN_INI_INSTALL_SECTION, DOLPHIN_INI_INSTALL_KEY_NAME, "");
                }

                // Any empty result is turned into null, so callers see null both for an unreadable
                // INI and for an absent SYS entry.
                if ((null == instDir) || (string.Empty == instDir) || (instDir.Length <= 0))
                {
                    return null;
                }
                else
                {
                    return instDir;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }


        public WinOSVer GetOSVersion()
        {
            WinOSVer retVal = WinOSVer.NotSupported;

            OperatingSystem osInfo = Environment.OSVersion;
            switch (osInfo.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        // Win95, Win98, WinME
                        retVal = WinOSVer.NotSupported;
                    }
                    break;
                case PlatformID.Win32NT:
                    {
                        // Maps NT versions as 5.0 Win2000, 5.1 WinXP, 5.2 WinSvr2003, 6.0 Vista
                        // and 6.1 Win7; any other pair, such as 6.2 or 10.0, stays NotSupported.
                        // Each recognised version also prints its name to the console.
                        switch (osInfo.Version.Major)
                        {
                            case 5:
                                {
                                    // Could be Win2k, WinXP, or Server2003
                                    if (osInfo.Version.Minor == 0)
                                    {
                                        Console.WriteLine("Windows 2000");
                                        retVal = WinOSVer.Win2000;
                                    }
                                    else if (osInfo.Version.Minor == 1)
                                    {
                                        Console.WriteLine("Windows XP");
                                        retVal = WinOSVer.WinXP;
                                    }
                                    else if (osInfo.Version.Minor == 2)
                                    {
                                        Console.WriteLine("Windows Server 2003");
                                        retVal = WinOSVer.WinSvr2003;
                                    }
                                }
                                break;
                            case 6:
                                {
                                    // Could be Vista, Win7
                                    if (osInfo.Version.Minor == 0)
                                    {
                                        Console.WriteLine("Windows Vista");
                                        retVal = WinOSVer.Vista;
                                    }
                                    else if (osInfo.Version.Minor == 1)
                                    {
                                        Console.WriteLine("Windows 7");
                                        retVal = WinOSVer.Win7;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }


            return retVal;
        }

        public bool IsOSVistaOrLater()
        {
            OperatingSystem osInfo = Environment.OSVersion;

            if (PlatformID.Win32NT == osInfo.Platform)
            {
                // Tests only the major version, so 6.x and 10.0 all return true, even where
                // GetOSVersion reports NotSupported.
                if (osInfo.Version.Major >= 6)  // Either Vista, or Windows 7
                {
                    return true;
                }
                else
                {
                    return false;
                }
                    
            }
            else
            {
                return false;   // Exit early as this function only applies to Windows NT versions higher than XP
            }

            

        }
    }
}
