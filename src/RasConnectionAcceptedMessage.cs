using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of RAS connection approval.
    /// </summary>
    public class RasConnectionAcceptedMessage : AsyncMessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="RasConnectionAcceptedMessage"/>.
        /// </summary>
        public RasConnectionAcceptedMessage() :
            base(new MessageAsyncResult(null, null))
        {
        }

        #region IMessage members
        int IMessage.EventType
        {
            // The agent dispatches this message to its connection-accepted handler by this event
            // type.
            get { return (int)PppAgentEvent.RasConnectionAccepted; }
        }
        object[] IMessage.Args
        {
            get { return null; }
        }
        #endregion
    }
}
