using System.Runtime.CompilerServices;
using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// The interface for publish service class.
    /// </summary>
    public interface IPppEvents : IPublishNotification
    {
    }

    /// <summary>
    /// The publish service class.
    /// </summary>
    public class Publisher : PublishService<IPppEvents>, IPppEvents
    {
        /// <summary>
        /// Empty on purpose; calling it serves only to check that the channel is alive.
        /// </summary>
        public void KeepAlive()
        {
            //Nothing.
        }

        /// <summary>
        /// Notification of status changes.
        /// </summary>
        /// <param name="args">The instance of the PPP event arguments.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnStatusChange(PppEventArgs args)
        {
            // NoInlining on the method keeps the publish call frame distinct.
            FireEvent(new object[] { args });
        }
    }
}
