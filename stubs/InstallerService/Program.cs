// Stand-in: the installer web service, an outside server that can't be had here. It hosts
// IInstallerService over BasicHttpBinding at the address on its command line until it is stopped,
// and answers from its own table of countries and their source of supply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Syvoto.TMP.Web.Services.Interfaces.Modules.Installer;

namespace InstallerService
{
    public class InstallerService : IInstallerService
    {
        // Source of supply: 0 North America, 1 Europe; -1 for a country not supplied.
        private static readonly Dictionary<string, int> SourceOfSupply = new Dictionary<string, int>
        {
            { "USA", 0 }, { "Canada", 0 }, { "Germany", 1 }, { "France", 1 }, { "United Kingdom", 1 },
            { "Australia", 0 }, { "Italy", 1 }, { "Spain", 1 }, { "Korea", 0 }, { "Japan", 0 },
        };

        public List<string> GetListOfSupportedCountries()
        {
            return SourceOfSupply.Keys.ToList();
        }

        public int GetSourceOfSupplyForCountry(string country)
        {
            int sos;
            return (country != null && SourceOfSupply.TryGetValue(country, out sos)) ? sos : -1;
        }

        public static ServiceHost Start(string address)
        {
            ServiceHost host = new ServiceHost(typeof(InstallerService), new Uri(address));
            host.AddServiceEndpoint(typeof(IInstallerService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: InstallerService.exe <address>, e.g. http://localhost:8731/InstallerService");
                return 2;
            }

            using (ServiceHost host = Start(args[0]))
            {
                Console.WriteLine("Installer service listening at " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
