using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Omron.Cxmw.Modules.IPRouting;
using Omron.Cxmw.Modules.Ppp;
using Omron.Cxmw.Modules.SystemLibrary;
using Xunit;

namespace Tests
{
    public class IPRoutingTests
    {
        /// <summary>
        /// Hands out the stand-in browser, or throws the error it is given.
        /// </summary>
        private class TestFactory : INetworkBrowserFactory
        {
            public Exception Error;
            public INetworkBrowser Browser;
            /// <summary>
            /// Counts calls even when Error is thrown, so a test can prove that no browser was
            /// asked for.
            /// </summary>
            public int Created;

            public INetworkBrowser CreateBrowser(string host, NetworkBrowseSecurities securities)
            {
                Created++;
                if (Error != null)
                {
                    throw Error;
                }
                return Browser ?? new NetworkBrowserFactory().CreateBrowser(host, securities);
            }
        }

        /// <summary>
        /// One network behind every gateway, whose address holds a poll until the gate opens.
        /// </summary>
        private class HeldNetwork : INetwork, INetworkBrowser
        {
            /// <summary>
            /// Held tells the test that a poll has reached InterfaceAddress. Gate keeps that poll
            /// there until the test sets it.
            /// </summary>
            public ManualResetEventSlim Held = new ManualResetEventSlim();
            public ManualResetEventSlim Gate = new ManualResetEventSlim();

            public string InterfaceAddress
            {
                get
                {
                    // Setting Held before waiting on Gate lets the test know the poll is stuck
                    // inside the getter, not merely started.
                    Held.Set();
                    Gate.Wait();
                    return "10.1.0.1";
                }
            }

            public string InterfaceSubnet
            {
                get { return "255.255.0.0"; }
            }

            public void Refresh()
            {
            }

            public NetworkCollection GetNetworks(string gateway, bool refresh)
            {
                // Every gateway reports this one object as its only network, so every poll reads
                // the held address.
                return new NetworkCollection(new List<INetwork> { this });
            }
        }

        private TestFactory factory = new TestFactory();
        /// <summary>
        /// Settings id 0, used for CJ2M-CPU31, gives metric 30, a 200 ms sampling interval and
        /// gateways GW1 and GW2.
        /// </summary>
        private PppSettings settings = TestSettings.Load();

        static private string Routes()
        {
            List<string> routes = new List<string>();
            foreach (IPRoutingEntry e in IPRoutingTable.Entries)
            {
                // Each route reads "destination/mask gateway source metric".
                routes.Add(e.Destination + "/" + e.Mask + " " + e.Gateway + " " + e.Source + " " + e.Metric);
            }
            // Sorting makes the comparison independent of the table's order.
            routes.Sort();
            return string.Join(", ", routes);
        }

        static private void WaitForRoutes(string expected)
        {
            // Up to 50 tries, 100 ms apart, gives about 5 seconds before the final assert reports
            // the actual routes.
            for (int i = 0; i < 50 && Routes() != expected; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(expected, Routes());
        }

        [Fact]
        public void PollsKeepOneRoutePerNetworkAndStopRemovesThem()
        {
            NetworkBrowser.SetNetworks("GW1", "10.1.0.1/255.255.0.0", "10.2.0.1/255.255.0.0");
            NetworkBrowser.SetNetworks("GW2", "10.3.0.1/255.255.255.0");
            IPRouting routing = new IPRouting(settings, "CJ2M-CPU31", factory);
            routing.Start("127.0.0.2", "127.0.0.1");
            WaitForRoutes("10.1.0.0/255.255.0.0 127.0.0.2 127.0.0.1 30, 10.2.0.0/255.255.0.0 127.0.0.2 127.0.0.1 30, 10.3.0.0/255.255.255.0 127.0.0.2 127.0.0.1 30");

            // GW1 now reports 10.4 instead of 10.2. The 10.2 route is removed, and the 10.4 route
            // is added beside 10.1 and GW2's 10.3.
            NetworkBrowser.SetNetworks("GW1", "10.1.0.1/255.255.0.0", "10.4.0.1/255.255.0.0");
            WaitForRoutes("10.1.0.0/255.255.0.0 127.0.0.2 127.0.0.1 30, 10.3.0.0/255.255.255.0 127.0.0.2 127.0.0.1 30, 10.4.0.0/255.255.0.0 127.0.0.2 127.0.0.1 30");

            NetworkBrowser.SetNetworks("GW2", "0.0.0.0/0.0.0.0");
            WaitForRoutes("10.1.0.0/255.255.0.0 127.0.0.2 127.0.0.1 30, 10.4.0.0/255.255.0.0 127.0.0.2 127.0.0.1 30");

            routing.Stop();
            Assert.Equal("", Routes());
        }

        [Fact]
        public void StopWaitsForARunningPollAndRemovesWhatItAdded()
        {
            HeldNetwork network = new HeldNetwork();
            factory.Browser = network;
            IPRouting routing = new IPRouting(settings, "CJ2M-CPU31", factory);
            routing.Start("127.0.0.2", "127.0.0.1");
            Assert.True(network.Held.Wait(5000));

            // LongRunning gives Stop its own thread, so its blocking cannot hold up the test. Stop
            // must not finish within 300 ms while the poll is held.
            Task stop = Task.Factory.StartNew(routing.Stop, TaskCreationOptions.LongRunning);
            Assert.False(stop.Wait(300));
            network.Gate.Set();
            Assert.True(stop.Wait(5000));
            // After the held poll is released and Stop returns, no route remains, not even one
            // that poll added.
            Assert.Equal("", Routes());
        }

        [Fact]
        public void BrowserErrorIsWrappedInPppException()
        {
            factory.Error = new InvalidOperationException("no answer");
            IPRouting routing = new IPRouting(settings, "CJ2M-CPU31", factory);
            // CreateBrowser throws inside Start itself, and Start wraps that same exception
            // instance as the InnerException.
            PppException ex = Assert.Throws<PppException>(() => routing.Start("127.0.0.2", "127.0.0.1"));
            Assert.Same(factory.Error, ex.InnerException);
        }

        [Fact]
        public void ProductWithoutRoutingStartsNothing()
        {
            // NJ501 has routing id -1 in the settings, so Start asks the factory for no browser.
            new IPRouting(settings, "NJ501", factory).Start("127.0.0.2", "127.0.0.1");
            Assert.Equal(0, factory.Created);
        }

        [Fact]
        public void AddPppEntryRunsTheTwoRouteCommands()
        {
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "route.exe")))
            {
                root = root.Parent;
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root.FullName, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            File.Delete("route.log");

            IPRouting.AddPppEntry(IPAddress.Parse("127.0.0.2"), IPAddress.Loopback);

            Assert.Equal(new[] { "delete 192.168.255.0", "add 127.0.0.2 mask 255.255.255.255 0.0.0.0 if " + IPRoutingTable.GetInterfaceIndex(IPAddress.Loopback) }, File.ReadAllLines("route.log"));
        }
    }
}
