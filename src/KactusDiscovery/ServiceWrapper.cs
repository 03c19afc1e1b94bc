using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel of a session contract at net.tcp://valueA:valueB/, valueA being
    /// the server's host name or address and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, which NetTcpBinding gives without security.
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = fabrica.CreateChannel();
        }
    }
}
