// Stand-in for the service framework module: in-process publishing of events to subscribers.
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Omron.Cxmw.Modules.ServiceFrameworks
{
    /// <summary>
    /// A notification contract that subscribers implement.
    /// </summary>
    public interface IPublishNotification
    {
    }

    /// <summary>
    /// Publishes events to the subscribers of T.
    /// </summary>
    abstract public class PublishService<T> where T : class, IPublishNotification
    {
        static private List<T> subscribers = new List<T>();

        static public void Subscribe(T subscriber)
        {
            lock (subscribers)
            {
                subscribers.Add(subscriber);
            }
        }

        static public void Unsubscribe(T subscriber)
        {
            lock (subscribers)
            {
                subscribers.Remove(subscriber);
            }
        }

        /// <summary>
        /// Calls, on each subscriber, the method named like the caller of FireEvent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FireEvent(object[] args)
        {
            string name = new StackFrame(1).GetMethod().Name;
            T[] targets;
            lock (subscribers)
            {
                targets = subscribers.ToArray();
            }
            foreach (T subscriber in targets)
            {
                MethodInfo method = subscriber.GetType().GetMethod(name);
                if (method != null)
                {
                    method.Invoke(subscriber, args);
                }
            }
        }
    }
}
