using System;
using Omron.Cxmw.Modules.Tracing;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// A customization class of CustomTraceSource class.
    /// </summary>
    public class PppTrace : CustomTraceSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PppTrace"/> class with the
        /// specified tracing source name and event log setting flag. 
        /// </summary>
        /// <param name="name">The name of the tracing source.</param>
        /// <param name="isEventLog">The event log setting flag.</param>
        public PppTrace(string name, bool isEventLog) : base(name, isEventLog)
        {
            // The registry-style environment value is used as a raw prefix, so it must end with a
            // separator.
            string configPath = Environment.GetEnvironmentVariable("HKLM_Software_Omron", EnvironmentVariableTarget.Machine) + "Tracing\\PPP";
            LoadConfig(configPath);
        }
    }

    /// <summary>
    /// Provides methods to write trace output.
    /// </summary>
    public class PppLogger
    {
        #region Private Fields
        static private PppTrace mPPP_Service = new PppTrace("PPP_Service", false);
        static private PppTrace mPPP_AgentMan = new PppTrace("PPP_AgentMan", false);
        static private PppTrace mPPP_DeviceNotify = new PppTrace("PPP_DeviceNotify", false);
        static private PppTrace mPPP_RasConnMan = new PppTrace("PPP_RasConnMan", false);
        static private PppTrace mPPP_Settings = new PppTrace("PPP_Settings", false);
        static private PppTrace mPPP_Wcf = new PppTrace("PPP_Wcf", false);
        static private PppTrace mPPP_Agent = new PppTrace("PPP_Agent", false);
        static private PppTrace mPPP_Ras = new PppTrace("PPP_Ras", false);
        static private PppTrace mPPP_IPRouting = new PppTrace("PPP_IPRouting", false);
        /// <summary>
        /// Only the event-log source has event logging turned on; every other source traces only.
        /// </summary>
        static private PppTrace mPPP_EventLog = new PppTrace("PPP_EventLog", true);
        #endregion

        /// <summary>
        /// Gets the PPP service tracing output.
        /// </summary>
        static public PppTrace ServiceTrace
        {
            get { return mPPP_Service; }
        }
        /// <summary>
        /// Gets the PPP agent management tracing output.
        /// </summary>
        static public PppTrace AgentManTrace
        {
            get { return mPPP_AgentMan; }
        }
        /// <summary>
        /// Gets the PPP settings tracing output.
        /// </summary>
        static public PppTrace SettingsTrace
        {
            get { return mPPP_Settings; }
        }
        /// <summary>
        /// Gets the PPP device notification tracing output.
        /// </summary>
        static public PppTrace DeviceNotifyTrace
        {
            get { return mPPP_DeviceNotify; }
        }
        /// <summary>
        /// Gets the PPP RAS connection management tracing output.
        /// </summary>
        static public PppTrace RasConnMan
        {
            get { return mPPP_RasConnMan; }
        }
        /// <summary>
        /// Gets the PPP WCF tracing output.
        /// </summary>
        static public PppTrace WcfTrace
        {
            get { return mPPP_Wcf; }
        }
        /// <summary>
        /// Gets the PPP agent tracing output.
        /// </summary>
        static public PppTrace AgentTrace
        {
            get { return mPPP_Agent; }
        }
        /// <summary>
        /// Gets the PPP RAS connection tracing output.
        /// </summary>
        static public PppTrace RasTrace
        {
            get { return mPPP_Ras; }
        }
        /// <summary>
        /// Gets the PPP IPRouting tracing output.
        /// </summary>
        static public PppTrace IPRouting
        {
            get { return mPPP_IPRouting; }
        }
        /// <summary>
        /// Gets the PPP event log tracing output.
        /// </summary>
        static public PppTrace EventLog
        {
            get { return mPPP_EventLog; }
        }
    }
}
