// Stand-in for the network browser module, which asks a controller for the networks behind its
// gateways. This one answers from the networks that its caller sets per gateway.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Omron.Cxmw.Modules.IPRouting
{
    [Flags]
    public enum NetworkBrowseSecurities
    {
        Level2 = 1,
        Level3 = 2
    }

    /// <summary>
    /// A network behind a gateway, as last read.
    /// </summary>
    public interface INetwork
    {
        string InterfaceAddress { get; }
        string InterfaceSubnet { get; }
        void Refresh();
    }

    public interface INetworkBrowser
    {
        NetworkCollection GetNetworks(string gateway, bool refresh);
    }

    public interface INetworkBrowserFactory
    {
        INetworkBrowser CreateBrowser(string host, NetworkBrowseSecurities securities);
    }

    /// <summary>
    /// The networks that a browser found behind a gateway, in a stable order.
    /// </summary>
    public class NetworkCollection : IEnumerable<INetwork>
    {
        private List<INetwork> networks;

        public NetworkCollection(List<INetwork> networks)
        {
            this.networks = networks;
        }

        public INetwork Item(int index)
        {
            return networks[index];
        }

        public IEnumerator<INetwork> GetEnumerator()
        {
            return networks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Creates the stand-in browser.
    /// </summary>
    public class NetworkBrowserFactory : INetworkBrowserFactory
    {
        public INetworkBrowser CreateBrowser(string host, NetworkBrowseSecurities securities)
        {
            return new NetworkBrowser();
        }
    }

    /// <summary>
    /// Answers from the networks set per gateway with SetNetworks.
    /// </summary>
    public class NetworkBrowser : INetworkBrowser
    {
        static private Dictionary<string, string[]> gateways = new Dictionary<string, string[]>();

        /// <summary>
        /// Sets the networks behind a gateway, each "address/mask"; address 0.0.0.0 means down.
        /// </summary>
        static public void SetNetworks(string gateway, params string[] networks)
        {
            lock (gateways)
            {
                gateways[gateway] = networks;
            }
        }

        static private string[] Read(string gateway, int index)
        {
            lock (gateways)
            {
                return gateways[gateway][index].Split('/');
            }
        }

        public NetworkCollection GetNetworks(string gateway, bool refresh)
        {
            List<INetwork> networks = new List<INetwork>();
            int count;
            lock (gateways)
            {
                string[] found;
                count = gateways.TryGetValue(gateway, out found) ? found.Length : 0;
            }
            for (int i = 0; i < count; i++)
            {
                networks.Add(new Network(gateway, i));
            }
            return new NetworkCollection(networks);
        }

        private class Network : INetwork
        {
            private string gateway;
            private int index;
            private string[] network;

            public Network(string gateway, int index)
            {
                this.gateway = gateway;
                this.index = index;
                Refresh();
            }

            public string InterfaceAddress
            {
                get { return network[0]; }
            }

            public string InterfaceSubnet
            {
                get { return network[1]; }
            }

            /// <summary>
            /// Reads the network again; throws when the gateway no longer has it.
            /// </summary>
            public void Refresh()
            {
                network = Read(gateway, index);
            }
        }
    }
}
