// Stand-in: the contract of the installer web service, an outside server that can't be had here.
// It holds the two operations that InstallerUtil.Countries.CountrySOSs calls.
using System.Collections.Generic;
using System.ServiceModel;

namespace Syvoto.TMP.Web.Services.Interfaces.Modules.Installer
{
    [ServiceContract]
    public interface IInstallerService
    {
        [OperationContract]
        List<string> GetListOfSupportedCountries();

        [OperationContract]
        int GetSourceOfSupplyForCountry(string country);
    }
}
