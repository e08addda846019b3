using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of RAS connection failure.
    /// </summary>
    public class RasFailedMessage : AsyncMessageBase, IMessage
    {
        private object[] args;

        /// <summary>
        /// Initilizes a new instance of the <see cref="RasFailedMessage"/>.
        /// </summary>
        public RasFailedMessage(object args) :
            base(new MessageAsyncResult(null, null))
        {
            if (args == null)
            {
                throw new System.ArgumentNullException("args");
            }
            // The single argument is wrapped so Args always holds exactly one element.
            this.args = new object[] { args };
        }

        #region IMessage members
        int IMessage.EventType
        {
            // The agent dispatches this message to its RAS-failed handler by this event type.
            get { return (int)PppAgentEvent.RasFailed; }
        }
        object[] IMessage.Args
        {
            get { return args; }
        }
        #endregion
    }
}
