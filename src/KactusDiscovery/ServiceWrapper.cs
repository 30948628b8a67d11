using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server on pStServidor, port pStPuerto. The
    /// channel talks net.tcp with no security, which gives the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Channel created by the factory, ready for the first call.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(String pStServidor, String pStPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/KGnProncWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
