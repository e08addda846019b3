namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Event handlers of a PPP agent state.
    /// </summary>
    public interface IPppAgentState
    {
        void OnUninstalled();
        void OnDeviceDisconnected();
        void OnRasConnectionAccepted();
        void OnRasConnectionRejected();
        void OnApiRasConnect();
        void OnApiRasDisconnect();
        void OnRasConnected();
        void OnRasDisconnected();
        void OnRasFailed(object args);
    }
}
