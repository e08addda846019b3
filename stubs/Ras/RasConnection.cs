// Stand-in for Windows RAS (not on this machine): a dial-up connection between a host (the
// controller) and a guest (this PC) address, which reports through the agent's callbacks.
using Omron.Cxmw.Modules.Ppp;

namespace Ras
{
    public class RasConnection : IRasConnection
    {
        private RasDialParams dialParams = new RasDialParams();
        private string host;
        private string guest;

        public RasConnection(string entryName, string host, string guest)
        {
            dialParams.szEntryName = entryName;
            this.host = host;
            this.guest = guest;
        }

        public RasCallback RasNegotiateCallback { get; set; }
        public RasCallback RasConnectedCallback { get; set; }
        public RasCallback RasDisconnectedCallback { get; set; }
        public RasCallback RasFailedCallback { get; set; }

        public RasDialParams RasDialParams
        {
            get { return dialParams; }
        }

        /// <summary>
        /// The controller's address on the link.
        /// </summary>
        public string Host
        {
            get { return host; }
        }

        /// <summary>
        /// This PC's address on the link.
        /// </summary>
        public string Guest
        {
            get { return guest; }
        }

        /// <summary>
        /// RAS error code that a dial fails with; 0 dials successfully.
        /// </summary>
        public uint DialError { get; set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Dials, and reports success or failure.
        /// </summary>
        public void Dial()
        {
            if (DialError != 0)
            {
                RasFailedCallback(new RasCallbackArgs(DialError));
                return;
            }
            IsConnected = true;
            RasConnectedCallback(new RasCallbackArgs(0));
        }

        /// <summary>
        /// Hangs up, and reports it.
        /// </summary>
        public void Disconnect()
        {
            IsConnected = false;
            RasDisconnectedCallback(new RasCallbackArgs(0));
        }
    }
}
