using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Omron.Cxmw.Modules.Ppp;

namespace Example
{
    /// <summary>
    /// A subscriber of the status changes that agents publish.
    /// </summary>
    public class StatusListener : IPppEvents
    {
        private BlockingCollection<PppEventArgs> events = new BlockingCollection<PppEventArgs>();
        private bool print;

        /// <param name="print">Whether to print each status change.</param>
        public StatusListener(bool print)
        {
            this.print = print;
        }

        public void OnStatusChange(PppEventArgs args)
        {
            if (print)
            {
                Console.WriteLine("published: [" + args.EntryName + "] " + args.Status);
            }
            events.Add(args);
        }

        /// <summary>
        /// Takes the published changes up to the next one to the status; throws after ten seconds
        /// without it.
        /// </summary>
        public List<PppEventArgs> WaitFor(PppAgentStatus status)
        {
            List<PppEventArgs> taken = new List<PppEventArgs>();
            PppEventArgs args;
            do
            {
                if (!events.TryTake(out args, 10000))
                {
                    throw new TimeoutException("No change to " + status + " was published.");
                }
                taken.Add(args);
            }
            while (args.Status != status);
            return taken;
        }
    }
}
