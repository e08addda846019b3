using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Request to RAS disconnection.
    /// </summary>
    public class ApiRasDisconnectMessage : MessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="ApiRasDisconnectMessage"/>.
        /// </summary>
        public ApiRasDisconnectMessage()
        {

        }

        #region IMessage members
        int IMessage.EventType
        {
            // Synchronous message: the base class takes no async result, so the sender cannot wait
            // for completion.
            get { return (int)PppAgentEvent.ApiRasDisconnect; }
        }
        object[] IMessage.Args
        {
            // Carries no arguments.
            get { return null; }
        }
        #endregion
    }
}
