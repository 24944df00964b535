using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the net.tcp channel to the application server at host and port; the path is the
    /// contract's name less its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            string address = string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name.Substring(1));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            Channel = factory.CreateChannel();
        }
    }
}
