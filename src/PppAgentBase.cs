using Omron.Cxmw.Modules.ServiceFrameworks;
using Omron.Cxmw.Modules.Device;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Base class of PPP agent.
    /// </summary>
    abstract public class PppAgentBase : AgentBase<IPppAgentState>, IPppAgent
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="PppAgentBase"/>.
        /// </summary>
        /// <param name="context">PPP agent context.</param>
        public PppAgentBase(AgentContextBase<IPppAgentState> context) :
            base(context)
        {
            // The base constructor has already run with this context before the null check.
            if (context == null)
            {
                throw new System.ArgumentNullException("context");
            }
            ((PppAgentContextBase)mContext).Ras.RasNegotiateCallback = RasNegotiateCallback;
            ((PppAgentContextBase)mContext).Ras.RasConnectedCallback = RasConnectedCallback;
            ((PppAgentContextBase)mContext).Ras.RasDisconnectedCallback = RasDisconnectedCallback;
            ((PppAgentContextBase)mContext).Ras.RasFailedCallback = RasFailedCallback;
        }

        /// <summary>
        /// Error information.
        /// </summary>
        public PppException Error
        {
            get { return ((PppAgentContextBase)mContext).Error; }
        }

        /// <summary>
        /// Agent status.
        /// </summary>
        public PppAgentStatus Status
        {
            // Throws NotSupportedException if the current state does not override State.
            get { return ((PppAgentStateBase)mContext.CurrentState).State; }
        }

        /// <summary>
        /// Agent Name.
        /// </summary>
        public string AgentName
        {
            get { return ((PppAgentContextBase)mContext).AgentName; }
        }

        /// <summary>
        /// Agent Group.
        /// </summary>
        public string Group
        {
            get { return ((PppAgentContextBase)mContext).Group; }
        }

        /// <summary>
        /// RAS connection.
        /// </summary>
        public IRasConnection RasConn
        {
            get { return ((PppAgentContextBase)mContext).Ras; }
        }

        /// <summary>
        /// Target device.
        /// </summary>
        public IUsbDevice TargetDevice
        {
            get { return ((PppAgentContextBase)mContext).TargetDevice; }
        }

        /// <summary>
        /// a MessageAsyncResult to make a callback available when complete.
        /// </summary>
        public MessageAsyncResult ConnectAsyncResult
        {
            get
            {
                // The lock pairs with the context setter, which refuses to replace a result that
                // is still pending.
                lock (mContext.SyncRoot)
                {
                    return ((PppAgentContextBase)mContext).ConnectAsyncResult;
                }
            }
            set 
            {
                lock (mContext.SyncRoot)
                {
                    ((PppAgentContextBase)mContext).ConnectAsyncResult = value;
                }
            }
        }

        #region virtual method
        /// <summary>
        /// Called after receiving a RAS negotiate event notification.
        /// </summary>
        /// <param name="args">Argument of RasNegotiateCallback event.</param>
        protected virtual void RasNegotiateCallback(RasCallbackArgs args)
        {
        }
        /// <summary>
        /// Called after receiving a RAS connection success execution from service module.
        /// </summary>
        /// <param name="args">Argument of RasConnectedCallback event.</param>
        protected virtual void RasConnectedCallback(RasCallbackArgs args)
        {
        }
        /// <summary>
        /// Called after receiving a RAS disconnection success execution from service module.
        /// </summary>
        /// <param name="args">Argument of RasDisconnectedCallback event.</param>
        protected virtual void RasDisconnectedCallback(RasCallbackArgs args)
        {
        }
        /// <summary>
        /// Called after receiving a RAS failure report execution from service module.
        /// </summary>
        /// <param name="args">Argument of RasFailedCallback event.</param>
        protected virtual void RasFailedCallback(RasCallbackArgs args)
        {
        }
        #endregion

        #region override method
        /// <summary>
        /// Dispatches a message to the handler of the current state by its event type.
        /// </summary>
        /// <param name="message">The message.</param>
        protected override void OnMessage(IMessage message)
        {
            IPppAgentState state = mContext.CurrentState;
            switch ((PppAgentEvent)message.EventType)
            {
                case PppAgentEvent.ApiRasConnect:
                    state.OnApiRasConnect();
                    break;
                case PppAgentEvent.ApiRasDisconnect:
                    state.OnApiRasDisconnect();
                    break;
                case PppAgentEvent.DeviceDisconnected:
                    state.OnDeviceDisconnected();
                    break;
                case PppAgentEvent.DeviceUninstalled:
                    state.OnUninstalled();
                    break;
                case PppAgentEvent.RasConnected:
                    state.OnRasConnected();
                    break;
                case PppAgentEvent.RasConnectionAccepted:
                    state.OnRasConnectionAccepted();
                    break;
                case PppAgentEvent.RasConnectionRejected:
                    state.OnRasConnectionRejected();
                    break;
                case PppAgentEvent.RasDisconnected:
                    state.OnRasDisconnected();
                    break;
                case PppAgentEvent.RasFailed:
                    state.OnRasFailed(message.Args[0]);
                    break;
            }
        }
        /// <summary>
        /// Releases resources used by the <see cref="PppAgentBase"/>.
        /// </summary>
        /// <param name="disposing">Specified whether Dispose method was called.</param>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Calls the parameterless Dispose, so the RAS link is disconnected on both disposal
            // paths.
            Dispose();
        }
        /// <summary>
        /// Releases resources used by the <see cref="PppAgentBase"/>.
        /// </summary>
        /// <remarks>
        /// Also disconnects the RAS connection.
        /// </remarks>
        public override void Dispose()
        {
            // The RAS link is disconnected after base disposal.
            base.Dispose();
            ((PppAgentContextBase)mContext).Ras.Disconnect();
        }
        #endregion

        #region IPppAgent members
        System.Threading.ManualResetEvent IPppAgent.TerminateEvent
        {
            get
            {
                return base.TerminateEvent;
            }
        }

        System.Threading.ThreadState IPppAgent.ThreadState
        {
            get
            {
                return base.ThreadState;
            }
        }

        void IPppAgent.Start()
        {
            base.Start();
        }
        void IPppAgent.PostMessage(IMessage message)
        {
            base.PostMessage(message);
        }
        void IPppAgent.Stop()
        {
            base.Stop();
        }
        void IPppAgent.Abort()
        {
            base.Abort();
        }
        #endregion
    }
}
