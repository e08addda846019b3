namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Callback of a RAS connection event.
    /// </summary>
    /// <param name="args">Event arguments.</param>
    public delegate void RasCallback(RasCallbackArgs args);

    /// <summary>
    /// Arguments of a RAS connection event.
    /// </summary>
    public class RasCallbackArgs
    {
        private uint errorCode;

        /// <summary>
        /// Initilizes a new instance of the <see cref="RasCallbackArgs"/>.
        /// </summary>
        /// <param name="errorCode">RAS error code, 0 on success.</param>
        public RasCallbackArgs(uint errorCode)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// RAS error code, 0 on success.
        /// </summary>
        public uint ErrorCode
        {
            get { return errorCode; }
        }
    }

    /// <summary>
    /// Dial parameters of a RAS connection.
    /// </summary>
    public class RasDialParams
    {
        public string szEntryName;
    }

    /// <summary>
    /// RAS connection that the caller hands to a PPP agent through its context.
    /// </summary>
    public interface IRasConnection
    {
        RasCallback RasNegotiateCallback { get; set; }
        RasCallback RasConnectedCallback { get; set; }
        RasCallback RasDisconnectedCallback { get; set; }
        RasCallback RasFailedCallback { get; set; }
        RasDialParams RasDialParams { get; }
        void Disconnect();
    }
}
