using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A notification of device uninstall.
    /// </summary>
    public class DeviceUninstalledMessage : MessageBase, IMessage
    {
        /// <summary>
        /// Initilizes a new instance of the <see cref="DeviceUninstalledMessage"/>.
        /// </summary>
        public DeviceUninstalledMessage()
        {
        }

        #region IMessage members
        int IMessage.EventType
        {
            // Synchronous message, dispatched by this event type to the uninstall handler.
            get { return (int)PppAgentEvent.DeviceUninstalled; }
        }
        object[] IMessage.Args
        {
            // Carries no arguments.
            get { return null; }
        }
        #endregion
    }
}
