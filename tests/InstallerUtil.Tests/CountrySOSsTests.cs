/*
 * Exercises CountrySOSs against installer-service hosts started in this process at the EU and NA
 * addresses. WithServices opens the requested hosts, runs one test and closes the hosts again, so
 * each test sees only the services it asked for. The tests cover answers from both services, the
 * fallback to North America when Europe is down, and null or -1 when no service runs. They also
 * cover the local country lists with their log lines and the fixed test strings.
 */
using System;
using System.IO;
using System.ServiceModel;
using InstallerUtil.Countries;
using Xunit;

namespace InstallerUtil.Tests
{
    public class CountrySOSsTests
    {
        /// <summary>
        /// Both hosts run on this machine on different ports and serve the same country table.
        /// </summary>
        private const string EU = "http://localhost:8731/InstallerService";
        private const string NA = "http://localhost:8732/InstallerService";
        /// <summary>
        /// The service's countries in its table's order, joined by commas with no spaces.
        /// </summary>
        private const string COUNTRIES = "USA,Canada,Germany,France,United Kingdom,Australia,Italy,Spain,Korea,Japan";

        // The folder that holds the library and its Syvoto.TMP.Modules.InstallerUtil.dll.config.
        private static readonly string LibraryPath = Path.GetDirectoryName(typeof(CountrySOSs).Assembly.Location);

        private static void WithServices(Action test, params string[] addresses)
        {
            // The finally closes every opened host even when an assertion fails, so the ports are
            // free for the next test.
            ServiceHost[] hosts = Array.ConvertAll(addresses, InstallerService.InstallerService.Start);
            try
            {
                test();
            }
            finally
            {
                foreach (ServiceHost host in hosts)
                {
                    host.Close();
                }
            }
        }

        [Fact]
        public void GetDelimitedCountriesListAsksTheService()
        {
            WithServices(() => Assert.Equal(COUNTRIES, new CountrySOSs().GetDelimitedCountriesList(LibraryPath)), EU, NA);
        }

        [Fact]
        public void GetSourceOfSupplyForCountryAsksTheService()
        {
            WithServices(() =>
            {
                Assert.Equal(1, new CountrySOSs().GetSourceOfSupplyForCountry(LibraryPath, "Germany"));
                // Trailing NUL characters on the folder and the country are expected not to change
                // the answer; Korea gives 0, North America.
                Assert.Equal(0, new CountrySOSs().GetSourceOfSupplyForCountry(LibraryPath + "\0", "Korea\0\0"));
                // A country missing from the service's table comes back as -1.
                Assert.Equal(-1, new CountrySOSs().GetSourceOfSupplyForCountry(LibraryPath, "Narnia"));
            }, EU, NA);
        }

        [Fact]
        public void GetListOfSupportedCountriesUsesTheHostConfig()
        {
            // No folder is passed here, and only the EU host is started.
            WithServices(() => Assert.Equal(COUNTRIES, string.Join(",", new CountrySOSs().GetListOfSupportedCountries())), EU);
        }

        [Fact]
        public void NorthAmericaAnswersWhenEuropeIsDown()
        {
            WithServices(() =>
            {
                // NUL characters at both ends of the folder are expected to be ignored; with only
                // NA up, the full list still comes back.
                Assert.Equal(COUNTRIES, new CountrySOSs().GetDelimitedCountriesList("\0" + LibraryPath + "\0"));
                Assert.Equal(1, new CountrySOSs().GetSourceOfSupplyForCountry(LibraryPath, "Spain"));
            }, NA);
        }

        [Fact]
        public void NoServiceGivesNullAndMinusOne()
        {
            CountrySOSs countries = new CountrySOSs();
            // With no host listening, every call is expected to return null or -1 rather than
            // throw.
            Assert.Null(countries.GetDelimitedCountriesList(LibraryPath));
            Assert.Equal(-1, countries.GetSourceOfSupplyForCountry(LibraryPath, "USA"));
            Assert.Null(countries.GetListOfSupportedCountries());
        }

        [Fact]
        public void TestGetSourceOfSupplyForCountryUsesTheLocalListsAndLogs()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
            // Clears earlier log lines so the Contains checks below see only what these calls
            // write; deleting a missing file does nothing.
            File.Delete(log);
            CountrySOSs countries = new CountrySOSs();

            Assert.Equal(0, countries.TestGetSourceOfSupplyForCountry("USA"));
            Assert.Equal(1, countries.TestGetSourceOfSupplyForCountry("Spain\0\0"));
            Assert.Equal(-1, countries.TestGetSourceOfSupplyForCountry("Narnia"));
            // The expected answers are 0 for North America, 1 for Europe, -1 for an unknown
            // country and -2 for null.
            Assert.Equal(-2, countries.TestGetSourceOfSupplyForCountry(null));
            string text = File.ReadAllText(log);
            Assert.Contains("Country = USA.  Match in North America", text);
            Assert.Contains("Country = Narnia.  No match found", text);
        }

        [Fact]
        public void TestStringsAreFixed()
        {
            CountrySOSs countries = new CountrySOSs();
            Assert.Equal("This is a test string", countries.GetTestString());
            string[] list = countries.TestGetCountries().Split(',');
            Assert.Equal(160, list.Length);
            // Takes the ten names starting at index 150, which must be the service's countries in
            // the same order.
            Assert.Equal(COUNTRIES, string.Join(",", list, 150, 10));
        }
    }
}
