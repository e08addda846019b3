/*
 * Drives the example's USB agent through its message queue and checks the order of the statuses it
 * publishes, written as one string of space-joined names. The constructor builds a fresh context
 * and agent and subscribes a listener before starting the agent. Dispose undoes this, so every
 * test starts from Disconnected with nothing left over from the last one. Connect posts the API
 * connect request and can also post the RAS acceptance. Statuses gathers what the listener returns
 * up to a given status and checks the entry name on each event.
 */
using System;
using System.Collections.Generic;
using Example;
using Omron.Cxmw.Modules.Device;
using Omron.Cxmw.Modules.Ppp;
using Omron.Cxmw.Modules.ServiceFrameworks;
using Ras;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The example's agent, on a product without routing.
    /// </summary>
    public class AgentTests : IDisposable
    {
        private StatusListener listener = new StatusListener(false);
        private UsbAgentContext context;
        private UsbAgent agent;

        public AgentTests()
        {
            // NJ501 matches the PLC group's NJ product, which has no iprouting attribute, so the
            // agent runs without routing. The agent name "PLC KEY1", checked later, joins that
            // group and the hardware key "KEY1".
            context = new UsbAgentContext("PLC", new UsbDevice("KEY1", "NJ501"), TestSettings.Load(), "127.0.0.2", "127.0.0.1");
            agent = new UsbAgent(context);
            // Subscribing before Start means the listener can see every status the agent publishes
            // from its first message on.
            Publisher.Subscribe(listener);
            agent.Start();
        }

        public void Dispose()
        {
            // PublishService keeps its subscribers in a static list. Without Unsubscribe, the
            // listeners of earlier tests would stay in that list and keep receiving this agent's
            // events.
            agent.Dispose();
            Publisher.Unsubscribe(listener);
        }

        private string Connect(bool accept)
        {
            // The request is set as the pending connect before the message is posted. Once the
            // agent reaches Connected or fails, it clears ConnectAsyncResult back to null, as the
            // tests check.
            MessageAsyncResult request = new MessageAsyncResult(null, null);
            agent.ConnectAsyncResult = request;
            agent.PostMessage(new ApiRasConnectMessage(request));
            // Without acceptance the connect stops at Connecting, which lets tests post an accept,
            // reject, failure or other message from that point.
            if (!accept)
            {
                return Statuses(PppAgentStatus.Connecting);
            }
            agent.PostMessage(new RasConnectionAcceptedMessage());
            return Statuses(PppAgentStatus.Connected);
        }

        private string Statuses(PppAgentStatus until)
        {
            List<string> statuses = new List<string>();
            // Every published event must carry the agent's entry name. Any other name fails the
            // test at once.
            foreach (PppEventArgs args in listener.WaitFor(until))
            {
                Assert.Equal("PLC KEY1", args.EntryName);
                statuses.Add(args.Status.ToString());
            }
            return string.Join(" ", statuses);
        }

        [Fact]
        public void ConnectAndDisconnectArePublishedInOrder()
        {
            Assert.Equal("Connecting Connected", Connect(true));
            Assert.Null(agent.ConnectAsyncResult);
            agent.PostMessage(new ApiRasDisconnectMessage());
            Assert.Equal("Disconnecting Disconnected", Statuses(PppAgentStatus.Disconnected));
        }

        /// <summary>
        /// Each row holds three things: the message to post, the status to reach first (null means
        /// stay Disconnected), and the statuses the message should publish.
        /// </summary>
        static public IEnumerable<object[]> Messages()
        {
            yield return new object[] { new ApiRasConnectMessage(new MessageAsyncResult(null, null)), null, "Connecting" };
            yield return new object[] { new RasConnectionAcceptedMessage(), PppAgentStatus.Connecting, "Connected" };
            yield return new object[] { new RasConnectedMessage(), PppAgentStatus.Connecting, "Connected" };
            yield return new object[] { new RasConnectionRejectedMessage(), PppAgentStatus.Connecting, "Disconnected" };
            // The failure code is passed through as it stands; the test only checks that the agent
            // ends Disconnected.
            yield return new object[] { new RasFailedMessage(new RasCallbackArgs(651)), PppAgentStatus.Connecting, "Disconnected" };
            yield return new object[] { new ApiRasDisconnectMessage(), PppAgentStatus.Connected, "Disconnecting Disconnected" };
            yield return new object[] { new DeviceDisconnectedMessage(), PppAgentStatus.Connected, "Disconnecting Disconnected" };
            yield return new object[] { new DeviceUninstalledMessage(), PppAgentStatus.Connected, "Disconnecting Disconnected" };
            yield return new object[] { new RasDisconnectedMessage(), PppAgentStatus.Connected, "Disconnected" };
        }

        [Theory]
        [MemberData(nameof(Messages))]
        public void EachMessageReachesItsHandler(IMessage message, PppAgentStatus? from, string published)
        {
            if (from != null)
            {
                // Connected needs Connect(true). Connecting needs Connect(false), so no acceptance
                // is posted.
                Connect(from == PppAgentStatus.Connected);
            }
            agent.PostMessage(message);
            // The last word is what Statuses waits for. For "Disconnecting Disconnected",
            // LastIndexOf(' ') is 13, so Substring(14) gives "Disconnected". With no space the
            // index is -1, so the whole string is used.
            string last = published.Substring(published.LastIndexOf(' ') + 1);
            Assert.Equal(published, Statuses(Enum.Parse<PppAgentStatus>(last)));
        }

        [Fact]
        public void FailedDialSetsTheError()
        {
            ((RasConnection)agent.RasConn).DialError = 651;
            Connect(false);
            agent.PostMessage(new RasConnectionAcceptedMessage());
            Assert.Equal("Disconnected", Statuses(PppAgentStatus.Disconnected));
            Assert.Equal((uint)ErrorDetail.OSERR, agent.Error.ErrorInfo.DetailCode);
            Assert.Null(agent.ConnectAsyncResult);
        }

        [Fact]
        public void SecondConnectWhileOneIsPendingIsRefused()
        {
            // Setting the property directly posts no message, so the agent stays Disconnected
            // while a connect is pending.
            agent.ConnectAsyncResult = new MessageAsyncResult(null, null);
            PppException ex = Assert.Throws<PppException>(() => agent.ConnectAsyncResult = new MessageAsyncResult(null, null));
            Assert.Equal((uint)ErrorDetail.CALLING_SEQUENCE, ex.ErrorInfo.DetailCode);
            Assert.Equal(PppAgentStatus.Disconnected, agent.Status);
        }

        [Fact]
        public void MoveToAnUnregisteredStateThrowsWithTheTransition()
        {
            // The exception message names the agent and then the transition, in the form "[name] :
            // from -> to".
            PppException ex = Assert.Throws<PppException>(() => context.MoveNextState("Nowhere"));
            Assert.Equal((uint)ErrorDetail.MODULE_INTERNAL, ex.ErrorInfo.DetailCode);
            Assert.Equal("[PLC KEY1] : Disconnected -> Nowhere", ex.Message);
            Assert.Equal(PppAgentStatus.Disconnected, agent.Status);
        }

        [Fact]
        public void DisposeDisconnectsRas()
        {
            Connect(true);
            RasConnection ras = (RasConnection)agent.RasConn;
            Assert.True(ras.IsConnected);
            // Disposing a connected agent hangs up the RAS link; the stub's Disconnect clears
            // IsConnected.
            agent.Dispose();
            Assert.False(ras.IsConnected);
        }

        [Fact]
        public void AgentNameJoinsGroupAndHardwareKey()
        {
            Assert.Equal("PLC KEY1", agent.AgentName);
            // A null group name throws ArgumentNullException, and an empty hardware key throws
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => PppAgentNameGenerator.GenerateAgentName(null, "KEY1"));
            Assert.Throws<ArgumentException>(() => PppAgentNameGenerator.GenerateAgentName("PLC", ""));
        }
    }
}
