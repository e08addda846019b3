using Omron.Cxmw.Modules.Ppp;

namespace Example
{
    /// <summary>
    /// The agent plug-in: turns the RAS callbacks into messages for its own loop.
    /// </summary>
    public class UsbAgent : PppAgentBase
    {
        public UsbAgent(UsbAgentContext context) : base(context)
        {
        }

        protected override void RasConnectedCallback(RasCallbackArgs args)
        {
            PostMessage(new RasConnectedMessage());
        }

        protected override void RasDisconnectedCallback(RasCallbackArgs args)
        {
            PostMessage(new RasDisconnectedMessage());
        }

        protected override void RasFailedCallback(RasCallbackArgs args)
        {
            PostMessage(new RasFailedMessage(args));
        }
    }
}
