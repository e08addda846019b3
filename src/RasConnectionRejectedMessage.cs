using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of RAS connection refusal.
    /// </summary>
    public class RasConnectionRejectedMessage : AsyncMessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="RasConnectionRejectedMessage"/>.
        /// </summary>
        public RasConnectionRejectedMessage() :
            base(new MessageAsyncResult(null, null))
        {
        }

        #region IMessage members
        int IMessage.EventType
        {
            // The agent dispatches this message to its connection-rejected handler by this event
            // type.
            get { return (int)PppAgentEvent.RasConnectionRejected; }
        }
        object[] IMessage.Args
        {
            get { return null; }
        }
        #endregion
    }
}
