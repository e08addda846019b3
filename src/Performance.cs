/*
 * Records start and stop times under a name. It also has a private check for whether a fixed
 * registry key exists under the local machine hive.
 */
using System;
using Microsoft.Win32;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Performance class.
    /// </summary>
    public class Performance
    {
        private string name;
        private DateTime start;
        private DateTime stop;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Performance(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Performance start.
        /// </summary>
        public void Start()
        {
            // Local clock time, as is Stop.
            start = DateTime.Now;
        }

        /// <summary>
        /// Performance stop.
        /// </summary>
        public void Stop()
        {
            stop = DateTime.Now;
        }

        /// <summary>
        /// Returns true only when the key opens. A missing key or any exception, such as denied
        /// access, gives false, and an opened key is always closed.
        /// </summary>
        private bool IsRegister()
        {
            RegistryKey key = null;
            try
            {
                string path = "SYSTEM\\CurrentControlSet\\Services\\OMRON_UC_Manager\\Properties\\Performance";
                key = Registry.LocalMachine.OpenSubKey(path);
                if (key == null)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
        }
    }
}
