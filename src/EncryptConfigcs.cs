/*
 * Encrypts sections of a given executable's configuration file with a named
 * protected-configuration provider, saving after each section and refreshing the running process's
 * cached copy. Two methods address a section by path through GetSection; the other two take a
 * group name plus section names. The array versions stop at the first missing section. Every
 * failure, including exceptions, comes back as false, with the message printed to the console.
 */
using System;
using System.Configuration;

namespace InstallerUtil
{
    public class EncryptConfigcs
    {
        // Encrypt the section name such as (configuration/section)
        public bool EncryptSingleSectionGroupName(string fullExePath, string sectionGroupName, string provName = "DPAPIProtection")
        {
            try
            {
                // OpenExeConfiguration takes the executable's path and opens its matching .config
                // file. provName must name a provider that configuration knows; otherwise
                // ProtectSection throws and false is returned.
                Configuration conf = ConfigurationManager.OpenExeConfiguration(fullExePath);

                ConfigurationSection sec = null;
                sec = conf.GetSection(sectionGroupName);

                if (sec != null)
                {
                    sec.SectionInformation.ProtectSection(provName);
                    // ForceSave makes Save write the section even when nothing else in it counts
                    // as modified.
                    sec.SectionInformation.ForceSave = true;
                    conf.Save(ConfigurationSaveMode.Modified);
                    // Clears only this process's cached copy of the section; other running
                    // processes are not affected.
                    ConfigurationManager.RefreshSection(sectionGroupName);
                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public bool EncryptSectionGroupNames(string fullExePath, string[] sectionGroupNameArray, string provName = "DPAPIProtection")
        {
            try
            {
                Configuration conf = ConfigurationManager.OpenExeConfiguration(fullExePath);

                ConfigurationSection sec = null;
                foreach (string sectionGroupName in sectionGroupNameArray)
                {
                    sec = conf.GetSection(sectionGroupName);

                    if (sec == null)
                    {
                        // A missing name stops the loop. Sections already handled stay encrypted
                        // and saved, yet the method returns false; e.g. with ["a","x","b"] and x
                        // absent, a is encrypted, b is skipped, and false is returned. An empty
                        // array also returns false.
                        break;
                    }

                    sec.SectionInformation.ProtectSection(provName);
                    sec.SectionInformation.ForceSave = true;
                    conf.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(sectionGroupName);
                }


                if (sec != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public bool EncryptSingleSectionNames(string fullExePath, string sectionGroupName, string sectionName, string provName = "DPAPIProtection")
        {
            try
            {
                Configuration conf = ConfigurationManager.OpenExeConfiguration(fullExePath);

                ConfigurationSection sec = null;
                // GetSectionGroup returns null for an unknown group, and dereferencing it throws;
                // the catch turns that into false.
                sec = conf.GetSectionGroup(sectionGroupName).Sections[sectionName];
                

                if (sec != null)
                {
                    sec.SectionInformation.ProtectSection(provName);
                    sec.SectionInformation.ForceSave = true;
                    conf.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(sectionGroupName + "/" + sectionName);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public bool EncryptSectionNames(string fullExePath, string sectionGroupName, string[] sectionNameArray, string provName = "DPAPIProtection")
        {
            try
            {
                Configuration conf = ConfigurationManager.OpenExeConfiguration(fullExePath);

                ConfigurationSection sec = null;
                foreach (string sectionName in sectionNameArray)
                {
                    sec = conf.GetSectionGroup(sectionGroupName).Sections[sectionName];

                    if (sec == null)
                    {
                        // Same stop-at-first-missing rule as EncryptSectionGroupNames, applied to
                        // section names within one group.
                        break;
                    }

                    sec.SectionInformation.ProtectSection(provName);
                    sec.SectionInformation.ForceSave = true;
                    conf.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(sectionGroupName + "/" + sectionName);
                }


                if (sec != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }
    }
}
