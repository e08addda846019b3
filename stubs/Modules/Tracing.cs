// Stand-in for the tracing module: a trace source whose settings come from a plain file.
using System;
using System.Diagnostics;
using System.IO;

namespace Omron.Cxmw.Modules.Tracing
{
    /// <summary>
    /// A trace source; the event-log source also writes its warnings to standard error, standing in
    /// for the event log.
    /// </summary>
    public class CustomTraceSource : TraceSource
    {
        private bool isEventLog;

        public CustomTraceSource(string name, bool isEventLog) : base(name)
        {
            this.isEventLog = isEventLog;
        }

        public void Trace(string message)
        {
            TraceEvent(TraceEventType.Verbose, 0, message);
        }

        public void TraceWarning(string message)
        {
            TraceEvent(TraceEventType.Warning, 0, message);
            if (isEventLog)
            {
                Console.Error.WriteLine(Name + ": " + message);
            }
        }

        /// <summary>
        /// Stands in for the registry's trace settings: sets the level (a SourceLevels name) from
        /// the file at path when one exists.
        /// </summary>
        protected void LoadConfig(string path)
        {
            if (File.Exists(path))
            {
                Switch.Level = (SourceLevels)Enum.Parse(typeof(SourceLevels), File.ReadAllText(path).Trim(), true);
            }
        }
    }
}
