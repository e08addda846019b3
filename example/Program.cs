/*
 * Runs one PPP agent from the command line and checks what it does. It reads the settings, finds
 * the agent and group for the device, and loads the network browser with the gateway networks
 * given as extra arguments. It then acts as the connection manager by posting messages to the
 * agent's queue. After each step it blocks on the status listener until the expected status is
 * published. The listener is subscribed before the agent starts and each WaitFor takes events in
 * order, so each wait begins where the one before stopped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;
using Omron.Cxmw.Modules.Device;
using Omron.Cxmw.Modules.IPRouting;
using Omron.Cxmw.Modules.Ppp;
using Omron.Cxmw.Modules.ServiceFrameworks;
using Omron.Cxmw.Modules.SystemLibrary;
using Ras;

namespace Example
{
    /// <summary>
    /// Plays the service that hosts the library: looks the device up in the settings, then drives
    /// its agent through a connect with routing, a disconnect, a failed dial and an unplug.
    /// </summary>
    static public class Program
    {
        static public int Main(string[] args)
        {
            // The first five arguments are required and are read by position; with fewer, the
            // program prints usage and exits with 2.
            if (args.Length < 5)
            {
                Console.WriteLine("usage: Example <device name> <hardware key> <product> <host address> <guest address> [gateway=address/mask ...]");
                return 2;
            }
            string deviceName = args[0];
            string hardwareKey = args[1];
            string product = args[2];

            PppSettings settings;
            try
            {
                // A PppException while loading the settings ends the run with exit code 1, after
                // printing its three codes.
                settings = new PppSettings();
            }
            catch (PppException ex)
            {
                Console.WriteLine("settings error: main " + ex.ErrorInfo.MainCode + ", sub " + ex.ErrorInfo.SubCode + ", detail " + ex.ErrorInfo.DetailCode + ": " + ex.Message);
                return 1;
            }
            AgentSetting agentSetting = settings.Devices.GetAgentSetting(deviceName, hardwareKey);
            string group = settings.Devices.GetGroupName(product);
            string[] groups = settings.Devices.GetGroupNames(deviceName, hardwareKey);
            Console.WriteLine("agent: " + (agentSetting == null ? "none" : agentSetting.Name + ", " + agentSetting.Class + ", " + agentSetting.Assembly));
            Console.WriteLine("group of the product: " + group);
            Console.WriteLine("groups of the device: " + (groups == null ? "none" : string.Join(", ", groups)));
            Console.WriteLine("IP routing id: " + settings.Devices.GetIPRoutingId(product));
            Console.WriteLine("connection groups: " + string.Join(", ", settings.Connections.GetGroupNames()));
            // The groups and routing id above are printed only for diagnosis; only a missing agent
            // setting or product group stops the run.
            if (agentSetting == null || group == null)
            {
                Console.WriteLine("no agent for this device");
                return 1;
            }

            Dictionary<string, List<string>> networks = new Dictionary<string, List<string>>();
            // Each extra argument must hold '=', because pair[1] is read unchecked. Repeated
            // gateways collect their networks in argument order, so "g=a/m g=b/m" gives gateway g
            // the list [a/m, b/m].
            for (int i = 5; i < args.Length; i++)
            {
                string[] pair = args[i].Split('=');
                if (!networks.ContainsKey(pair[0]))
                {
                    networks[pair[0]] = new List<string>();
                }
                networks[pair[0]].Add(pair[1]);
            }
            foreach (KeyValuePair<string, List<string>> e in networks)
            {
                NetworkBrowser.SetNetworks(e.Key, e.Value.ToArray());
            }
            // Counts arguments, not gateways, so a gateway named twice counts twice.
            int networkCount = args.Length - 5;

            // Subscribing before Start means no published change can be missed, since the listener
            // queues every change until a WaitFor takes it.
            StatusListener listener = new StatusListener(true);
            Publisher.Subscribe(listener);
            UsbAgent agent = new UsbAgent(new UsbAgentContext(group, new UsbDevice(hardwareKey, product), settings, args[3], args[4]));
            // Kept as the concrete type so DialError can be set later.
            RasConnection ras = (RasConnection)agent.RasConn;
            Console.WriteLine("agent name: " + agent.AgentName);
            agent.Start();

            RequestConnect(agent);
            try
            {
                // A second request while the first is pending; if the setter refuses with a
                // PppException, the catch reports it and the run goes on.
                agent.ConnectAsyncResult = new MessageAsyncResult(null, null);
            }
            catch (PppException ex)
            {
                Console.WriteLine("second connect refused: detail " + ex.ErrorInfo.DetailCode + ": " + ex.Message);
            }
            // Queued after the connect message, so the loop handles it in Connecting, which dials.
            agent.PostMessage(new RasConnectionAcceptedMessage());
            listener.WaitFor(PppAgentStatus.Connected);
            Console.WriteLine("status: " + agent.Status);

            // Waits for one route per gateway argument. If that never happens, the last table read
            // is printed anyway.
            PrintRoutes("after the first poll", WaitForRoutes(table => table.Count == networkCount));
            if (networkCount > 0)
            {
                string gateway = args[5].Split('=')[0];
                string[] network = networks[gateway][0].Split('/');
                byte[] bytes = IPAddress.Parse(network[0]).GetAddressBytes();
                // Moves the first network to the next third-byte block, so a.b.1.0 becomes
                // a.b.2.0; 255 wraps to 0 in the default unchecked context.
                bytes[2]++;
                networks[gateway][0] = new IPAddress(bytes) + "/" + network[1];
                // Replaces that gateway's list; the browser reads networks by index, so the next
                // poll sees the new value at index 0.
                NetworkBrowser.SetNetworks(gateway, networks[gateway].ToArray());
                Console.WriteLine("network changed: " + gateway + " " + networks[gateway][0]);
                // Masked the same way AddEntry masks destinations, so Has can match the stored
                // route.
                IPAddress changed = IPRoutingTable.ToNetworkAddress(new IPAddress(bytes), IPAddress.Parse(network[1]));
                PrintRoutes("after the next poll", WaitForRoutes(table => table.Count == networkCount && Has(table, changed)));
            }

            agent.PostMessage(new ApiRasDisconnectMessage());
            listener.WaitFor(PppAgentStatus.Disconnected);
            PrintRoutes("after the disconnect", IPRoutingTable.Entries);

            // The run expects this dial to end in Disconnected with agent.Error set. Resetting
            // DialError to 0 afterwards lets the next connect dial normally.
            ras.DialError = 651;
            RequestConnect(agent);
            agent.PostMessage(new RasConnectionAcceptedMessage());
            listener.WaitFor(PppAgentStatus.Disconnected);
            Console.WriteLine("dial failed: detail " + agent.Error.ErrorInfo.DetailCode + ": " + agent.Error.Message);
            ras.DialError = 0;

            RequestConnect(agent);
            agent.PostMessage(new RasConnectionAcceptedMessage());
            listener.WaitFor(PppAgentStatus.Connected);
            Console.WriteLine("device unplugged");
            // In Connected this hangs up and moves to Disconnecting; Disconnected follows after
            // the RAS disconnect.
            agent.PostMessage(new DeviceDisconnectedMessage());
            listener.WaitFor(PppAgentStatus.Disconnected);

            ((IPppAgent)agent).Stop();
            // Stop lets the loop finish its queued messages first, so Dispose finds the thread
            // ended and has nothing to abort.
            agent.TerminateEvent.WaitOne();
            agent.Dispose();
            Publisher.Unsubscribe(listener);
            Console.WriteLine("agent stopped");
            return 0;
        }

        /// <summary>
        /// Sets the agent's pending connect request and posts it.
        /// </summary>
        static private void RequestConnect(UsbAgent agent)
        {
            // The context and the message share this request. The states reset the context's copy
            // to null when the connect succeeds or fails.
            MessageAsyncResult request = new MessageAsyncResult(null, null);
            agent.ConnectAsyncResult = request;
            agent.PostMessage(new ApiRasConnectMessage(request));
        }

        /// <summary>
        /// Linear scan; IPAddress.Equals compares address values.
        /// </summary>
        static private bool Has(ReadOnlyCollection<IPRoutingEntry> table, IPAddress destination)
        {
            foreach (IPRoutingEntry entry in table)
            {
                if (entry.Destination.Equals(destination))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Waits, up to ten seconds, for a poll to leave the routing table as wanted.
        /// </summary>
        static private ReadOnlyCollection<IPRoutingEntry> WaitForRoutes(Predicate<ReadOnlyCollection<IPRoutingEntry>> done)
        {
            ReadOnlyCollection<IPRoutingEntry> table = IPRoutingTable.Entries;
            // At most 100 polls, 100 ms apart, about ten seconds. The predicate is checked before
            // the first sleep, so a table that is already right returns at once.
            for (int i = 0; i < 100 && !done(table); i++)
            {
                Thread.Sleep(100);
                table = IPRoutingTable.Entries;
            }
            return table;
        }

        static private void PrintRoutes(string when, ReadOnlyCollection<IPRoutingEntry> table)
        {
            Console.WriteLine("routing table " + when + ": " + table.Count + " routes");
            foreach (IPRoutingEntry entry in table)
            {
                Console.WriteLine("  " + entry);
            }
        }
    }
}
