// Stand-in: Mono's System.ServiceModel lacks ConfigurationChannelFactory<TChannel>, so this one,
// compiled into the library, serves the one constructor that CountrySOSs calls.
using System;
using System.ServiceModel.Channels;

namespace System.ServiceModel.Configuration
{
    /// <summary>
    /// A channel factory over BasicHttpBinding for the endpoint of the given name in the given
    /// configuration's system.serviceModel/client section, at its address or at remoteAddress.
    /// </summary>
    public class ConfigurationChannelFactory<TChannel> : ChannelFactory<TChannel>
    {
        public ConfigurationChannelFactory(string endpointConfigurationName, System.Configuration.Configuration configuration, EndpointAddress remoteAddress)
            : base(new BasicHttpBinding(), FindAddress(endpointConfigurationName, configuration, remoteAddress))
        {
        }

        private static EndpointAddress FindAddress(string endpointConfigurationName, System.Configuration.Configuration configuration, EndpointAddress remoteAddress)
        {
            ClientSection client = (ClientSection)configuration.GetSection("system.serviceModel/client");
            foreach (ChannelEndpointElement endpoint in client.Endpoints)
            {
                if (endpoint.Name == endpointConfigurationName)
                {
                    return remoteAddress ?? new EndpointAddress(endpoint.Address);
                }
            }

            throw new InvalidOperationException("No client endpoint named '" + endpointConfigurationName + "' in " + configuration.FilePath);
        }
    }
}
