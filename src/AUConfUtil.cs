/*
 * Stamps a version into an existing file through ReadWriteVersionXML and saves it; a null or empty
 * path or a missing file returns false, while a malformed version string throws uncaught.
 */
using System;
using System.IO;

namespace InstallerUtil
{
    public class AUConfUtil
    {
        public bool WriteVersionNumber(string path, string versionNumber)
        {
            // verify availability of file path.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                ReadWriteVersionXML item = new ReadWriteVersionXML(path);
                item.productVersion = new Version(versionNumber);
                return item.SaveConfiguration();
            }
            return false;
        }
    }
}
