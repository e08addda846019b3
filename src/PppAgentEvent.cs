namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Event types of the messages that drive a PPP agent.
    /// </summary>
    public enum PppAgentEvent
    {
        ApiRasConnect,
        ApiRasDisconnect,
        DeviceDisconnected,
        DeviceUninstalled,
        RasConnected,
        RasConnectionAccepted,
        RasConnectionRejected,
        RasDisconnected,
        RasFailed
    }
}
