using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Request to RAS connection.
    /// </summary>
    public class ApiRasConnectMessage : AsyncMessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="ApiRasConnectMessage"/>.
        /// </summary>
        /// <param name="asyncResult">A MessageAsyncResult to make a callback available when complete.</param>
        public ApiRasConnectMessage(MessageAsyncResult asyncResult) : base(asyncResult)
        {
            // The base class receives the argument before this check runs.
            if (asyncResult == null)
            {
                throw new System.ArgumentNullException("asyncResult");
            }
        }

        #region IMessage members
        /// <summary>
        /// The agent dispatches this message to its RAS-connect handler by this event type.
        /// </summary>
        int IMessage.EventType
        {
            get { return (int)PppAgentEvent.ApiRasConnect; }
        }
        object[] IMessage.Args
        {
            // Carries no arguments.
            get { return null; }
        }
        #endregion
    }
}
