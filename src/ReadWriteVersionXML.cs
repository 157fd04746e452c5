using System;
using System.Xml;

namespace InstallerUtil
{
    /// <summary>
    /// The productVersion element of an XML configuration file.
    /// </summary>
    public class ReadWriteVersionXML
    {
        private const string VERSION_ELEMENT = "productVersion";

        public Version productVersion;

        private readonly string path;
        private XmlDocument document;

        public ReadWriteVersionXML(string path)
        {
            this.path = path;
            try
            {
                document = new XmlDocument();
                document.Load(path);
                XmlNode node = document.SelectSingleNode("//" + VERSION_ELEMENT);
                if (node != null)
                {
                    Version.TryParse(node.InnerText, out productVersion);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                document = null;
            }
        }

        /// <summary>
        /// Writes productVersion into the element and saves the file; false when the file could
        /// not be read, has no such element, or can't be written.
        /// </summary>
        public bool SaveConfiguration()
        {
            try
            {
                XmlNode node = (document == null) ? null : document.SelectSingleNode("//" + VERSION_ELEMENT);
                if (node == null || productVersion == null)
                {
                    return false;
                }

                node.InnerText = productVersion.ToString();
                document.Save(path);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }
    }
}
