// Stand-in for the service framework module: an agent's state context and its message loop.
using System;
using System.Collections.Generic;
using System.Threading;
using Omron.Cxmw.Modules.Tracing;

namespace Omron.Cxmw.Modules.ServiceFrameworks
{
    /// <summary>
    /// Holds the states of an agent, registered by name, and the current one.
    /// </summary>
    abstract public class AgentContextBase<TState>
    {
        private object syncRoot = new object();
        private Dictionary<string, TState> states = new Dictionary<string, TState>();
        private TState currentState;

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public TState CurrentState
        {
            get { return currentState; }
            protected set { currentState = value; }
        }

        /// <summary>
        /// Registers a state under its name.
        /// </summary>
        protected void AddState(string stateName, TState state)
        {
            states.Add(stateName, state);
        }

        /// <summary>
        /// Moves to the state registered under the name; an unknown name throws.
        /// </summary>
        public virtual void MoveNextState(string stateName)
        {
            currentState = states[stateName];
        }
    }

    /// <summary>
    /// An agent: a message loop on its own thread that hands each message to the subclass.
    /// </summary>
    abstract public class AgentBase<TState> : IDisposable
    {
        static private CustomTraceSource trace = new CustomTraceSource("ServiceFrameworks", false);

        protected AgentContextBase<TState> mContext;
        private Queue<IMessage> queue = new Queue<IMessage>();
        private Thread thread;
        private bool stopping;
        private bool aborting;
        private ManualResetEvent terminateEvent = new ManualResetEvent(false);

        public AgentBase(AgentContextBase<TState> context)
        {
            mContext = context;
            thread = new Thread(Run);
            thread.IsBackground = true;
        }

        /// <summary>
        /// Set when the loop has ended.
        /// </summary>
        public ManualResetEvent TerminateEvent
        {
            get { return terminateEvent; }
        }

        public ThreadState ThreadState
        {
            get { return thread.ThreadState; }
        }

        public void Start()
        {
            thread.Start();
        }

        public void PostMessage(IMessage message)
        {
            lock (queue)
            {
                queue.Enqueue(message);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Ends the loop once the queued messages are handled.
        /// </summary>
        public void Stop()
        {
            lock (queue)
            {
                stopping = true;
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Ends the loop after the message in hand, dropping the queued ones.
        /// </summary>
        public void Abort()
        {
            lock (queue)
            {
                aborting = true;
                queue.Clear();
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Handles one message, under the context's SyncRoot.
        /// </summary>
        abstract protected void OnMessage(IMessage message);

        private void Run()
        {
            while (true)
            {
                IMessage message;
                lock (queue)
                {
                    while (queue.Count == 0 && !stopping && !aborting)
                    {
                        Monitor.Wait(queue);
                    }
                    if (aborting || queue.Count == 0)
                    {
                        break;
                    }
                    message = queue.Dequeue();
                }
                try
                {
                    lock (mContext.SyncRoot)
                    {
                        OnMessage(message);
                    }
                }
                catch (Exception ex)
                {
                    trace.TraceWarning("Message " + message.EventType + " failed: " + ex);
                }
                finally
                {
                    AsyncMessageBase asyncMessage = message as AsyncMessageBase;
                    if (asyncMessage != null)
                    {
                        asyncMessage.AsyncResult.Complete();
                    }
                }
            }
            terminateEvent.Set();
        }

        /// <summary>
        /// Ends the loop and waits for it; calls no virtual method.
        /// </summary>
        public virtual void Dispose()
        {
            Shutdown();
        }

        public virtual void Dispose(bool disposing)
        {
            Shutdown();
        }

        private void Shutdown()
        {
            if (thread.IsAlive)
            {
                Abort();
                thread.Join();
            }
        }
    }
}
