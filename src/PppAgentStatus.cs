namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// PPP agent status.
    /// </summary>
    public enum PppAgentStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }
}
