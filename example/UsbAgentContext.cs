/*
 * Builds the agent's state machine, with one state object per PppAgentStatus registered under the
 * status name, starting in Disconnected. An API connect moves Disconnected to Connecting. There,
 * an acceptance dials, and a RAS connect adds the PPP route, starts routing, clears the pending
 * request and moves to Connected. A rejection or failure records the error and returns to
 * Disconnected. Connected hangs up on an API disconnect, an unplug or an uninstall and waits in
 * Disconnecting. A RAS disconnect in either state stops routing and ends in Disconnected.
 */
using System.Net;
using Omron.Cxmw.Modules.Device;
using Omron.Cxmw.Modules.Ppp;
using Ras;

namespace Example
{
    /// <summary>
    /// Context of the agent plug-in: the RAS connection and one state per agent status.
    /// </summary>
    public class UsbAgentContext : PppAgentContextBase
    {
        public UsbAgentContext(string group, IUsbDevice device, PppSettings setting, string host, string guest) :
            base(group, device, setting)
        {
            Ras = new RasConnection(AgentName, host, guest);
            // States[0] is Disconnected and becomes the initial state.
            UsbAgentState[] states = { new DisconnectedState(this), new ConnectingState(this), new ConnectedState(this), new DisconnectingState(this) };
            foreach (UsbAgentState state in states)
            {
                // Dictionary.Add throws on a repeated name; the four statuses give four distinct
                // names.
                AddState(state.StateName, state);
            }
            CurrentState = states[0];
        }
    }

    /// <summary>
    /// A state of the agent plug-in, named after its status.
    /// </summary>
    abstract public class UsbAgentState : PppAgentStateBase
    {
        private PppAgentStatus state;

        public UsbAgentState(PppAgentContextBase context, PppAgentStatus state) : base(context)
        {
            this.state = state;
        }

        public override PppAgentStatus State
        {
            get { return state; }
        }

        public override string StateName
        {
            // This name is the key that MoveTo looks up, so a status without a registered state
            // throws on the move.
            get { return state.ToString(); }
        }

        protected void MoveTo(PppAgentStatus next)
        {
            context.MoveNextState(next.ToString());
        }

        /// <summary>
        /// Stops the routing and moves to Disconnected.
        /// </summary>
        protected void MoveToDisconnected()
        {
            // Routing is stopped before the move, including after a failed dial.
            context.IPRouting.Stop();
            MoveTo(PppAgentStatus.Disconnected);
        }
    }

    public class DisconnectedState : UsbAgentState
    {
        public DisconnectedState(PppAgentContextBase context) : base(context, PppAgentStatus.Disconnected)
        {
        }

        public override void OnApiRasConnect()
        {
            MoveTo(PppAgentStatus.Connecting);
        }
    }

    /// <summary>
    /// Waits for the connection manager's answer, then for the dial.
    /// </summary>
    public class ConnectingState : UsbAgentState
    {
        public ConnectingState(PppAgentContextBase context) : base(context, PppAgentStatus.Connecting)
        {
        }

        public override void OnRasConnectionAccepted()
        {
            ((RasConnection)context.Ras).Dial();
        }

        public override void OnRasConnected()
        {
            RasConnection ras = (RasConnection)context.Ras;
            // Host and guest are the addresses passed to the context constructor.
            IPRouting.AddPppEntry(IPAddress.Parse(ras.Host), IPAddress.Parse(ras.Guest));
            context.IPRouting.Start(ras.Host, ras.Guest);
            // Clearing the pending request here allows a later connect to set a new one.
            context.ConnectAsyncResult = null;
            MoveTo(PppAgentStatus.Connected);
        }

        public override void OnRasConnectionRejected()
        {
            // Main code 0. The detail code tells a rejection (MODULE_INTERNAL) from a failed dial
            // (OSERR).
            Fail(new PppException(0, (uint)ErrorDetail.MODULE_INTERNAL, "The connection manager rejected the connection."));
        }

        public override void OnRasFailed(object args)
        {
            Fail(new PppException(0, (uint)ErrorDetail.OSERR, "The dial failed with RAS error " + ((RasCallbackArgs)args).ErrorCode + "."));
        }

        private void Fail(PppException error)
        {
            // The error is set before the move, so a host that waits for Disconnected can read it.
            context.Error = error;
            context.ConnectAsyncResult = null;
            MoveToDisconnected();
        }
    }

    public class ConnectedState : UsbAgentState
    {
        public ConnectedState(PppAgentContextBase context) : base(context, PppAgentStatus.Connected)
        {
        }

        public override void OnApiRasDisconnect()
        {
            HangUp();
        }

        public override void OnDeviceDisconnected()
        {
            HangUp();
        }

        public override void OnUninstalled()
        {
            HangUp();
        }

        /// <summary>
        /// When the line drops on its own, the agent skips Disconnecting and goes straight to
        /// Disconnected.
        /// </summary>
        public override void OnRasDisconnected()
        {
            MoveToDisconnected();
        }

        private void HangUp()
        {
            // The hang-up only starts here; leaving Disconnecting waits for the RAS disconnect.
            context.Ras.Disconnect();
            MoveTo(PppAgentStatus.Disconnecting);
        }
    }

    public class DisconnectingState : UsbAgentState
    {
        public DisconnectingState(PppAgentContextBase context) : base(context, PppAgentStatus.Disconnecting)
        {
        }

        public override void OnRasDisconnected()
        {
            MoveToDisconnected();
        }
    }
}
