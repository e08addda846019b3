// Stand-in for the system library's host routing table: an in-memory table; interfaces are this
// machine's.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Omron.Cxmw.Modules.SystemLibrary
{
    /// <summary>
    /// A route: a destination network reached through a gateway, from a source address.
    /// </summary>
    public class IPRoutingEntry
    {
        public IPAddress Destination { get; set; }
        public IPAddress Mask { get; set; }
        public IPAddress Gateway { get; set; }
        public IPAddress Source { get; set; }
        public int Metric { get; set; }

        public override string ToString()
        {
            return Destination + " mask " + Mask + " gateway " + Gateway + " source " + Source + " metric " + Metric;
        }
    }

    static public class IPRoutingTable
    {
        static private List<IPRoutingEntry> entries = new List<IPRoutingEntry>();

        /// <summary>
        /// A copy of the routes.
        /// </summary>
        static public ReadOnlyCollection<IPRoutingEntry> Entries
        {
            get
            {
                lock (entries)
                {
                    return new List<IPRoutingEntry>(entries).AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Adds a route to the network of destination; throws when that route exists.
        /// </summary>
        static public void AddEntry(IPAddress destination, IPAddress mask, IPAddress gateway, IPAddress source, int metric)
        {
            lock (entries)
            {
                if (Find(destination, mask, gateway, source) >= 0)
                {
                    throw new InvalidOperationException("The route exists: " + destination + " mask " + mask);
                }
                entries.Add(new IPRoutingEntry { Destination = ToNetworkAddress(destination, mask), Mask = mask, Gateway = gateway, Source = source, Metric = metric });
            }
        }

        /// <summary>
        /// Deletes the route to the network of destination; throws when there is none.
        /// </summary>
        static public void DeleteEntry(IPAddress destination, IPAddress mask, IPAddress gateway, IPAddress source)
        {
            lock (entries)
            {
                int index = Find(destination, mask, gateway, source);
                if (index < 0)
                {
                    throw new InvalidOperationException("No such route: " + destination + " mask " + mask);
                }
                entries.RemoveAt(index);
            }
        }

        static private int Find(IPAddress destination, IPAddress mask, IPAddress gateway, IPAddress source)
        {
            IPAddress network = ToNetworkAddress(destination, mask);
            return entries.FindIndex(e => e.Destination.Equals(network) && e.Mask.Equals(mask) && e.Gateway.Equals(gateway) && e.Source.Equals(source));
        }

        /// <summary>
        /// The network address: address AND mask.
        /// </summary>
        static public IPAddress ToNetworkAddress(IPAddress address, IPAddress mask)
        {
            byte[] bytes = address.GetAddressBytes();
            byte[] maskBytes = mask.GetAddressBytes();
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] &= maskBytes[i];
            }
            return new IPAddress(bytes);
        }

        /// <summary>
        /// The index of this machine's interface that holds the address or whose network holds it.
        /// </summary>
        static public uint GetInterfaceIndex(IPAddress address)
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties properties = ni.GetIPProperties();
                foreach (UnicastIPAddressInformation ua in properties.UnicastAddresses)
                {
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork &&
                        ToNetworkAddress(ua.Address, ua.IPv4Mask).Equals(ToNetworkAddress(address, ua.IPv4Mask)))
                    {
                        return (uint)properties.GetIPv4Properties().Index;
                    }
                }
            }
            throw new ArgumentException("No interface reaches " + address, "address");
        }
    }
}
