using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of RAS connection success.
    /// </summary>
    public class RasConnectedMessage : MessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="RasConnectedMessage"/>.
        /// </summary>
        public RasConnectedMessage()
        {
        }

        #region IMessage members
        int IMessage.EventType
        {
            // Synchronous message, dispatched by this event type to the RAS-connected handler.
            get { return (int)PppAgentEvent.RasConnected; }
        }
        object[] IMessage.Args
        {
            // Carries no arguments.
            get { return null; }
        }
        #endregion
    }
}
