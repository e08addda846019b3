using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of device plug-off.
    /// </summary>
    public class DeviceDisconnectedMessage : AsyncMessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="DeviceDisconnectedMessage"/>.
        /// </summary>
        public DeviceDisconnectedMessage() :
            base(new MessageAsyncResult(null, null))
        {
        }

        #region IMessage members
        int IMessage.EventType
        {
            // The agent dispatches this message to its device-disconnected handler by this event
            // type.
            get { return (int)PppAgentEvent.DeviceDisconnected; }
        }
        object[] IMessage.Args
        {
            get { return null; }
        }
        #endregion
    }
}
