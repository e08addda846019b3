using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of RAS cut off.
    /// </summary>
    public class RasDisconnectedMessage : MessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="RasDisconnectedMessage"/>.
        /// </summary>
        public RasDisconnectedMessage()
        {
        }

        #region IMessage members
        int IMessage.EventType
        {
            // Synchronous message, dispatched by this event type to the RAS-disconnected handler.
            get { return (int)PppAgentEvent.RasDisconnected; }
        }
        object[] IMessage.Args
        {
            // Carries no arguments.
            get { return null; }
        }
        #endregion
    }
}
