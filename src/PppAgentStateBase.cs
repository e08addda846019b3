using System;
using Omron.Cxmw.Modules.ServiceFrameworks;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Base class of event handler.
    /// </summary>
    abstract public class PppAgentStateBase : IPppAgentState
    {
        protected PppAgentContextBase context;

        /// <summary>
        /// Initilizes a new instance of the <see cref="PppAgentStateBase"/>.
        /// </summary>
        /// <param name="context">PPP agent context.</param>
        public PppAgentStateBase(PppAgentContextBase context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.context = context;
        }

        /// <summary>
        /// The PPP agent status.
        /// </summary>
        public virtual PppAgentStatus State
        {
            // Concrete states must override State and StateName or they throw when read.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The PPP agent status name.
        /// </summary>
        public virtual string StateName
        {
            get { throw new NotSupportedException(); }
        }         

        #region event handler methods
        /// <summary>
        /// By default every event is ignored; each state overrides only the events it handles.
        /// </summary>
        public virtual void OnUninstalled()
        {
        }

        public virtual void OnDeviceDisconnected()
        {
        }

        public virtual void OnRasConnectionAccepted()
        {
        }

        public virtual void OnRasConnectionRejected()
        {
        }

        public virtual void OnApiRasConnect()
        {
        }

        public virtual void OnApiRasDisconnect()
        {
        }

        public virtual void OnRasConnected()
        {
        }

        public virtual void OnRasDisconnected()
        {
        }

        public virtual void OnRasFailed(object args)
        {
        }
        #endregion

        #region Debug Properties
        /// <summary>
        /// The PPP agent status name.
        /// </summary>
        public string Name
        {
            get { return StateName; }
        }
        #endregion
    }
}
