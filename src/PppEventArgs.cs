using System;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Arguments of a status change notification.
    /// </summary>
    public class PppEventArgs : EventArgs
    {
        private string entryName;
        private PppAgentStatus status;

        /// <summary>
        /// Initilizes a new instance of the <see cref="PppEventArgs"/>.
        /// </summary>
        /// <param name="entryName">RAS entry name.</param>
        /// <param name="status">New agent status.</param>
        public PppEventArgs(string entryName, PppAgentStatus status)
        {
            this.entryName = entryName;
            this.status = status;
        }

        /// <summary>
        /// RAS entry name.
        /// </summary>
        public string EntryName
        {
            get { return entryName; }
        }

        /// <summary>
        /// New agent status.
        /// </summary>
        public PppAgentStatus Status
        {
            get { return status; }
        }
    }
}
