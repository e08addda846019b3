/*
 * Holds the state shared by one agent's states: group, target device, settings, RAS connection,
 * pending connect request, last error and an IPRouting built for the device's product.
 * MoveNextState logs each transition and publishes the new status through its own publisher.
 */
using System;
using Omron.Cxmw.Modules.ServiceFrameworks;
using Omron.Cxmw.Modules.Device;
using Omron.Cxmw.Modules.Ppp.Properties;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Base context of PPP agent.
    /// </summary>
    abstract public class PppAgentContextBase : AgentContextBase<IPppAgentState>
    {
        private PppException error;
        private string group;
        private IUsbDevice targetDevice;
        private PppSettings setting;
        private IRasConnection rasConn;
        private MessageAsyncResult connectAsyncResult;
        private IPRouting iprouting;

        private Publisher publisher = new Publisher();

        /// <summary>
        /// Initilizes a new instance of the <see cref="PppAgentContextBase"/>.
        /// </summary>
        public PppAgentContextBase(string group, IUsbDevice device, PppSettings setting)
        {
            PppLogger.AgentTrace.Trace("PppAgentContextBase : Initilizing.");
            // An empty group is rejected with the same exception as null.
            if (group == null || group=="")
            {
                throw new System.ArgumentNullException("group");
            }
            if (device == null)
            {
                throw new System.ArgumentNullException("device");
            }

            if (setting == null)
            {
                throw new System.ArgumentNullException("setting");
            }

            this.group = group;
            this.targetDevice = device;
            this.setting = setting;
            // Routing settings are chosen by the device product's name.
            this.iprouting = new IPRouting(this.setting, targetDevice.GetProduct().Name);

            PppLogger.AgentTrace.Trace("PppAgentContextBase : Initilized.");
        }

        /// <summary>
        /// Error information.
        /// </summary>
        public PppException Error
        {
            get { return this.error; }
            set { this.error = value; }
        }

        /// <summary>
        /// Agent Name.
        /// </summary>
        public string AgentName
        {
            get
            {
                // Built again on each read; it throws when the device's HardwareKey is null or
                // empty.
                return PppAgentNameGenerator.GenerateAgentName(Group, ((IDevice)TargetDevice).HardwareKey);
            }
        }

        /// <summary>
        /// Agent Group.
        /// </summary>
        public string Group
        {
            get { return group; }
        }

        /// <summary>
        /// Target device.
        /// </summary>
        public IUsbDevice TargetDevice
        {
            get { return targetDevice; }
        }

        /// <summary>
        /// RAS connection.
        /// </summary>
        public IRasConnection Ras
        {
            get { return rasConn; }
            set { this.rasConn = value; }
        }

        /// <summary>
        /// At most one connect request is held at a time. Setting null always clears it, while
        /// setting a new value when one is held throws. For example, a second connect call before
        /// the first completes fails with CALLING_SEQUENCE. PppAgentBase locks SyncRoot around each
        /// access.
        /// </summary>
        public MessageAsyncResult ConnectAsyncResult
        {
            get
            {
                return this.connectAsyncResult;
            }
            set
            {
                if (this.connectAsyncResult != null &&
                      value != null)
                {
                    throw new PppException(0, (uint)ErrorDetail.CALLING_SEQUENCE,
                                          Resources.IDS_E_CommandAlreadyExecuted);
                }

                this.connectAsyncResult = value;
            }
        }

        public IPRouting IPRouting
        {
            get
            {
                return this.iprouting;
            }
        }

        /// <summary>
        /// Change current state, trace the state transition and publish a status change event.
        /// </summary>
        public override void MoveNextState(string stateName)
        {
            // Ras must be assigned before the first transition, because this label is built
            // outside the try and its failures are not wrapped.
            string stateTransition = "[" + Ras.RasDialParams.szEntryName + "] : " + ((PppAgentStateBase)base.CurrentState).StateName + " -> " + stateName;
            try
            {
                PppLogger.AgentTrace.Trace(stateTransition);
                base.MoveNextState(stateName);
                PppEventArgs args = new PppEventArgs(rasConn.RasDialParams.szEntryName, ((PppAgentStateBase)base.CurrentState).State);
                // Published after the switch, so subscribers get the new state's status.
                publisher.OnStatusChange(args);
            }
            catch (Exception ex)
            {
                // Any failure while switching or publishing is rethrown with the transition label
                // as its message.
                throw new PppException(0, (uint)ErrorDetail.MODULE_INTERNAL, stateTransition, ex);
            }
        }
    }
}
