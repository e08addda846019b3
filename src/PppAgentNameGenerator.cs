using System;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Helper class to create PPP agent name.
    /// </summary>
    static public class PppAgentNameGenerator
    {
        /// <summary>
        /// Generate PPP agent name.
        /// </summary>
        /// <param name="group">Connection group.</param>
        /// <param name="HardwareKey">Device hardware key.</param>
        /// <returns>PPP agent name.</returns>
        static public string GenerateAgentName(string group, string HardwareKey)
        {
            if (group == null || HardwareKey == null)
            {
                // Null and empty inputs throw different exceptions.
                throw new System.ArgumentNullException();
            }

            if (group == "" || HardwareKey == "")
            {
                throw new System.ArgumentException();
            }

            // Example: group "PLC" with key "K1" gives "PLC K1".
            return group + " " + HardwareKey;
        }
    }
}
