using System.Threading;
using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// PPP agent, as its host drives it.
    /// </summary>
    public interface IPppAgent
    {
        ManualResetEvent TerminateEvent { get; }
        ThreadState ThreadState { get; }
        void Start();
        void PostMessage(IMessage message);
        void Stop();
        void Abort();
    }
}
