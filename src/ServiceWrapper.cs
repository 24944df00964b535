using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the net.tcp channel to the application server: valueA is its host, valueB its port,
    /// and the path is the contract's name less its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            string address = string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name.Substring(1));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            Channel = factory.CreateChannel();
        }
    }
}
