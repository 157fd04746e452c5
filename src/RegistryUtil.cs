using System;
using Microsoft.Win32;

namespace InstallerUtil
{
    public class RegistryUtil
    {
        public RegistryKey BaseRegistryKey { get; set; }

        public string SubKey { get; set; }

        /// <summary>
        /// Returns the named value of SubKey under BaseRegistryKey as a string, or null when the
        /// subkey or the value is absent.
        /// </summary>
        public string Read(string keyName)
        {
            using (RegistryKey subKey = BaseRegistryKey.OpenSubKey(SubKey))
            {
                if (subKey == null)
                {
                    return null;
                }

                object value = subKey.GetValue(keyName);
                return (value == null) ? null : value.ToString();
            }
        }
    }
}
