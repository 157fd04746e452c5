/*
 * Supplies country data for the installer. The service methods open a named client configuration
 * file and call the remote IInstallerService on an EU endpoint. If that call throws, they retry on
 * an NA endpoint. They return either the supported-country list as one comma-joined string or a
 * country's source-of-supply code. The test methods build the same kinds of results from fixed
 * local lists, with no service call. Failures are written to the console, and in some paths to the
 * shared LogWriter, and reach the caller as null or negative values rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Configuration;
using System.IO;
using Syvoto.TMP.Web.Services.Interfaces.Modules.Installer;
using System.Text.RegularExpressions;
using System.Collections;

using SimpleLogger;

namespace InstallerUtil.Countries
{
    public class CountrySOSs
    {
        /// <summary>
        /// Bare file name of the client configuration; both service methods look for it under
        /// libraryPath, and it must define the endpoint names BasicHttpBinding_IInstallerService_EU
        /// and BasicHttpBinding_IInstallerService_NA used below.
        /// </summary>
        const string CONFIG_FILE_NAME = "Syvoto.TMP.Modules.InstallerUtil.dll.config";

        /// <summary>
        /// Get a string
        /// </summary>
        /// <returns>Returns a string</returns>
        public string GetTestString()
        {
            try
            {
                return "This is a test string";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;   // return this value in case of error(s)
        }
        /// <summary>
        /// Get countries list
        /// </summary>
        /// <returns>Returns a string of countries
        /// </returns>
        public string TestGetCountries()
        {
            int count = 0;
            string countriesStr = string.Empty;
            // Loop through the values 16 times
            int LOOP_COUNT = 16;
            try
            {
                string[] countries = { "USA", "Canada", "Germany", "France", "United Kingdom", "Australia", "Italy", "Spain", "Korea", "Japan" };
                // Sixteen passes over ten names build 160 entries, each followed by a comma, e.g.
                // "USA,Canada,...,Japan,USA,...".
                for (int i = 0; i < LOOP_COUNT; i++)
                {
                    foreach (string str in countries)
                    {
                        countriesStr += string.Format("{0},", str);
                        count++;
                    }
                }
                // Removes only the final comma, since no entry starts or ends with one.
                countriesStr = countriesStr.Trim(',');
                return countriesStr;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;   // return this value in case of error(s)
        }

        public string GetDelimitedCountriesList(string libraryPath)
        {
            string code = string.Empty;
            string configFilePath = string.Empty;
            List<string> countriesList;

            try
            {
                code = string.Empty;
                // Wipe any special characters
                if (!string.IsNullOrEmpty(libraryPath))
                {
                    // Trim with char 0 strips leading and trailing NUL characters only; spaces and
                    // other characters are kept.
                    libraryPath = libraryPath.Trim(Convert.ToChar(00));
                }

                // A null or empty path leaves the bare file name, with no directory prefix.
                if (string.IsNullOrEmpty(libraryPath))
                {
                    configFilePath = CONFIG_FILE_NAME;
                }
                else
                {
                    configFilePath = Path.Combine(libraryPath, CONFIG_FILE_NAME);
                }

                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = configFilePath;
                // Opens the named file as a standalone configuration rather than the process's
                // own, so the endpoint lookups below read only that file.
                Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                try
                {
                    // Any failure on the EU endpoint is logged and falls through to the NA attempt
                    // instead of returning. This includes a null list reaching ListToStringList.
                    using (ConfigurationChannelFactory<IInstallerService> factory = new ConfigurationChannelFactory<IInstallerService>("BasicHttpBinding_IInstallerService_EU", configuration, null))
                    {
                        IInstallerService client = factory.CreateChannel();
                        countriesList = client.GetListOfSupportedCountries();

                        code = ListToStringList(countriesList);
                        return code;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    LogWriter.Instance.WriteToLog(string.Format("Error msg = {0}", e.Message));
                }

                // Try the North America endpoint if no success with Europe
                using (ConfigurationChannelFactory<IInstallerService> factory = new ConfigurationChannelFactory<IInstallerService>("BasicHttpBinding_IInstallerService_NA", configuration, null))
                {
                    // An exception here is not retried; it goes to the outer catch, which logs it
                    // and returns null.
                    IInstallerService client = factory.CreateChannel();
                    countriesList = client.GetListOfSupportedCountries();

                    code = ListToStringList(countriesList);
                    return code;
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                LogWriter.Instance.WriteToLog(string.Format("Error msg = {0}", e.Message));
            }

            return null;   // return this value in case of error(s)
        }


        private void LogCharacterArray(string str)
        {
            // Log each character of the incoming string and its UTF-8 bytes.
            foreach (char value in str.ToCharArray())
            {
                Console.WriteLine(string.Format("Letter: {0}", value.ToString()));
                SimpleLogger.LogWriter.Instance.WriteToLog(string.Format("Letter = {0}", value.ToString()));
            }

            // UTF-8 gives one byte per ASCII character but two or more for others, so "é" logs one
            // letter line yet two byte lines; each byte line repeats the whole string, not the
            // single letter.
            byte[] ba = System.Text.Encoding.UTF8.GetBytes(str.ToCharArray());

            foreach (byte value in ba)
            {
                Console.WriteLine(value.ToString());
                SimpleLogger.LogWriter.Instance.WriteToLog(string.Format("ASCII Code for {0} is {1}.", str, value.ToString()));
            }
        }

        public int TestGetSourceOfSupplyForCountry(string country)
        {
            string trimmedCountry;
            string[] sosNA;
            string[] sosEU;

            // Source of Supply Constants
            const int SOS_NA = 0;
            const int SOS_EU = 1;
            const int SOS_ERROR = -1;
            const int UNKNOWN = -2;

            // A null country makes the Trim below throw, and the catch returns UNKNOWN (-2). This
            // is distinct from SOS_ERROR (-1), which means a name matched neither list.
            try
            {
                // Wipe any special characters
                trimmedCountry = country.Trim(Convert.ToChar(00));

                LogCharacterArray(trimmedCountry);

                sosNA = new string[] { "USA", "Canada", "Australia", "Korea", "Japan" };
                sosEU = new string[] { "Germany", "France", "United Kingdom", "Italy", "Spain" };

                // Contains uses exact, case-sensitive equality, so "usa" or "USA " with a trailing
                // space returns SOS_ERROR.
                if (sosNA.Contains(trimmedCountry))
                {
                    SimpleLogger.LogWriter.Instance.WriteToLog(string.Format("Country = {0}.  Match in North America", country));
                    return SOS_NA;
                }
                else if (sosEU.Contains(trimmedCountry))
                {
                    SimpleLogger.LogWriter.Instance.WriteToLog(string.Format("Country = {0}.  Match in Europe", country));
                    return SOS_EU;
                }
                else
                {
                    SimpleLogger.LogWriter.Instance.WriteToLog(string.Format("Country = {0}.  No match found", country));
                    return SOS_ERROR;   // return this value in case of error(s)
                }

            }
            catch (Exception e)
            {
                SimpleLogger.LogWriter.Instance.WriteToLog(e.Message);
                Console.WriteLine(e.Message);
            }

            return UNKNOWN;
        }
        public int GetSourceOfSupplyForCountry(string libraryPath, string country)
        {
            string trimmedCountry;
            string configFilePath = string.Empty;

            try
            {
                trimmedCountry = string.Empty;

                // Wipe any special characters
                if (!string.IsNullOrEmpty(country))
                {
                    // A null or empty country stays string.Empty and is still sent to the service.
                    trimmedCountry = country.Trim(Convert.ToChar(00));
                }

                if (!string.IsNullOrEmpty(libraryPath))
                {
                    libraryPath = libraryPath.Trim(Convert.ToChar(00));
                }

                configFilePath = string.Empty;
                if (string.IsNullOrEmpty(libraryPath))
                {
                    configFilePath = CONFIG_FILE_NAME;
                }
                else
                {
                    configFilePath = Path.Combine(libraryPath, CONFIG_FILE_NAME);
                }

                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = configFilePath;
                Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                try
                {
                    using (ConfigurationChannelFactory<IInstallerService> factory = new ConfigurationChannelFactory<IInstallerService>("BasicHttpBinding_IInstallerService_EU", configuration, null))
                    {
                        IInstallerService client = factory.CreateChannel();
                        // The service's integer is returned unchanged; this method adds no mapping
                        // of its own.
                        return client.GetSourceOfSupplyForCountry(trimmedCountry);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    LogWriter.Instance.WriteToLog(string.Format("Error msg = {0}", e.Message));
                }

                // Try the North America endpoint if no success with Europe.
                using (ConfigurationChannelFactory<IInstallerService> factory = new ConfigurationChannelFactory<IInstallerService>("BasicHttpBinding_IInstallerService_NA", configuration, null))
                {
                    IInstallerService client = factory.CreateChannel();
                    // An NA failure lands in the outer catch, which only writes to the console,
                    // and the method returns -1. The same -1 is returned when the configuration
                    // file cannot be opened.
                    return client.GetSourceOfSupplyForCountry(trimmedCountry);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return -1;
        }

        private string ArrayListToStringList(ArrayList sourceArrayList)
        {
            // ToArray(typeof(string)) throws InvalidCastException if any element is not a string;
            // a null element is allowed and joins as an empty field.
            return string.Join(",", (string[])sourceArrayList.ToArray(typeof(string)));
        }

        private string ListToStringList(List<string> sourceList)
        {
            // Joins with a bare comma and no spaces, e.g. ["USA","Canada"] gives "USA,Canada". An
            // empty list gives an empty string, and a null list throws.
            return string.Join(",", sourceList.ToArray());
        }

        public List<string> GetListOfSupportedCountries()
        {
            try
            {
                // Reads endpoints from the process's own configuration, not the mapped file. There
                // is no NA fallback, and any failure returns null.
                using (ChannelFactory<IInstallerService> factory = new ChannelFactory<IInstallerService>("*"))
                {
                    // Use the '*' on its own to load the first endpoint in your configuration file. Use the '*' to indicate that the channel factory should choose if there are more than one endpoint in your configuration file.

                    IInstallerService client = factory.CreateChannel();
                    return client.GetListOfSupportedCountries();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }
    }
}
