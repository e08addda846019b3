// Stand-in for the service framework module: the messages that an agent's loop receives.
using System;
using System.Threading;

namespace Omron.Cxmw.Modules.ServiceFrameworks
{
    /// <summary>
    /// A message posted to an agent.
    /// </summary>
    public interface IMessage
    {
        int EventType { get; }
        object[] Args { get; }
    }

    /// <summary>
    /// Base class of a message that its sender does not wait for.
    /// </summary>
    abstract public class MessageBase
    {
    }

    /// <summary>
    /// Base class of a message whose result is completed once the agent has handled it.
    /// </summary>
    abstract public class AsyncMessageBase : MessageBase
    {
        private MessageAsyncResult asyncResult;

        public AsyncMessageBase(MessageAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }

        public MessageAsyncResult AsyncResult
        {
            get { return asyncResult; }
        }
    }

    /// <summary>
    /// Result of a message, completed once: sets its wait handle, then calls its callback.
    /// </summary>
    public class MessageAsyncResult : IAsyncResult
    {
        private AsyncCallback callback;
        private object state;
        private ManualResetEvent waitHandle = new ManualResetEvent(false);
        private int completed;

        public MessageAsyncResult(AsyncCallback callback, object state)
        {
            this.callback = callback;
            this.state = state;
        }

        public object AsyncState
        {
            get { return state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return waitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return completed != 0; }
        }

        /// <summary>
        /// Completes the result; later calls do nothing.
        /// </summary>
        public void Complete()
        {
            if (Interlocked.Exchange(ref completed, 1) == 0)
            {
                waitHandle.Set();
                if (callback != null)
                {
                    callback(this);
                }
            }
        }
    }
}
