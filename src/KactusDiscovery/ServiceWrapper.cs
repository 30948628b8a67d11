using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server. valueA is the server's host name and
    /// valueB its port; the channel talks net.tcp with no security, which gives the session that
    /// the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Channel created by the factory, ready for the first call.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KGnProncWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
