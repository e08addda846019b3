/*
 * Keeps operating-system routes in step with the networks that a network browser reports behind
 * configured gateways. The constructor reads the metric, sampling interval and gateway names for
 * one product from the settings. Start creates the browser against the host address and gives each
 * gateway one Route per network it reports, then starts a timer. Each tick refreshes every
 * gateway's networks, then adds, keeps, moves or deletes one route per network. Stop disposes the
 * timer before it deletes the routes, so no tick can run during cleanup. A static helper runs
 * route.exe to add a host route.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Diagnostics;
using Omron.Cxmw.Modules.SystemLibrary;
using Omron.Cxmw.Modules.IPRouting;
using Omron.Cxmw.Modules.Ppp.Properties;

namespace Omron.Cxmw.Modules.Ppp
{
    public class IPRouting
    {
        /// <summary>
        /// Tracks one browsed network; a non-null DestinationIPAddress means a route for it is
        /// believed to be in the table, and NetworkAddress holds the network it was added for.
        /// </summary>
        private class Route
        {
            public INetwork Network
            {
                get;
                set;
            }
            public IPAddress DestinationIPAddress
            {
                get;
                set;
            }
            public IPAddress DestinationSubnet
            {
                get;
                set;
            }
            public IPAddress SourceIPAddress
            {
                get;
                set;
            }
            public IPAddress GatewayIPAddress
            {
                get;
                set;
            }
            public IPAddress NetworkAddress
            {
                get;
                set;
            }
        }
        private Timer timer;
        /// <summary>
        /// Passed unchanged to each IPRoutingTable.AddEntry call.
        /// </summary>
        private int metric;
        /// <summary>
        /// Timer period in milliseconds.
        /// </summary>
        private int interval;
        private INetworkBrowser browser;
        private NetworkCollection networks;
        private INetworkBrowserFactory browserFactory;
        /// <summary>
        /// 1 while a tick runs, 0 otherwise; only changed through Interlocked.
        /// </summary>
        private int executing;
        /// <summary>
        /// Keys are fixed by the constructor; when the map is empty, Start creates no browser and
        /// no timer, and Stop has nothing to delete.
        /// </summary>
        private Dictionary<string, List<Route>> gatewayRoutes = new Dictionary<string, List<Route>>();
        public IPRouting(PppSettings setting, string product) : this(setting, product, new NetworkBrowserFactory())
        {
        }
        public IPRouting(PppSettings setting, string product, INetworkBrowserFactory factory)
        {
            PppLogger.IPRouting.Trace("Initilizing.....");
            timer = null;
            browser = null;
            gatewayRoutes.Clear();
            // A negative id leaves metric, interval and the gateway map empty, so routing stays
            // off for this product. A gateway name listed twice makes Dictionary.Add throw.
            int routingId = setting.Devices.GetIPRoutingId(product);
            if (routingId >= 0)
            {
                metric = setting.IPRoutings.IPRouting[routingId].Metric;
                interval= setting.IPRoutings.IPRouting[routingId].SamplingInterval;
                foreach (GatewaySetting gw in setting.IPRoutings.IPRouting[routingId].Gateways)
                {
                    gatewayRoutes.Add(gw.Name, new List<Route>());
                }
            }
            browserFactory = (factory == null) ? new NetworkBrowserFactory() : factory;
            PppLogger.IPRouting.Trace("Initilized");
        }
        public void Start(string hostIPAddress, string guestIPAddress)
        {
            PppLogger.IPRouting.Trace("Starting.....");
            if (gatewayRoutes.Count > 0)
            {
                try
                {
                    browser = browserFactory.CreateBrowser(hostIPAddress, NetworkBrowseSecurities.Level2 | NetworkBrowseSecurities.Level3);
                }
                catch (Exception ex)
                {
                    browser = null;
                    throw new PppException(0, (uint)(ErrorDetail.MODULE_INTERNAL | ErrorDetail.OSERR), Resources.IDS_E_NetworkBrowser, ex);
                }
                foreach (KeyValuePair<string, List<Route>> e in gatewayRoutes)
                {
                    // GetNetworks hands its result over through the networks field, which is read
                    // on the next line.
                    GetNetworks(e.Key);
                    foreach (INetwork n in networks)
                    {
                        // The number of routes per gateway is fixed here; later ticks refill them
                        // by position only up to this count.
                        e.Value.Add(new Route { Network = n });
                    }
                    foreach (Route r in e.Value)
                    {
                        // A malformed address throws out of Start after the browser exists but
                        // before the timer starts.
                        r.SourceIPAddress = IPAddress.Parse(guestIPAddress);
                        r.GatewayIPAddress = IPAddress.Parse(hostIPAddress);
                    }
                }
                // First tick after 1000 ms, then every interval ms; with an interval of 0 the
                // callback runs only once.
                timer = new Timer(Execute, null, 1000, interval);
            }
            PppLogger.IPRouting.Trace("Started");
        }
        public void Stop()
        {
            PppLogger.IPRouting.Trace("Stopping.....");
            if (timer != null)
            {
                // Waits for a poll that is still running, so that it cannot add routes after they
                // are deleted below.
                timer.DisposeAsync().AsTask().Wait();
                timer = null;
            }

            // A non-null browser means Start got past browser creation, so there may be routes to
            // remove.
            if (browser != null)
            {
                foreach (KeyValuePair<string, List<Route>> e in gatewayRoutes)
                {
                    foreach(Route r in e.Value)
                    {
                        DeleteEntry(r);
                    }
                    // Emptied so that a later Start seeds fresh routes.
                    e.Value.Clear();
                }
                browser = null;
            }

            PppLogger.IPRouting.Trace("Stopped");
        }
        private void Execute(Object obj)
        {
            // A poll that is due while the last one still runs is skipped.
            if (Interlocked.Exchange(ref executing, 1) == 1)
            {
                return;
            }
            // All gateways are refreshed before any route is reconciled.
            foreach(KeyValuePair<string, List<Route>> e in gatewayRoutes)
            {
                GetNetwork(e.Key, e.Value);
            }

            foreach (KeyValuePair<string, List<Route>> e in gatewayRoutes)
            {
                foreach (Route r in e.Value)
                {
                    // A route whose lookup failed is left as it is and retried on the next tick.
                    if (r.Network != null)
                    {
                        try
                        {
                            if (r.Network.InterfaceAddress.Equals("0.0.0.0"))
                            {
                                if (r.DestinationIPAddress != null)
                                {
                                    DeleteEntry(r);
                                    r.DestinationIPAddress = null;
                                    r.DestinationSubnet = null;
                                }
                                continue;
                            }

                            IPAddress address = IPAddress.Parse(r.Network.InterfaceAddress);
                            IPAddress subnet = IPAddress.Parse(r.Network.InterfaceSubnet);
                            IPAddress networkAddress = IPRoutingTable.ToNetworkAddress(address, subnet);

                            if (r.DestinationIPAddress != null)
                            {
                                // Same network as when added: only the stored destination and
                                // subnet are updated, and the table is not touched.
                                if (r.NetworkAddress.Equals(networkAddress))
                                {
                                    r.DestinationIPAddress = IPAddress.Parse(r.Network.InterfaceAddress);
                                    r.DestinationSubnet = IPAddress.Parse(r.Network.InterfaceSubnet);
                                    continue;
                                }
                                // The network changed, so the old entry goes before the new one is
                                // added.
                                DeleteEntry(r);
                            }
                            // Also the path for a route never added, or one whose earlier add
                            // failed.
                            AddEntry(r, address, subnet, networkAddress);
                        }
                        catch (Exception ex)
                        {
                            // A failure affects only this route; its fields are unchanged, so the
                            // next tick tries again.
                            PppLogger.IPRouting.TraceWarning("Execute Error Message : " + ex.Message);
                        }
                    }
                }
            }
            Interlocked.Exchange(ref executing, 0);
        }
        private void GetNetworks(string gateway)
        {
            if (browser != null)
            {
                // Only Start reads this result.
                networks = browser.GetNetworks(gateway, true);
            }
        }
        /// <summary>
        /// When any route has lost its network, every network of the gateway is fetched again and
        /// assigned by position, so route i gets item i. Otherwise each network refreshes in place.
        /// Any exception clears all the gateway's networks. For example, with three routes, if the
        /// second Refresh throws, all three become null and the next tick takes the re-fetch
        /// branch.
        /// </summary>
        private void GetNetwork(string gateway, List<Route> routes)
        {
            try
            {
                bool networkLost = false;
                foreach (Route r in routes)
                {
                    if (r.Network == null)
                    {
                        networkLost = true;
                        break;
                    }
                }
                if (networkLost)
                {
                    foreach (Route r in routes)
                    {
                        r.Network = null;
                    }
                    NetworkCollection networks = browser.GetNetworks(gateway, true);
                    for (int i = 0; i < routes.Count; i++)
                    {
                        routes[i].Network = networks.Item(i);
                    }
                }
                else
                {
                    foreach (Route r in routes)
                    {
                        r.Network.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                foreach (Route r in routes)
                {
                    r.Network = null;
                }
                PppLogger.IPRouting.TraceWarning("GetNetwork(" + gateway + ") Error Message : " + ex.Message);
            }
        }
        /// <summary>
        /// Destination fields are recorded only after the table call succeeds, so a failed add
        /// leaves DestinationIPAddress null and the add is retried next tick.
        /// </summary>
        private void AddEntry(Route route, IPAddress address, IPAddress subnet, IPAddress networkAddress)
        {
            try
            {
                IPRoutingTable.AddEntry(address, subnet, route.GatewayIPAddress, route.SourceIPAddress, metric);
                route.DestinationIPAddress = address;
                route.DestinationSubnet = subnet;
                route.NetworkAddress = networkAddress;
            }
            catch (Exception ex)
            {
                PppLogger.IPRouting.TraceWarning("AddEntry Error Message : " + ex.Message);
            }
        }
        /// <summary>
        /// Leaves the route's fields as they are; callers clear them when needed.
        /// </summary>
        private void DeleteEntry(Route route)
        {
            try
            {
                IPRoutingTable.DeleteEntry(route.DestinationIPAddress, route.DestinationSubnet, route.GatewayIPAddress, route.SourceIPAddress);
            }
            catch (Exception ex)
            {
                PppLogger.IPRouting.TraceWarning("DeleteEntry Error Message : " + ex.Message);
            }
        }
        static public void AddPppEntry(IPAddress src, IPAddress dst)
        {
            PppLogger.IPRouting.Trace("AddPppEntry Starting.....");
            ExecuteRouteCommand("delete 192.168.255.0");
            uint ifIndex = IPRoutingTable.GetInterfaceIndex(dst);
            ExecuteRouteCommand("add " + src.ToString() + " mask 255.255.255.255 0.0.0.0 if " + ifIndex.ToString());
            PppLogger.IPRouting.Trace("AddPppEntry Started.");
        }
        static private void ExecuteRouteCommand(string arg)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "route.exe";
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.Arguments = arg;
                PppLogger.IPRouting.Trace(info.FileName + " " + info.Arguments);

                Process process = Process.Start(info);
                // Waits at most 1000 ms; on timeout a warning is logged and the process is left
                // running.
                if (process.WaitForExit(1000) == false)
                {
                    PppLogger.IPRouting.TraceWarning("ExecuteRouteCommand : route.exe failed.");
                }
                process.Dispose();
            }
            catch (Exception e)
            {
                PppLogger.IPRouting.TraceWarning("ExecuteRouteCommand Error Message : " + e.Message);
            }
        }
    }
}
