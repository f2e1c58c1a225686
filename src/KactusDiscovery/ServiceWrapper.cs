using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the net.tcp channel of contract T on the application server: valueA is the server's
    /// host name or address and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
            // The factory serves this one channel and goes with it.
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
